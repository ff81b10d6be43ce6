/*
 * Tests the static ClientLocale: Select switches one shared language, and every lookup (Native,
 * Caption, Text, Cliloc, Skill, Tile, SkillGroup, Reagents) answers from that language or falls
 * back to its input. Each test calls Select before asserting. The assembly-wide ban on parallel
 * tests is needed because the language one test leaves set stays in force for the next.
 */
using System;
using System.Collections.Generic;
using ClassicUO.Utility.Localization;
using Xunit;

// ClientLocale is static: no test may change the language while another runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ClientLocaleTests
{
    [Fact]
    public void SelectKeepsThePreviousLanguageOnAnUnsupportedOne()
    {
        ClientLocale.Select("tr");
        // An unsupported code throws and leaves the language, protocol code and version exactly as
        // the last valid Select set them.
        Assert.Throws<ArgumentException>(() => ClientLocale.Select("de"));
        Assert.Equal(("tr", "TRK", "1"), (ClientLocale.Language, ClientLocale.ProtocolLanguage, ClientLocale.Version));
        ClientLocale.Select("ru");
        Assert.Equal(("ru", "RUS"), (ClientLocale.Language, ClientLocale.ProtocolLanguage));
        ClientLocale.Select("en");
        Assert.Equal(("en", "ENU"), (ClientLocale.Language, ClientLocale.ProtocolLanguage));
    }

    [Fact]
    public void NativeAndCaptionFallBackToText()
    {
        ClientLocale.Select("tr");
        Assert.Equal("Kara İnci", ClientLocale.Native("general", "BlackPearl"));
        // Native has no fallback: an unknown key yields null.
        Assert.Null(ClientLocale.Native("general", "Missing"));
        Assert.Equal("Ayarlar", ClientLocale.Caption("options", "Options"));
        // With no such section, Caption falls back to translating its English text, so 'Actions'
        // still becomes 'Eylemler'; under English the same call returns the text as given.
        Assert.Equal("Eylemler", ClientLocale.Caption("missing", "Actions"));
        ClientLocale.Select("en");
        Assert.Equal("Actions", ClientLocale.Caption("missing", "Actions"));
    }

    [Fact]
    public void TextTranslatesOrReturnsItsInput()
    {
        ClientLocale.Select("ru");
        Assert.Equal("Действия", ClientLocale.Text("Actions"));
        // Unknown strings come back unchanged, and null stays null.
        Assert.Equal("Unknown", ClientLocale.Text("Unknown"));
        Assert.Null(ClientLocale.Text(null));
    }

    [Fact]
    public void ClilocsAndSkillsComeFromTheCatalog()
    {
        ClientLocale.Select("tr");
        Assert.Equal("TAMAM", ClientLocale.Cliloc(1011036, "OKAY"));
        Assert.Equal("fallback", ClientLocale.Cliloc(1, "fallback"));
        var entries = new Dictionary<int, string> { [1011012] = "CANCEL", [7] = "kept" };
        // ApplyClilocs rewrites known numbers in place, adds catalog numbers the dictionary lacked
        // (1011036 was never in it) and leaves numbers the catalog lacks, such as 7.
        ClientLocale.ApplyClilocs(entries);
        Assert.Equal(("İPTAL", "TAMAM", "kept"), (entries[1011012], entries[1011036], entries[7]));
        Assert.Equal("Büyücülük", ClientLocale.Skill(25, "Magery"));
        Assert.Equal("Fishing", ClientLocale.Skill(18, "Fishing"));
    }

    [Fact]
    public void TileNormalisesTheName()
    {
        ClientLocale.Select("ru");
        // The lookup matches after collapsing whitespace runs and trimming; a miss returns the
        // input with its spaces intact.
        Assert.Equal("каменная стена", ClientLocale.Tile("  Stone \t  Wall "));
        Assert.Equal(" Lava ", ClientLocale.Tile(" Lava "));
    }

    [Fact]
    public void SkillGroupMapsALabelFromAnyLanguage()
    {
        ClientLocale.Select("tr");
        // A Russian label is recognised while Turkish is selected, and a group name with no
        // translation passes through.
        Assert.Equal("Eylemler", ClientLocale.SkillGroup("Действия"));
        Assert.Equal("Tüm Beceriler", ClientLocale.SkillGroup("All Skills"));
        Assert.Equal("My Group", ClientLocale.SkillGroup("My Group"));
    }

    [Fact]
    public void ReagentsTranslatesWholeLines()
    {
        ClientLocale.Select("ru");
        Assert.Equal("Паучий шёлк\nЧеснок\nBlack Pearls", ClientLocale.Reagents("Spider's Silk\ngarlic\nBlack Pearls"));
    }

    [Fact]
    public void NeedsUnicodeOnlyBeyondAscii()
    {
        Assert.True(ClientLocale.NeedsUnicode("Çık"));
        Assert.False(ClientLocale.NeedsUnicode("Quit~"));
        Assert.False(ClientLocale.NeedsUnicode(null));
    }
}
