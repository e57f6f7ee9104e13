/*
 * Checks ArabicFixer.Fix by exact string equality on its output, so each expected value pins down
 * both the shaped characters and their right-to-left order.
 */
using System;
using ArabicSupport;
using Xunit;

public class ArabicTests
{
	[Fact]
	public void LettersTakeTheirJoiningForms()
	{
		// beh, yeh, teh: initial, medial, final; dal never joins the next letter.
		Assert.Equal("\uFE8F\uFEA9 \uFE96\uFEF4\uFE91", ArabicFixer.Fix("\u0628\u064A\u062A \u062F\u0628"));
	}

	[Fact]
	public void LamAlefBecomesOneLigature()
	{
		Assert.Equal("\uFEFA\uFEB3 \uFEFB", ArabicFixer.Fix("\u0644\u0627 \u0633\u0644\u0625"));
	}

	[Theory]
	[InlineData(true, "abc \u0661\u0662 \uFE96\uFEF4\uFE91")]
	[InlineData(false, "abc 12 \uFE96\uFEF4\uFE91")]
	public void LatinAndDigitsKeepTheirOrder(bool hindu, string expected)
	{
		// The two cases differ only in the third argument: true changes the ASCII digits in the
		// output, and false leaves them as typed.
		Assert.Equal(expected, ArabicFixer.Fix("\u0628\u064A\u062A abc 12", false, hindu));
	}

	[Fact]
	public void WordsAreShapedByRunWithSpacesInARow()
	{
		Assert.Equal(" \uFE96\uFE91  \uFE96\uFE91", ArabicFixer.Fix("\u0628\u062A  \u0628\u062A", false));
	}

	[Theory]
	[InlineData(false, false, "\uFE96\uFE91")]
	[InlineData(true, false, "\uFE96\uFE91\u0651\u064E")]
	[InlineData(true, true, "\uFE96\uFE91\uFC60")]
	public void TashkeelHiddenShownOrCombined(bool show, bool combine, string expected)
	{
		Assert.Equal(expected, ArabicFixer.Fix("\u0628\u0651\u064E\u062A", show, combine, false));
	}

	[Fact]
	public void EachLineIsFixedAndLatinLinesStay()
	{
		// The input breaks lines with \n, but the expected text uses Environment.NewLine, so the
		// lines are rejoined with the platform's newline.
		Assert.Equal("abc 12" + Environment.NewLine + "\uFE96\uFE91", ArabicFixer.Fix("abc 12\n\u0628\u062A"));
	}
}
