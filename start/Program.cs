// The start: does the host's part for ABC123siCITHRU through the stand-in's run in stubs/, on bars
// read from a CSV file, and prints what the indicator set, drew and played.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators.OBVIVAN;

static class Program
{
	/// <summary>Program bars.csv [Property=Value ...]: each value is converted from text as a property
	/// grid would and given to the indicator's public property of that name.</summary>
	static int Main(string[] args)
	{
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			if (args.Length == 0)
				throw new ArgumentException("usage: ABC123siCITHRU <bars.csv> [Property=Value ...]");
			string[] lines = File.ReadAllLines(args[0]);
			ABC123siCITHRU indicator = Host.Create<ABC123siCITHRU>();
			foreach (string setting in args.Skip(1))
			{
				int equals = setting.IndexOf('=');
				PropertyInfo property = equals > 0 ? typeof(ABC123siCITHRU).GetProperty(setting.Substring(0, equals)) : null;
				if (property == null || !property.CanWrite)
					throw new ArgumentException("unknown property: " + setting);
				property.SetValue(indicator, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Substring(equals + 1)));
			}
			Host.Run(indicator, lines);

			Bars bars = indicator.BarsArray[0];
			for (int i = 0; i < bars.Count; i++)
			{
				object plotBrush = indicator.PlotBrushes[0].GetValueAt(i);
				Console.WriteLine("{0:yyyy-MM-dd HH:mm}  bar {1}  outline {2}  back {3}  CrossoverLine {4}", bars.Time.GetValueAt(i),
					indicator.BarBrushes.GetValueAt(i) ?? (object)"-", indicator.CandleOutlineBrushes.GetValueAt(i) ?? (object)"-",
					indicator.BackBrushes.GetValueAt(i) ?? (object)"-", plotBrush == null ? "-" : indicator.CrossoverLine.GetValueAt(i).ToString("0.####") + " " + plotBrush);
			}
			foreach (var drawing in indicator.DrawObjects)
				Console.WriteLine("drawing {0}  {1}  {2}  brush {3}{4}", drawing.Key, drawing.Value.Kind, string.Join(" to ", drawing.Value.Anchors),
					drawing.Value.Brush, drawing.Value.AreaBrush == null ? "" : "  area " + drawing.Value.AreaBrush + " at " + drawing.Value.AreaOpacity + "%");
			foreach (var sound in indicator.Sounds)
				Console.WriteLine("sound {0:yyyy-MM-dd HH:mm}  {1}", bars.Time.GetValueAt(sound.Key), sound.Value);
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
			return 1;
		}
	}
}
