namespace ClassicUO.Utility;

public static class HuesHelper
{
    /// <summary>
    /// Turns a 5-5-5 colour into the art's 32-bit packing: red (bits 10-14) into the low byte, green
    /// (5-9) into the second, blue (0-4) into the third, each scaled to 8 bits. The top byte stays 0.
    /// </summary>
    public static uint Color16To32(ushort color) => Scale(color >> 10) | (Scale(color >> 5) << 8) | (Scale(color) << 16);

    private static uint Scale(int value) => (uint)(((value & 31) << 3) | ((value & 31) >> 2));
}
