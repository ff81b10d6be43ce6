using System;
using System.IO;
using ClassicUO.Utility;

namespace ClassicUO.Assets;

/// <summary>
/// Reads gump art from gumpidx.mul and gumpart.mul in the game's data folder and repaints it with
/// the selected language's labels, drawn in the folder's unifont.mul.
/// </summary>
public sealed class GumpsLoader
{
    private readonly byte[] _index;
    private readonly string _artPath;
    private readonly GumpLocalization _localization;

    public GumpsLoader(string dataPath)
    {
        _index = File.ReadAllBytes(Path.Combine(dataPath, "gumpidx.mul"));
        _artPath = Path.Combine(dataPath, "gumpart.mul");
        _localization = new GumpLocalization(Path.Combine(dataPath, "unifont.mul"));
    }

    public GumpInfo GetGump(uint id)
    {
        // Each index entry is 12 bytes: offset into gumpart.mul (-1 = none), length, (width << 16) | height.
        if ((id + 1L) * 12 > _index.Length) return default;
        var offset = BitConverter.ToInt32(_index, (int)id * 12);
        var length = BitConverter.ToInt32(_index, (int)id * 12 + 4);
        var extra = BitConverter.ToInt32(_index, (int)id * 12 + 8);
        if (offset < 0) return default;
        var data = new byte[length];
        using (var file = File.OpenHandle(_artPath)) RandomAccess.Read(file, data, offset);
        var w = extra >> 16;
        var h = extra & 0xFFFF;
        var pixels = new uint[w * h];
        for (var y = 0; y < h; y++)
        {
            // Row starts count 4-byte units from the entry's start; each unit is a colour and a run length.
            var end = y + 1 < h ? BitConverter.ToInt32(data, (y + 1) * 4) * 4 : length;
            var at = y * w;
            for (var p = BitConverter.ToInt32(data, y * 4) * 4; p < end; p += 4)
            {
                var color = BitConverter.ToUInt16(data, p);
                var value = color == 0 ? 0 : HuesHelper.Color16To32(color) | 0xFF000000;
                for (var run = BitConverter.ToUInt16(data, p + 2); run > 0; run--) pixels[at++] = value;
            }
        }

        return _localization.Apply(id, new GumpInfo { Pixels = pixels, Width = w, Height = h }, this);
    }
}
