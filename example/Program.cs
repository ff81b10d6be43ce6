using System;
using System.IO;
using System.Text;
using ClassicUO.Assets;
using ClassicUO.Utility.Localization;

// Usage: <locale> <data folder> <gump id>...; writes each gump as <id>.ppm into the current folder.
ClientLocale.Select(args[0]);
var loader = new GumpsLoader(args[1]);
foreach (var id in args[2..])
{
    var gump = loader.GetGump(uint.Parse(id));
    using var file = File.Create(id + ".ppm");
    file.Write(Encoding.ASCII.GetBytes($"P6\n{gump.Width} {gump.Height}\n255\n"));
    foreach (var pixel in gump.Pixels ?? Array.Empty<uint>())
    {
        file.Write([(byte)pixel, (byte)(pixel >> 8), (byte)(pixel >> 16)]);
    }
    Console.WriteLine($"{id}.ppm: {gump.Width} x {gump.Height}");
}
