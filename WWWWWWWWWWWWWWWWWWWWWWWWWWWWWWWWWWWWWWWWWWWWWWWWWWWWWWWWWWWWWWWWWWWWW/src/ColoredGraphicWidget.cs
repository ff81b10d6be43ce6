/*
 * A Widget subtype that pairs a reassignable ushort graphic with a readonly ColorMap.
 */
namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    internal class ColoredGraphicWidget : Widget
    {
        private ushort _graphic;
        private readonly ColorMap _colorMap;
    }
}
