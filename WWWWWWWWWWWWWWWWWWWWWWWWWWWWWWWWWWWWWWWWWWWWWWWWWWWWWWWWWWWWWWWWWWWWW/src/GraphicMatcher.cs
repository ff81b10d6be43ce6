/*
 * An abstract base whose subclasses implement Contains, an int-valued test on a ushort graphic,
 * next to public First and Last ints.
 */
namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    internal abstract class GraphicMatcher
    {
        public int First;
        public int Last;
        public abstract int Contains(ushort graphic);
    }
}
