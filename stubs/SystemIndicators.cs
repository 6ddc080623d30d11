// Stand-in for NinjaTrader's system indicators EMA, CCI, ATR and MACD, computed from the bars by
// their standard definitions, as far as the current bar of the bars they read.
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Data;

namespace NinjaTrader.NinjaScript.Indicators
{
	public abstract class SystemIndicator
	{
		private readonly List<double> values = new List<double>();

		internal SystemIndicator(Bars bars) { Bars = bars; }

		protected Bars Bars { get; private set; }

		public double this[int barsAgo] { get { return ValueAt(Bars.CurrentBar - barsAgo); } }

		internal double ValueAt(int barIndex)
		{
			// Values are computed on their first read, bar by bar from the first one not yet
			// stored up to the one asked for, so Compute can rely on ValueAt(i - 1). NinjaTrader
			// instead computes them in the indicator's OnBarUpdate as each bar is processed.
			while (values.Count <= barIndex)
				values.Add(Compute(values.Count));
			return values[barIndex];
		}

		protected abstract double Compute(int barIndex);
	}

	public class EMA : SystemIndicator
	{
		private readonly double k;

		internal EMA(Bars bars, int period) : base(bars) { k = 2.0 / (period + 1); }

		protected override double Compute(int i)
		{
			double close = Bars.Close.GetValueAt(i);
			return i == 0 ? close : k * close + (1 - k) * ValueAt(i - 1);
		}
	}

	public class CCI : SystemIndicator
	{
		private readonly int period;

		internal CCI(Bars bars, int period) : base(bars) { this.period = period; }

		protected override double Compute(int i)
		{
			int first = Math.Max(0, i - period + 1);
			List<double> typical = Enumerable.Range(first, i - first + 1)
				.Select(j => (Bars.High.GetValueAt(j) + Bars.Low.GetValueAt(j) + Bars.Close.GetValueAt(j)) / 3).ToList();
			double mean = typical.Average();
			double deviation = typical.Average(t => Math.Abs(t - mean));
			return deviation == 0 ? 0 : (typical[typical.Count - 1] - mean) / (0.015 * deviation);
		}
	}

	public class ATR : SystemIndicator
	{
		private readonly int period;

		internal ATR(Bars bars, int period) : base(bars) { this.period = period; }

		protected override double Compute(int i)
		{
			double range = Bars.High.GetValueAt(i) - Bars.Low.GetValueAt(i);
			if (i == 0)
				return range;
			double previousClose = Bars.Close.GetValueAt(i - 1);
			double trueRange = Math.Max(range, Math.Max(Math.Abs(Bars.High.GetValueAt(i) - previousClose), Math.Abs(Bars.Low.GetValueAt(i) - previousClose)));
			int m = Math.Min(i + 1, period);
			return ((m - 1) * ValueAt(i - 1) + trueRange) / m;
		}
	}

	/// <summary>Only the MACD value is computed: EMA(fast) - EMA(slow) of Close.</summary>
	public class MACD : SystemIndicator
	{
		private readonly EMA fast, slow;

		internal MACD(Bars bars, int fast, int slow) : base(bars)
		{
			this.fast = new EMA(bars, fast);
			this.slow = new EMA(bars, slow);
		}

		protected override double Compute(int i) { return fast.ValueAt(i) - slow.ValueAt(i); }
	}
}
