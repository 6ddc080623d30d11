// Stand-in for the NinjaTrader host's part: it creates the indicator, runs it through its states
// and feeds it the bars of every series in time order, Calculate.OnBarClose.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Indicators;

namespace NinjaTrader.NinjaScript
{
	public static class Host
	{
		/// <summary>Creates the indicator and runs its SetDefaults; the user's settings come next.</summary>
		public static T Create<T>() where T : Indicator, new()
		{
			T indicator = new T();
			indicator.SetState(State.SetDefaults);
			return indicator;
		}

		/// <summary>Reads the primary bars, one a line: "yyyy-MM-dd HH:mm,open,high,low,close", each
		/// stamped with its close time. Then Configure, DataLoaded and one OnBarUpdate per bar of every
		/// series in time order; where series close at one time, BarsInProgress 0 goes first.</summary>
		public static void Run(Indicator indicator, IEnumerable<string> csvLines)
		{
			Bars primary = new Bars();
			foreach (string line in csvLines.Where(l => l.Trim().Length > 0))
			{
				string[] f = line.Split(',');
				Func<int, double> price = n => double.Parse(f[n], CultureInfo.InvariantCulture);
				primary.Add(DateTime.ParseExact(f[0].Trim(), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), price(1), price(2), price(3), price(4));
			}
			indicator.BarsArray.Add(primary);
			indicator.SetState(State.Configure);
			indicator.SetState(State.DataLoaded);
			indicator.SetState(State.Historical);

			var updates = indicator.BarsArray
				.SelectMany((bars, series) => Enumerable.Range(0, bars.Count).Select(bar => new { bars, series, bar }))
				.OrderBy(u => u.bars.Time.GetValueAt(u.bar)).ThenBy(u => u.series);
			foreach (var u in updates)
			{
				u.bars.CurrentBar = u.bar;
				indicator.Update(u.series);
			}
		}
	}
}
