// Stand-in for NinjaTrader.Data: a series of bars, each stamped with its close time, and the
// minute bars that AddDataSeries builds from the primary ones.
using System;
using NinjaTrader.NinjaScript;

namespace NinjaTrader.Data
{
	public enum BarsPeriodType { Minute }

	public class Bars
	{
		public Bars()
		{
			CurrentBar = -1;
			Time = new Series<DateTime>(() => CurrentBar);
			Open = new Series<double>(() => CurrentBar);
			High = new Series<double>(() => CurrentBar);
			Low = new Series<double>(() => CurrentBar);
			Close = new Series<double>(() => CurrentBar);
		}

		public int CurrentBar { get; internal set; }
		public int Count { get; private set; }
		public Series<DateTime> Time { get; private set; }
		public Series<double> Open { get; private set; }
		public Series<double> High { get; private set; }
		public Series<double> Low { get; private set; }
		public Series<double> Close { get; private set; }

		public void Add(DateTime time, double open, double high, double low, double close)
		{
			Time.SetValueAt(Count, time);
			Open.SetValueAt(Count, open);
			High.SetValueAt(Count, high);
			Low.SetValueAt(Count, low);
			Close.SetValueAt(Count, close);
			Count++;
		}

		/// <summary>The index of the bar with that time; for a time between bars, the first bar after it.</summary>
		public int GetBar(DateTime time)
		{
			for (int i = 0; i < Count; i++)
				if (Time.GetValueAt(i) >= time)
					return i;
			return Count - 1;
		}

		/// <summary>One bar per interval of that many minutes, stamped with the interval's end and made
		/// of the bars stamped inside it.</summary>
		internal Bars ToMinutes(int minutes)
		{
			Bars result = new Bars();
			long interval = TimeSpan.FromMinutes(minutes).Ticks;
			for (int i = 0; i < Count; i++)
			{
				DateTime end = new DateTime((Time.GetValueAt(i).Ticks + interval - 1) / interval * interval);
				int last = result.Count - 1;
				if (last < 0 || result.Time.GetValueAt(last) != end)
					result.Add(end, Open.GetValueAt(i), High.GetValueAt(i), Low.GetValueAt(i), Close.GetValueAt(i));
				else
				{
					result.High.SetValueAt(last, Math.Max(result.High.GetValueAt(last), High.GetValueAt(i)));
					result.Low.SetValueAt(last, Math.Min(result.Low.GetValueAt(last), Low.GetValueAt(i)));
					result.Close.SetValueAt(last, Close.GetValueAt(i));
				}
			}
			return result;
		}
	}
}
