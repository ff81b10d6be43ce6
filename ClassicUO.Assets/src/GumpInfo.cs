namespace ClassicUO.Assets;

/// <summary>
/// Width × Height pixels, row by row, 0 for transparent. The default (Width 0) stands for a missing gump.
/// </summary>
public struct GumpInfo
{
    public uint[] Pixels;
    public int Width;
    public int Height;
}
