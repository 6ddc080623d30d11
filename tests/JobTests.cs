using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using NinjaTrader.Gui;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.NinjaScript.Indicators.OBVIVAN;
using Xunit;

// Each test creates the indicator through the host's stand-in, sets what a user would set, and
// replays a few bars made for it.
public class JobTests
{
	// Eight flat bars, an energetic rise to a swing high at bar 11 (high 104.4), a pause, and a
	// second, lower swing high at bar 18 (high 103.8). DownSwings is its mirror image.
	static readonly double[] UpSwings = { 100, 100, 100, 100, 100, 100, 100, 100, 102, 104, 104.2, 103, 102, 101, 101, 101, 102.5, 103.5, 103.6, 103, 102 };
	/// <summary>
	/// Mirroring the closes about 100 keeps the flat bars at 100, and because highs and lows are
	/// rebuilt from the closes with the same 0.2 margin, each mirrored low is exactly 200 minus the
	/// original high (104.4 becomes 95.6).
	/// </summary>
	static readonly double[] DownSwings = UpSwings.Select(c => 200 - c).ToArray();

	static ABC123siCITHRU Run(double[] closes, Action<ABC123siCITHRU> settings = null)
	{
		return Run(closes.Select((c, i) =>
		{
			// Each bar opens at the previous close, and the first bar opens at its own close.
			double open = i == 0 ? c : closes[i - 1];
			// Bar i is stamped 09:31 plus i minutes, so bar 11 is 09:42. Its high and low lie 0.2
			// beyond the body, so bar 11 (open 104.2, close 103) has a high of 104.4.
			return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm},{1},{2},{3},{4}",
				new DateTime(2026, 1, 5, 9, 31, 0).AddMinutes(i), open, Math.Max(open, c) + 0.2, Math.Min(open, c) - 0.2, c);
		}), settings);
	}

	static ABC123siCITHRU Run(IEnumerable<string> csvLines, Action<ABC123siCITHRU> settings = null)
	{
		ABC123siCITHRU indicator = Host.Create<ABC123siCITHRU>();
		if (settings != null)
			settings(indicator);
		Host.Run(indicator, csvLines);
		return indicator;
	}

	static string Anchors(DrawingTool tool)
	{
		return string.Join(" to ", tool.Anchors);
	}

	[Fact]
	public void CrossoverLine_IsTheEmaColouredByItsSlope()
	{
		ABC123siCITHRU ind = Run(new double[] { 10, 12, 14, 13, 11 }, s => { s.ColorSwitchStrength = 3; s.CrossoverLineWidth = 3; s.CrossoverLineStyle = DashStyleHelper.Dash; });

		Assert.Null(ind.PlotBrushes[0].GetValueAt(1));
		// These are the stub's EMA with k = 2 / (3 + 1) = 0.5: 10, then 11, then 0.5 * 14 + 0.5 *
		// 11 = 12.5, then 12.75, then 11.875.
		Assert.Equal(new[] { 12.5, 12.75, 11.875 }, new[] { 2, 3, 4 }.Select(i => ind.CrossoverLine.GetValueAt(i)));
		// The line rises at bars 2 and 3 and falls at bar 4, hence long, long, short.
		Assert.Equal(new[] { ind.CrossoverLineLong, ind.CrossoverLineLong, ind.CrossoverLineShort }, new[] { 2, 3, 4 }.Select(i => ind.PlotBrushes[0].GetValueAt(i)));
		Assert.Equal(3, ind.Plots[0].Width);
		Assert.Equal(DashStyleHelper.Dash, ind.Plots[0].DashStyleHelper);
	}

	[Fact]
	public void Background_FollowsTheCciSign_AndFadesForSensitivityMinusTwoBars()
	{
		double[] closes = Enumerable.Range(0, 10).Select(i => 100.0 + i).Concat(Enumerable.Range(0, 20).Select(i => 108.0 - i)).ToArray();
		ABC123siCITHRU ind = Run(closes, s => s.BackgroundOpacity = 20);

		var expected = Enumerable.Repeat(ind.BuyBackground, 12).Concat(Enumerable.Repeat(ind.FadeBackground, 8)).Concat(Enumerable.Repeat(ind.SellBackground, 8));
		// Closes rise from 100 to 109 over bars 0 to 9, then fall from 108 to 89. The expected run
		// is 12 buy bars (2 to 13), 8 fade bars (14 to 21) and 8 sell bars (22 to 29).
		Assert.Equal(expected.Select(b => b.Color), Enumerable.Range(2, 28).Select(i => ind.BackBrushes.GetValueAt(i).Color));
		// BackgroundOpacity 20 is expected to appear as an Opacity of 0.2, which is why colours
		// rather than brush instances are compared above.
		Assert.All(Enumerable.Range(2, 28), i => Assert.Equal(0.2, ind.BackBrushes.GetValueAt(i).Opacity));
	}

	[Fact]
	public void BarColours_FollowCciEnergy_AndOutlinesFollowTheMacdSign()
	{
		ABC123siCITHRU up = Run(UpSwings), down = Run(DownSwings);

		// Assert.Same requires the very brush instances that the indicator exposes, not brushes of
		// equal colour.
		Assert.Same(up.LowEnergyColor, up.BarBrushes.GetValueAt(2));
		Assert.Same(up.BuyColor, up.BarBrushes.GetValueAt(8));
		Assert.Same(down.SellColor, down.BarBrushes.GetValueAt(8));
		Assert.Same(up.SellColor, up.CandleOutlineBrushes.GetValueAt(2));
		Assert.Same(up.BuyColor, up.CandleOutlineBrushes.GetValueAt(8));
	}

	[Fact]
	public void ZoneOfInterest_IsDrawnOnTheFirstBarOfEachRun_HalfAnAtrDeep()
	{
		ABC123siCITHRU up = Run(UpSwings), down = Run(DownSwings);

		// Bar 8 is the first rising bar: it opens at 100, so its low is 99.8.
		Assert.Equal("bar 8 @ 99.8 to bar 10 @ 99.8", Anchors(up.DrawObjects["bLine8"]));
		// The box reaches 0.45 below the line, from 99.8 down to 99.35.
		Assert.Equal("bar 8 @ 99.8 to bar 13 @ 99.35", Anchors(up.DrawObjects["bRect8"]));
		Assert.Same(up.UptrendCandleColor, up.DrawObjects["bRect8"].AreaBrush);
		Assert.Equal(10, up.DrawObjects["bRect8"].AreaOpacity);
		Assert.False(up.DrawObjects.ContainsKey("bLine9"));
		// The mirror image: 200 - 99.8 = 100.2 and 200 - 99.35 = 100.65.
		Assert.Equal("bar 8 @ 100.2 to bar 13 @ 100.65", Anchors(down.DrawObjects["bRect8"]));
	}

	[Fact]
	public void ImbalanceBoxes_MarkThreeBarGaps_WhenDisplayed()
	{
		string[] bars = { "2026-01-05 09:31,100,100.5,99.5,100", "2026-01-05 09:32,100,101,99.8,100.8", "2026-01-05 09:33,100.8,106,100.6,105.8",
			"2026-01-05 09:34,105.8,106.5,102,106", "2026-01-05 09:35,106,106.2,105,105.2", "2026-01-05 09:36,105.2,105.4,99,99.5", "2026-01-05 09:37,99.5,104,99,103.8" };

		// Imbalance tags are bare bar numbers, so with DisplayImbalance off no tag may start with
		// a digit.
		Assert.DoesNotContain(Run(bars).DrawObjects.Keys, k => char.IsDigit(k[0]));
		ABC123siCITHRU ind = Run(bars, s => s.DisplayImbalance = true);
		// Bar 1's high of 101 and bar 3's low of 102 leave a gap that bar 2 spans, so the box
		// covers 101 to 102 and is tagged with bar 3's index.
		Assert.Equal("bar 2 @ 102 to bar 3 @ 101", Anchors(ind.DrawObjects["3"]));
		Assert.Same(ind.ImbalanceUp, ind.DrawObjects["3"].AreaBrush);
		// Down case: bar 4's low of 105 is above bar 6's high of 104.
		Assert.Equal("bar 5 @ 105 to bar 6 @ 104", Anchors(ind.DrawObjects["6"]));
		Assert.Same(ind.DownImbalance, ind.DrawObjects["6"].AreaBrush);
		Assert.Equal(50, ind.DrawObjects["6"].AreaOpacity);
	}

	[Fact]
	public void SwingDotsAndRays_MarkTheLastEnergeticBar_AndJoinFallingHighs()
	{
		ABC123siCITHRU ind = Run(UpSwings);

		// The tag carries bar 12, but the dot sits on bar 11's high of 104.4.
		Assert.Equal("bar 11 @ 104.4", Anchors(ind.DrawObjects["pUpDot12"]));
		Assert.Same(ind.UptrendCandleColor, ind.BarBrushes.GetValueAt(11));
		// Bar 18 (09:49) opens at 103.5 and closes at 103.6, so its high is 103.8, a lower high
		// than bar 11's.
		Assert.Equal("2026-01-05 09:42 @ 104.4 to 2026-01-05 09:49 @ 103.8", Anchors(ind.DrawObjects["dRayUp1"]));

		ABC123siCITHRU uncoloured = Run(UpSwings, s => s.DisplayBarColor = false);
		Assert.All(new[] { "bRect8", "pUpDot12", "dRayUp1" }, tag => Assert.Contains(tag, uncoloured.DrawObjects.Keys));
		// Turning bar colouring off is expected to leave every bar brush null while the drawings
		// above are still made.
		Assert.All(Enumerable.Range(0, UpSwings.Length), i => Assert.Null(uncoloured.BarBrushes.GetValueAt(i)));
	}

	[Fact]
	public void FirstSwingLow_DrawsNoRay_AndTheNextHigherLowJoinsIt()
	{
		ABC123siCITHRU first = Run(DownSwings.Take(15).ToArray());
		Assert.True(first.DrawObjects.ContainsKey("DndSid12"));
		// With bars 0 to 14 only the first swing low exists, so there is nothing for a ray to
		// join.
		Assert.DoesNotContain(first.DrawObjects.Keys, k => k.StartsWith("dRayDown") || k == "t1");
		Assert.Empty(first.Sounds);

		ABC123siCITHRU both = Run(DownSwings);
		// These are the mirrored highs of the up test: 200 - 104.4 and 200 - 103.8.
		Assert.Equal("2026-01-05 09:42 @ 95.6 to 2026-01-05 09:49 @ 96.2", Anchors(both.DrawObjects["dRayDown1"]));
		Assert.Equal(new[] { new KeyValuePair<int, string>(20, both.SellSoundFile) }, both.Sounds);
	}

	[Fact]
	public void RayTags_WrapAtRayLineCount_SoTheOldestRayIsReplaced()
	{
		// Five blocks of twelve closes, each based 0.5 lower than the one before. Their highs at
		// block offset 10 fall from 104.4 to 102.4.
		double[] closes = new[] { 100, 99.5, 99, 98.5, 98 }.SelectMany(b => new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 2, 4, 4.2, 3 }.Select(d => b + d)).Concat(new[] { 98.0 }).ToArray();
		ABC123siCITHRU ind = Run(closes, s => s.RayLineCount = 2);

		Assert.Equal(new[] { "dRayUp1", "dRayUp2" }, ind.DrawObjects.Keys.Where(k => k.StartsWith("dRayUp")).OrderBy(k => k));
		// Bars 46 and 58 carry the last two highs, 102.9 and 102.4. With only two tags allowed, an
		// earlier ray under dRayUp1 was replaced.
		Assert.Equal("2026-01-05 10:17 @ 102.9 to 2026-01-05 10:29 @ 102.4", Anchors(ind.DrawObjects["dRayUp1"]));
		Assert.Equal(3, ind.Sounds.Count);
	}

	[Fact]
	public void Entry_ProjectsTheNewRayToEachBar_WithItsBackgroundAndOneSound()
	{
		ABC123siCITHRU ind = Run(UpSwings, s => s.DisplayEntryBackground = true);

		// This is the ray's slope per bar between bars 11 and 18, carried 9 bars on to bar 20:
		// about 103.6286.
		double projected = 104.4 + (103.8 - 104.4) / 7 * (20 - 11);
		Assert.Equal(20, ind.DrawObjects["t0"].Anchors[0].BarIndex);
		Assert.Equal(projected, ind.DrawObjects["t0"].Anchors[0].Price, 9);
		// Bar 25 lies past the last bar, 20. The stub's Anchor allows this because it only
		// subtracts barsAgo from CurrentBar.
		Assert.Equal(25, ind.DrawObjects["Ta"].Anchors[1].BarIndex);
		Assert.Equal(new[] { new KeyValuePair<int, string>(20, ind.BuySoundFile) }, ind.Sounds);
		Assert.Equal(ind.BuyBackground.Color, ind.BackBrushes.GetValueAt(20).Color);
		Assert.Null(ind.BackBrushes.GetValueAt(19));
	}

	[Fact]
	public void ExtremeArrows_MarkTenMinuteCciBeyond300()
	{
		// The jump is sharp for the twelfth 10-minute bar, but CCI(20) of the one-minute bars has
		// settled by its last minute.
		ABC123siCITHRU spike = Run(Enumerable.Repeat(100.0, 110).Concat(Enumerable.Repeat(103.0, 10)).ToArray());
		ABC123siCITHRU drop = Run(Enumerable.Repeat(100.0, 110).Concat(Enumerable.Repeat(97.0, 10)).ToArray());

		Assert.Equal("ArrowDown", spike.DrawObjects["ArrowDown11"].Kind);
		// The 10-minute bar ending at 11:30 has index 11, the number in the tag. Its high, 103.2,
		// lies 0.2 above the close of 103.
		Assert.Equal("2026-01-05 11:30 @ 103.2", Anchors(spike.DrawObjects["ArrowDown11"]));
		Assert.Equal("ArrowUp", drop.DrawObjects["ArrowUp11"].Kind);
		Assert.Equal("2026-01-05 11:30 @ 96.8", Anchors(drop.DrawObjects["ArrowUp11"]));
	}

	[Fact]
	public void Settings_ClampNumbersToOne_ButNotColorSwitchStrength()
	{
		ABC123siCITHRU ind = Host.Create<ABC123siCITHRU>();
		// Only int properties declared on the indicator itself are tried, not inherited ones.
		foreach (var property in typeof(ABC123siCITHRU).GetProperties().Where(p => p.PropertyType == typeof(int) && p.DeclaringType == typeof(ABC123siCITHRU)))
		{
			property.SetValue(ind, -5);
			Assert.Equal(property.Name == "ColorSwitchStrength" ? -5 : 1, property.GetValue(ind));
		}
	}

	[Fact]
	public void Brushes_RoundTripThroughTheirSerializeTwins()
	{
		ABC123siCITHRU saved = Host.Create<ABC123siCITHRU>(), restored = Host.Create<ABC123siCITHRU>();
		var properties = typeof(ABC123siCITHRU).GetProperties().Where(p => p.DeclaringType == typeof(ABC123siCITHRU)).ToList();
		var brushes = properties.Where(p => p.PropertyType == typeof(Brush)).ToList();
		// Every brush property must have exactly one twin whose name ends with its name plus
		// Serialize, or Single throws.
		Assert.Equal(13, brushes.Count);

		uint colour = 0xFF102030;
		foreach (var property in brushes)
		{
			var twin = properties.Single(p => p.Name.EndsWith(property.Name + "Serialize"));
			// A new, unfrozen brush accepts the Opacity. The ++ gives each property its own
			// colour, starting at 0xFF102031.
			property.SetValue(saved, new Brush(++colour) { Opacity = 0.5 });
			// Only the twin's text is copied, so the restored brush must be rebuilt from the
			// string alone.
			twin.SetValue(restored, twin.GetValue(saved));
			Brush brush = (Brush)property.GetValue(restored);
			Assert.Equal(colour, brush.Color);
			Assert.Equal(0.5, brush.Opacity);
		}
	}
}
