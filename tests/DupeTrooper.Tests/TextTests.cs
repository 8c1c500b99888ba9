/*
 * Tests the text helpers used to compare names: spelling numbers as words, removing accents,
 * normalizing, filtering to safe characters and collapsing spaces.
 */
using Analysis;
using DupeTrooper;
using Xunit;

public class TextTests
{
    /// <summary>
    /// Groups are joined without spaces ("milliontwo"), empty groups are skipped, "1,000" is read
    /// as one number, leading zeros drop ("007" → seven), and a 13-digit run is read digit by
    /// digit.
    /// </summary>
    [Theory]
    [InlineData("track 7", "track seven")]
    [InlineData("1,000 ways", "one thousand ways")]
    [InlineData("1234567", "one milliontwo hundred thirtyfour thousandfive hundred sixtyseven")]
    [InlineData("2000000019", "two billion nineteen")]
    [InlineData("a007b", "asevenb")]
    [InlineData("1234567890123", "onetwothreefourfivesixseveneightnineonetwothree")]
    public void ConvertNumbersToWordsWordsEachGroup(string text, string words)
    {
        Assert.Equal(words, text.ConvertNumbersToWords());
    }

    [Fact]
    public void NormalizedKeepsPlainLowerCaseLettersAndDigits()
    {
        // RemoveAccents keeps case and spaces, while Normalized lower-cases and drops spaces and
        // punctuation.
        Assert.Equal("Ca ete", "Ça été".RemoveAccents());
        Assert.Equal("cafenoir2", "Café Noir! 2".Normalized());
        // Normalized output is cut to 200 characters.
        Assert.Equal(200, new string('x', 250).Normalized().Length);
    }

    [Fact]
    public void KeepSafeCharactersDropsEverythingButLettersDigitsHyphensAndUnderscores()
    {
        Assert.Equal("myfile-1_mp3", StringFilters.KeepSafeCharacters("my file-1_.mp3"));
        // When nothing safe remains, the result is an empty string.
        Assert.Equal("", StringFilters.KeepSafeCharacters(". *"));
    }

    [Fact]
    public void RemoveRedundantSpacesMakesALowerCaseSingleSpacedName()
    {
        // Trims, collapses tabs and runs of spaces into single spaces, and lower-cases.
        Assert.Equal("my song 2", Utilities.RemoveRedundantSpaces("  My \t Song   2 "));
    }
}
