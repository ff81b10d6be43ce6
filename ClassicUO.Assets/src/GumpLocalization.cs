/*
 * Redraws selected gump images for non-English locales. Button graphics listed in the UI locale
 * data are recoloured and relabelled, a few title gumps are replaced by rendered text, and shop
 * gumps 2160–2163 are rebuilt from other gumps with translated captions. Text is rasterised from a
 * bitmap font file into masks by Label, optionally shrunk by Fit, and stamped into a 32-bit pixel
 * copy by Paint. Apply is the entry point; it reads ClientLocale.Ui and returns the input GumpInfo
 * unchanged when nothing applies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ClassicUO.Utility;
using ClassicUO.Utility.Localization;

namespace ClassicUO.Assets;

internal sealed class GumpLocalization
{
    /// <summary>
    /// Coverage map of W columns by H rows, row-major, one byte per pixel; a nonzero byte means
    /// ink.
    /// </summary>
    private sealed class Mask
    {
        public int W, H;
        public byte[] Pixels;
    }

    private readonly string _fontPath;
    private byte[] _font;
    /// <summary>
    /// Unscaled masks keyed by exact text, kept for the object's lifetime; scaled results from Fit
    /// are not stored.
    /// </summary>
    private readonly Dictionary<string, Mask> _labels = new();

    internal GumpLocalization(string fontPath) => _fontPath = fontPath;

    /// <summary>
    /// Drops each 8-bit channel to 5 bits, packs r high, g middle and b low into 15 bits, converts
    /// through HuesHelper and forces full alpha.
    /// </summary>
    private static uint Ink(int r, int g, int b) => HuesHelper.Color16To32((ushort)((r >> 3 << 10) | (g >> 3 << 5) | (b >> 3))) | 0xFF000000;

    /// <summary>
    /// Repacks a 32-bit pixel into 15 bits: the lowest byte goes to bits 10–14, the second to bits
    /// 5–9, the third to bits 0–4, and alpha is dropped.
    /// </summary>
    private static ushort To16(uint pixel) => (ushort)(((pixel & 0xFF) >> 3 << 10) | (((pixel >> 8) & 0xFF) >> 3 << 5) | (((pixel >> 16) & 0xFF) >> 3));

    private static double Clamp(double value) => Math.Max(0, Math.Min(1, value));

    /// <summary>
    /// Reflects n back and forth across 0..size-1 with period 2*size-2, so tiling has no seams;
    /// with size 4, n = 0..6 gives 3,2,1,0,1,2,3. size must be at least 2.
    /// </summary>
    private static int Mirror(int n, int size) => Math.Abs((n % (2 * size - 2)) - size + 1);

    /// <summary>
    /// The font opens with a 4-byte offset per UTF-16 code unit, so 65536 entries end at byte
    /// 262144 and any smaller offset counts as a missing glyph. Each record is signed left bearing,
    /// signed top, width, height, then rows of bits padded to whole bytes, most significant bit
    /// first.
    /// </summary>
    private Mask Label(string text)
    {
        if (_labels.TryGetValue(text, out var cached)) return cached;
        _font ??= File.ReadAllBytes(_fontPath);
        var glyphs = new List<(int Offset, int Left, int Top, int Width, int Height)>();
        var x = 0;
        var minimum = int.MaxValue;
        var maximum = int.MinValue;
        foreach (var c in text)
        {
            if (c == ' ')
            {
                // A space advances the pen four columns without a glyph lookup.
                x += 4;
                continue;
            }

            var o = BitConverter.ToInt32(_font, c * 4);
            if (o < 262144 || o + 4 > _font.Length) throw new InvalidDataException("Missing localized UI glyph.");
            var left = (sbyte)_font[o];
            var bitmapTop = (sbyte)_font[o + 1];
            var width = _font[o + 2];
            var height = _font[o + 3];
            if (o + 4 + (((width + 7) >> 3) * height) > _font.Length) throw new InvalidDataException("Invalid localized UI glyph.");
            glyphs.Add((o + 4, x + left, bitmapTop, width, height));
            // The advance is bearing plus width plus one gap column. For a glyph of left 0 and
            // width 5 followed by one of left 1 and width 4, the second starts at column 7 and x
            // ends at 12.
            x += left + width + 1;
            minimum = Math.Min(minimum, bitmapTop);
            maximum = Math.Max(maximum, bitmapTop + height);
        }
        // The trailing gap column is dropped, giving W = 11 in that example. H spans the highest
        // glyph top to the lowest glyph bottom. An empty string gives W = -1 and throws.
        var mask = new Mask { W = x - 1, H = maximum - minimum };
        if (mask.W <= 0 || mask.W > 512 || mask.H <= 0 || mask.H > 64) throw new InvalidDataException("Invalid UI label size.");
        mask.Pixels = new byte[mask.W * mask.H];
        // Each set bit lands at its glyph's pen column, shifted down by how far that glyph's top
        // sits below the highest top.
        foreach (var (offset, left, bitmapTop, width, height) in glyphs)
            for (var row = 0; row < height; row++)
                for (var column = 0; column < width; column++)
                    if ((_font[offset + (row * ((width + 7) >> 3)) + (column >> 3)] & (0x80 >> (column & 7))) != 0)
                        mask.Pixels[(bitmapTop - minimum + row) * mask.W + left + column] = 1;
        _labels[text] = mask;
        return mask;
    }

    /// <summary>
    /// Shrinks the label only when the needed scale lies between .75 and 1. A label that already
    /// fits, or that would need more shrinking, comes back unscaled, so callers compare the size
    /// themselves and throw.
    /// </summary>
    private Mask Fit(string text, int width, int height)
    {
        var source = Label(text);
        var fit = Math.Min(1.0, Math.Min((double)width / source.W, (double)height / source.H));
        if (fit == 1 || fit < .75) return source;
        var mask = new Mask { W = (int)(source.W * fit), H = (int)(source.H * fit) };
        mask.Pixels = new byte[mask.W * mask.H];
        for (var y = 0; y < mask.H; y++)
            for (var x = 0; x < mask.W; x++)
            {
                // Each target pixel covers a fractional source rectangle; scaling a source W of
                // 100 to 80, target column 0 spans source 0 to 1.25.
                var left = x * (double)source.W / mask.W;
                var right = (x + 1) * (double)source.W / mask.W;
                var top = y * (double)source.H / mask.H;
                var bottom = (y + 1) * (double)source.H / mask.H;
                double ink = 0;
                // Sums the inked area overlapping that rectangle, counting partly covered edge
                // pixels by their overlap fraction.
                for (var j = (int)top; j < bottom; j++)
                    for (var i = (int)left; i < right; i++)
                        if (source.Pixels[j * source.W + i] != 0)
                            ink += Math.Max(0, Math.Min(right, i + 1) - Math.Max(left, i)) * Math.Max(0, Math.Min(bottom, j + 1) - Math.Max(top, j));
                // The target pixel is inked once ink covers at least 32% of its rectangle.
                if (ink >= (right - left) * (bottom - top) * .32) mask.Pixels[y * mask.W + x] = 1;
            }
        return mask;
    }

    /// <summary>
    /// (x, y) is the mask's top-left in a buffer of the given stride. Only the flat index is
    /// range-checked, so mask pixels past the right edge continue on the next row.
    /// </summary>
    private static void Paint(uint[] pixels, int stride, Mask mask, int x, int y, uint ink)
    {
        for (var row = 0; row < mask.H; row++)
            for (var column = 0; column < mask.W; column++)
                if (mask.Pixels[row * mask.W + column] != 0 && (y + row) * stride + x + column >= 0 && (y + row) * stride + x + column < pixels.Length) pixels[(y + row) * stride + x + column] = ink;
    }

    /// <summary>
    /// Returns original itself for English, an empty gump, a locale without a paperdoll section, or
    /// an id matching no case below. The title and shop branches allocate fresh buffers, so they
    /// discard any button work done earlier.
    /// </summary>
    internal GumpInfo Apply(uint id, GumpInfo original, GumpsLoader loader)
    {
        var ui = ClientLocale.Ui;
        if (ClientLocale.Language == "en" || original.Width <= 0 || !ui.TryGetProperty("paperdoll", out var paperdoll)) return original;
        var w = original.Width;
        var h = original.Height;
        uint[] pixels = null;
        // Pages come from paperdoll and then login. A graphic's position in a page's graphics
        // array picks the variant colouring.
        var pages = paperdoll.EnumerateArray().ToList();
        if (ui.TryGetProperty("login", out var login)) pages.AddRange(login.EnumerateArray());
        foreach (var page in pages)
        {
            var index = 0;
            foreach (var graphic in page.GetProperty("graphics").EnumerateArray())
            {
                if (graphic.GetUInt32() == id)
                {
                    // Each match restarts from a copy of the original, so if id appears on several
                    // pages the last one wins.
                    pixels = original.Pixels.ToArray();
                    var red = page.TryGetProperty("red", out var color) && color.GetBoolean();
                    var quit = page.TryGetProperty("style", out var style) && style.GetString() == "quit";
                    if (quit)
                    {
                        // Quit buttons must be 36×36. Nonzero pixels in rows 9–22 and columns 4–31
                        // become a red ramp that darkens downward; row 9 gets red 120 + 27 × .7 =
                        // 138 before the shift.
                        if (w != 36 || h != 36) throw new InvalidDataException("Unexpected login button dimensions.");
                        // Variant 1 is darkened by 5 and variant 2 brightened by 12.
                        var shift = index == 2 ? 12 : index == 1 ? -5 : 0;
                        for (var y = 9; y < 23; y++)
                            for (var x = 4; x < w - 4; x++)
                                if (pixels[y * w + x] != 0)
                                    pixels[y * w + x] = Ink((int)(120 + (h - y) * .7 + shift), 24, 26);
                    }
                    else
                    {
                        if (w < 60 || w > 70 || h < 20 || h > 24) throw new InvalidDataException("Unexpected localized button dimensions.");
                        for (var y = 4; y < h - 4; y++)
                        {
                            // Outer rows skip more columns so the rounded corners of the art stay
                            // untouched: rows 4 and h-5 skip 12 each side, rows 5 and h-6 skip 8,
                            // and the rest skip 7.
                            var inset = y == 4 || y == h - 5 ? 12 : y == 5 || y == h - 6 ? 8 : 7;
                            // depth falls from about .82 at row 4 of a 22-row button toward the
                            // bottom, so colours darken downward.
                            var depth = (double)(h - y) / h;
                            var shift = index == 2 ? 12 : index == 1 ? -5 : 0;
                            var fill = red
                                ? Ink((int)(94 + depth * 34 + shift), (int)(19 + depth * 10), (int)(27 + depth * 12))
                                : Ink((int)(17 + depth * 10), (int)(49 + depth * 16 + shift), (int)(80 + depth * 25 + shift));
                            for (var x = inset; x < w - inset; x++)
                                if (pixels[y * w + x] != 0) pixels[y * w + x] = fill;
                        }
                    }
                    // Quit labels get a 28×14 box, and other buttons get w-16 by h-6.
                    var target = quit ? w - 8 : w - 16;
                    var center = quit ? 14 : h - 6;
                    var label = Fit(page.GetProperty("text").GetString(), target, center);
                    if (label.W > target || label.H > center) throw new InvalidDataException("Translated button label does not fit.");
                    // Centring reserves one extra pixel for the shadow, which is drawn one pixel
                    // down and right before the face.
                    var px = (w - label.W - 1) >> 1;
                    var py = (h - label.H - 1) >> 1;
                    Paint(pixels, w, label, px + 1, py + 1, Ink(8, 16, 25));
                    Paint(pixels, w, label, px, py, index == 2 ? Ink(255, 249, 213) : Ink(239, 239, 222));
                }
                index++;
            }
        }

        // These ids become text only. Each hint array element is a separate row.
        var lines = id switch
        {
            2090 => new[] { ui.GetProperty("journal").GetProperty("title").GetString() },
            2100 => new[] { ui.GetProperty("skills").GetProperty("title").GetString() },
            2106 => new[] { ui.GetProperty("skills").GetProperty("newGroup").GetString() },
            2102 => ui.GetProperty("skills").GetProperty("hint").EnumerateArray().Select(x => x.GetString()).ToArray(),
            _ => null
        };
        var textInk = id == 2102 ? Ink(0, 0, 8) : Ink(9, 24, 70);
        if (lines != null)
        {
            // A fresh zeroed buffer replaces the art, so these gumps show text on transparency.
            pixels = new uint[w * h];
            // Height is split evenly; with h 40 and two lines, each line gets 20 rows and is
            // centred vertically in them. A single line is also centred horizontally, while
            // several lines start at column 0.
            var slot = h / lines.Length;
            for (var i = 0; i < lines.Length; i++)
            {
                var mask = Fit(lines[i], w, slot);
                if (mask.W > w || mask.H > slot) throw new InvalidDataException("Translated label does not fit.");
                Paint(pixels, w, mask, lines.Length == 1 ? (w - mask.W) >> 1 : 0, i * slot + ((slot - mask.H) >> 1), textInk);
            }
        }

        if (id is >= 2160 and <= 2163)
        {
            // 2160 and 2162 use the list layout, and 2161 and 2163 the bill layout. 2160 and 2161
            // pick the stock, bill, buyHint and gold labels; 2162 and 2163 pick pack, offer and
            // sellHint.
            var paperBuy = id is 2160 or 2162;
            var vendorSell = id <= 2161;
            // Rises from 0 to 1 over the three rows after first and falls over the three before
            // last; Band(47, 46, 64) is 1/3 and Band(50, 46, 64) is 1.
            static double Band(int row, int first, int last) => Clamp(Math.Min((row - first) / 3.0, (last - row) / 3.0));
            var scroll = loader.GetGump(2080);
            var paper = loader.GetGump(2171);
            pixels = new uint[w * h];
            for (var y = 0; y < h; y++) for (var x = 0; x < w; x++)
            {
                var pi = y * w + x;
                var value = original.Pixels[pi];
                // Transparent source pixels stay zero in the new buffer.
                if (value == 0) continue;
                if (y < 31)
                {
                    // The top 31 rows read from gump 2080. The column offset grows from 0 at x 30
                    // to the full width difference at x 252, so if 2080 is 40 columns wider, x 141
                    // reads column 161. Where that pixel is transparent, the original is kept.
                    var from = (int)Math.Floor(x + (Clamp((x - 30) / 222.0) * (scroll.Width - w)) + .5);
                    var replacement = scroll.Pixels[y * scroll.Width + from];
                    pixels[pi] = replacement != 0 ? replacement : value;
                }
                else
                {
                    // Below that, gump 2171 is tiled by mirroring and blended with the original
                    // per 5-bit channel: alpha 0 takes the paper and alpha 1 keeps the original.
                    var source = To16(paper.Pixels[Mirror(y, paper.Height) * paper.Width + Mirror(x, paper.Width)]);
                    var target = To16(value);
                    // Alpha is 1 inside the row bands where the original layout shows through. It
                    // also ramps to full toward the left edge (x ≤ 24), the right edge (x ≥ 249)
                    // and the last three rows.
                    var alpha = Math.Max(paperBuy
                        ? Math.Max(Band(y, 46, 64), Band(y, 229, 251))
                        : Math.Max(Band(y, 54, 71), Math.Max(Band(y, 150, 169), Band(y, 185, 220))),
                        Math.Max(Clamp((31 - x) / 7.0), Math.Max(Clamp((x - 233) / 16.0), Clamp((y - (h - 12)) / 9.0))));
                    static int Blend(int shift, ushort a, ushort b, double alpha) => (int)Math.Floor((a >> shift & 31) * (1 - alpha) + (b >> shift & 31) * alpha + .5);
                    pixels[pi] = HuesHelper.Color16To32((ushort)((Blend(10, source, target, alpha) << 10) | (Blend(5, source, target, alpha) << 5) | Blend(0, source, target, alpha))) | 0xFF000000;
                }
            }

            var labels = ui.GetProperty("shop");
            // key names a shop entry unless hint is set; in that case key is the text itself and
            // is drawn near-black. Uncentred text starts one column inside lx, and all text is
            // centred vertically in its box.
            void Draw(int lx, int ly, int lw, int lh, string key, bool center = false, bool hint = false)
            {
                var text = hint ? key : labels.GetProperty(key).GetString();
                var m = Fit(text, lw, lh);
                if (m.W > lw || m.H > lh) throw new InvalidDataException("Translated label does not fit.");
                Paint(pixels, w, m, center ? lx + ((lw - m.W) >> 1) : lx + 1, ly + ((lh - m.H) >> 1), hint ? Ink(0, 0, 8) : textInk);
            }
            if (paperBuy)
            {
                Draw(48, 6, 195, 21, vendorSell ? "stock" : "pack", true);
                Draw(30, 32, 66, 15, "item"); Draw(187, 32, 52, 15, "available");
                // Hint lines stack every 15 rows from y 252.
                var row = 0;
                foreach (var hint in labels.GetProperty(vendorSell ? "buyHint" : "sellHint").EnumerateArray())
                    Draw(30, 252 + row++ * 15, 212, 15, hint.GetString(), false, true);
            }
            else
            {
                Draw(56, 7, 173, 20, vendorSell ? "bill" : "offer", true);
                Draw(31, 39, 38, 15, "amount"); Draw(72, 39, 71, 15, "item"); Draw(154, 39, 86, 15, "adjust");
                Draw(vendorSell ? 30 : 146, 169, vendorSell ? 37 : 40, 15, "total");
                if (vendorSell) Draw(115, 169, 69, 15, "gold");
                Draw(51, 220, 55, 16, "accept"); Draw(167, 220, 49, 16, "clear");
            }
        }

        // A null buffer means no case touched this id.
        return pixels == null ? original : new GumpInfo { Pixels = pixels, Width = w, Height = h };
    }
}
