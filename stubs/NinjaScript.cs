// Stand-in for NinjaTrader.NinjaScript: the script states, series read and written by bars ago,
// and the Indicator base class with the members the indicator calls. What the indicator sets and
// draws is kept on it, per primary bar, for the start to print and the tests to read.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript.DrawingTools;

namespace NinjaTrader.NinjaScript
{
	public enum State { SetDefaults, Configure, DataLoaded, Historical }

	public enum Calculate { OnBarClose }

	/// <summary>Values by bar index, read and written by bars ago from the current bar of the bars
	/// the series belongs to.</summary>
	public class Series<T>
	{
		private readonly List<T> values = new List<T>();
		private readonly Func<int> currentBar;

		public Series(Func<int> currentBar) { this.currentBar = currentBar; }

		public T this[int barsAgo]
		{
			get { return GetValueAt(currentBar() - barsAgo); }
			set { SetValueAt(currentBar() - barsAgo, value); }
		}

		public T GetValueAt(int barIndex)
		{
			return barIndex < values.Count ? values[barIndex] : default(T);
		}

		public void SetValueAt(int barIndex, T value)
		{
			while (values.Count <= barIndex)
				values.Add(default(T));
			values[barIndex] = value;
		}
	}
}

namespace NinjaTrader.NinjaScript.Indicators
{
	public abstract class Indicator
	{
		private readonly Dictionary<string, SystemIndicator> systemIndicators = new Dictionary<string, SystemIndicator>();

		protected Indicator()
		{
			BarsArray = new List<Bars>();
			Plots = new List<Plot>();
			Values = new List<Series<double>>();
			PlotBrushes = new List<Series<Brush>>();
			BarBrushes = new Series<Brush>(PrimaryBar);
			CandleOutlineBrushes = new Series<Brush>(PrimaryBar);
			BackBrushes = new Series<Brush>(PrimaryBar);
			DrawObjects = new Dictionary<string, DrawingTool>();
			Sounds = new List<KeyValuePair<int, string>>();
		}

		public string Description { get; set; }
		public string Name { get; set; }
		public Calculate Calculate { get; set; }
		public bool IsOverlay { get; set; }
		public bool DisplayInDataBox { get; set; }
		public bool DrawOnPricePanel { get; set; }
		public bool PaintPriceMarkers { get; set; }
		public ScaleJustification ScaleJustification { get; set; }
		public bool IsSuspendedWhileInactive { get; set; }
		public State State { get; private set; }

		public List<Bars> BarsArray { get; private set; }
		public int BarsInProgress { get; private set; }
		public Bars Bars { get { return BarsArray[BarsInProgress]; } }
		public int CurrentBar { get { return Bars.CurrentBar; } }
		public Series<DateTime> Time { get { return Bars.Time; } }
		public Series<double> Open { get { return Bars.Open; } }
		public Series<double> High { get { return Bars.High; } }
		public Series<double> Low { get { return Bars.Low; } }
		public Series<double> Close { get { return Bars.Close; } }

		public List<Plot> Plots { get; private set; }
		public List<Series<double>> Values { get; private set; }
		public List<Series<Brush>> PlotBrushes { get; private set; }
		public Series<Brush> BarBrushes { get; private set; }
		public Series<Brush> CandleOutlineBrushes { get; private set; }
		public Series<Brush> BackBrushes { get; private set; }
		public Brush BackBrush { get { return BackBrushes[0]; } set { BackBrushes[0] = value; } }
		public Dictionary<string, DrawingTool> DrawObjects { get; private set; }
		/// <summary>Each sound asked for, with the primary bar it was asked on.</summary>
		public List<KeyValuePair<int, string>> Sounds { get; private set; }

		protected virtual void OnStateChange() { }

		protected virtual void OnBarUpdate() { }

		public void AddPlot(Stroke stroke, PlotStyle plotStyle, string name)
		{
			Plots.Add(new Plot(stroke, plotStyle, name));
			Values.Add(new Series<double>(PrimaryBar));
			PlotBrushes.Add(new Series<Brush>(PrimaryBar));
		}

		/// <summary>Adds bars built from the primary ones; BarsPeriodType.Minute is the only type.</summary>
		public void AddDataSeries(BarsPeriodType periodType, int period)
		{
			BarsArray.Add(BarsArray[0].ToMinutes(period));
		}

		public void PlaySound(string soundFile)
		{
			Sounds.Add(new KeyValuePair<int, string>(PrimaryBar(), soundFile));
		}

		public EMA EMA(int period) { return Cached(BarsArray[0], bars => new EMA(bars, period), period); }

		public CCI CCI(int period) { return CCI(BarsArray[0], period); }

		public CCI CCI(Bars input, int period) { return Cached(input, bars => new CCI(bars, period), period); }

		public ATR ATR(int period) { return Cached(BarsArray[0], bars => new ATR(bars, period), period); }

		public MACD MACD(int fast, int slow, int smooth) { return Cached(BarsArray[0], bars => new MACD(bars, fast, slow), fast, slow, smooth); }

		internal void SetState(State state)
		{
			State = state;
			OnStateChange();
		}

		internal void Update(int barsInProgress)
		{
			BarsInProgress = barsInProgress;
			OnBarUpdate();
		}

		private int PrimaryBar() { return BarsArray[0].CurrentBar; }

		/// <summary>One instance per indicator type, input bars and parameters; without an input the
		/// primary bars are read, whichever bars are in progress.</summary>
		private T Cached<T>(Bars input, Func<Bars, T> create, params int[] parameters) where T : SystemIndicator
		{
			string key = typeof(T).Name + " " + BarsArray.IndexOf(input) + " " + string.Join(",", parameters);
			SystemIndicator found;
			if (!systemIndicators.TryGetValue(key, out found))
				systemIndicators[key] = found = create(input);
			return (T)found;
		}
	}
}
