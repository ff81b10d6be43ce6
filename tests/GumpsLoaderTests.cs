/*
 * Writes a throwaway folder of gump index, gump art and Unicode font files, then checks
 * GumpsLoader.GetGump under each language. English returns the stored art, while Turkish and
 * Russian redraw buttons, titles, hints and shop gumps with translated text in fixed inks. A label
 * that cannot fit throws InvalidDataException.
 */
using System;
using System.IO;
using System.Linq;
using ClassicUO.Assets;
using ClassicUO.Utility;
using ClassicUO.Utility.Localization;
using Xunit;

public class GumpsLoaderTests
{
    private const ushort Art = 0x7C10, Scroll = 0x03E0;
    // Color16To32(0x7C10): red 31 → 0xFF, green 0, blue 16 → 0x84, made opaque.
    private const uint ArtPixel = 0xFF8400FF;

    /// <summary>
    /// Quantises 8-bit RGB to the 5 bits per channel a 16-bit colour keeps, then widens it and
    /// makes it opaque so it matches loader output; Ink(0, 0, 8) keeps blue 8 &gt;&gt; 3 = 1.
    /// </summary>
    private static uint Ink(int r, int g, int b) => HuesHelper.Color16To32((ushort)((r >> 3 << 10) | (g >> 3 << 5) | (b >> 3))) | 0xFF000000;

    /// <summary>
    /// Writes a data folder: each gump's rows are one transparent pixel, then its colour; every
    /// character of the font is the same solid glyph, glyphWidth × 5.
    /// </summary>
    private static GumpsLoader Loader(byte glyphWidth = 3)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Twelve-byte entries of offset, length and packed size; the 0xFF fill leaves every
        // unwritten entry at offset and length -1, so id 100 reads as empty.
        var index = new byte[12 * 6000];
        Array.Fill(index, (byte)0xFF);
        using var art = new MemoryStream();
        using var writer = new BinaryWriter(art);
        foreach (var (id, w, h, color) in new (int, int, int, ushort)[]
        {
            (2006, 64, 22, Art), (2007, 64, 22, Art), (2008, 64, 22, Art), (2024, 64, 22, Art), (5513, 30, 30, Art),
            (2090, 100, 20, Art), (2102, 200, 40, Art), (2160, 260, 280, Art), (2080, 280, 31, Scroll), (2171, 40, 40, Scroll),
        })
        {
            var start = (int)art.Length;
            // Row offsets in 4-byte units from the gump's start: h words of table, then two words
            // per row, so row y starts at h + y * 2.
            for (var y = 0; y < h; y++) writer.Write(h + y * 2);
            for (var y = 0; y < h; y++)
            {
                // Two runs of (colour, length) per row: one pixel of colour 0, read back as
                // transparent 0, then w - 1 pixels of the gump colour.
                writer.Write((ushort)0); writer.Write((ushort)1); writer.Write(color); writer.Write((ushort)(w - 1));
            }
            writer.Flush();
            BitConverter.TryWriteBytes(index.AsSpan(id * 12), start);
            BitConverter.TryWriteBytes(index.AsSpan(id * 12 + 4), (int)art.Length - start);
            // Width goes in the high 16 bits and height in the low, e.g. 64 × 22 packs to
            // 0x00400016.
            BitConverter.TryWriteBytes(index.AsSpan(id * 12 + 8), (w << 16) | h);
        }
        // Offset table, 4-byte glyph header and 5 rows of whole bytes; width 3 needs 1 byte per
        // row, width 20 needs 3.
        var font = new byte[262144 + 4 + ((glyphWidth + 7) >> 3) * 5];
        // Every character points at the one glyph after the table, so any translated text renders
        // with it.
        for (var c = 0; c < 65536; c++) BitConverter.TryWriteBytes(font.AsSpan(c * 4), 262144);
        font[262146] = glyphWidth;
        font[262147] = 5;
        Array.Fill(font, (byte)0xFF, 262148, font.Length - 262148);
        File.WriteAllBytes(Path.Combine(folder, "gumpidx.mul"), index);
        File.WriteAllBytes(Path.Combine(folder, "gumpart.mul"), art.ToArray());
        File.WriteAllBytes(Path.Combine(folder, "unifont.mul"), font);
        return new GumpsLoader(folder);
    }

    [Fact]
    public void EnglishReturnsTheArtUnchanged()
    {
        ClientLocale.Select("en");
        var loader = Loader();
        var gump = loader.GetGump(2160);
        Assert.Equal((260, 280), (gump.Width, gump.Height));
        Assert.All(Enumerable.Range(0, 280), y =>
        {
            Assert.Equal(0u, gump.Pixels[y * 260]);
            Assert.All(gump.Pixels.Skip(y * 260 + 1).Take(259), pixel => Assert.Equal(ArtPixel, pixel));
        });
        Assert.Equal(0, loader.GetGump(100).Width);
        Assert.Equal(0, loader.GetGump(7000).Width);
    }

    [Fact]
    public void ButtonsGetTheirLabelAndShade()
    {
        ClientLocale.Select("tr");
        var loader = Loader();
        var normal = loader.GetGump(2006).Pixels;
        var pressed = loader.GetGump(2007).Pixels;
        var over = loader.GetGump(2008).Pixels;
        var red = loader.GetGump(2024).Pixels;
        Assert.Contains(Ink(239, 239, 222), normal);
        Assert.Contains(Ink(255, 249, 213), over);
        // Row 5, column 10 is filled but lies outside the label.
        var fills = new[] { normal, pressed, over, red }.Select(pixels => pixels[5 * 64 + 10]).ToArray();
        Assert.Equal(4, fills.Distinct().Count());
        // Column 0 stays transparent, and pixels away from the label keep the art.
        Assert.Equal((0u, ArtPixel), (normal[64 * 5], normal[64 * 2 + 2]));
    }

    [Fact]
    public void GumpsThatCannotHoldTheirLabelThrow()
    {
        ClientLocale.Select("tr");
        // Gump 5513 is 30 × 30, a size rejected for a login button; 20-pixel glyphs make a label
        // too wide for a 64-pixel button.
        Assert.Equal("Unexpected login button dimensions.", Assert.Throws<InvalidDataException>(() => Loader().GetGump(5513)).Message);
        Assert.Equal("Translated button label does not fit.", Assert.Throws<InvalidDataException>(() => Loader(20).GetGump(2006)).Message);
        // Titles and shop labels too wide to shrink to 75% throw too, rather than wrap into the next rows.
        Assert.Equal("Translated label does not fit.", Assert.Throws<InvalidDataException>(() => Loader(25).GetGump(2090)).Message);
        Assert.Equal("Translated label does not fit.", Assert.Throws<InvalidDataException>(() => Loader(25).GetGump(2160)).Message);
    }

    [Fact]
    public void TitlesAndHintsBecomeTextOnATransparentGround()
    {
        ClientLocale.Select("ru");
        var loader = Loader();
        var title = loader.GetGump(2090).Pixels;
        var hint = loader.GetGump(2102).Pixels;
        // Only transparency and one ink remain: the art is replaced entirely.
        Assert.Equal(new[] { 0u, Ink(9, 24, 70) }, title.Distinct().Order());
        Assert.Equal(new[] { 0u, Ink(0, 0, 8) }, hint.Distinct().Order());
        // The two hint lines are left-aligned, each centred in half of the height.
        Assert.Equal((Ink(0, 0, 8), Ink(0, 0, 8), 0u), (hint[8 * 200], hint[28 * 200], hint[2 * 200]));
    }

    [Fact]
    public void ShopGumpsAreRebuiltFromScrollAndPaper()
    {
        ClientLocale.Select("tr");
        var shop = Loader().GetGump(2160).Pixels;
        var scrollPixel = HuesHelper.Color16To32(Scroll) | 0xFF000000;
        // The header comes from the scroll, the sheet shows the paper, and a band keeps the art.
        Assert.Equal((0u, scrollPixel, scrollPixel, ArtPixel), (shop[100 * 260], shop[2 * 260 + 40], shop[100 * 260 + 100], shop[55 * 260 + 100]));
        Assert.Contains(Ink(9, 24, 70), shop);
        Assert.Contains(Ink(0, 0, 8), shop);
    }
}
