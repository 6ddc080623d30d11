// Stand-in for NinjaTrader's drawing tools: each drawing is kept on its indicator by tag, and a
// new drawing with a tag already on the chart replaces that object. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using NinjaTrader.Gui;
using NinjaTrader.NinjaScript.Indicators;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	public class ChartAnchor
	{
		/// <summary>Set for an anchor given in bars ago: CurrentBar - barsAgo.</summary>
		public int? BarIndex { get; set; }
		/// <summary>Set for an anchor given as a time.</summary>
		public DateTime? Time { get; set; }
		public double Price { get; set; }

		public override string ToString()
		{
			return (Time.HasValue ? Time.Value.ToString("yyyy-MM-dd HH:mm") : "bar " + BarIndex) + " @ " + Price.ToString(CultureInfo.InvariantCulture);
		}
	}

	public class DrawingTool
	{
		public string Kind { get; set; }
		public List<ChartAnchor> Anchors { get; set; }
		public Brush Brush { get; set; }
		public Brush AreaBrush { get; set; }
		public int AreaOpacity { get; set; }
	}

	public static class Draw
	{
		public static DrawingTool Line(Indicator owner, string tag, int startBarsAgo, double startY, int endBarsAgo, double endY, Brush brush)
		{
			return Add(owner, tag, "Line", brush, null, 0, Anchor(owner, startBarsAgo, startY), Anchor(owner, endBarsAgo, endY));
		}

		/// <summary>
		/// isAutoScale is ignored here, in Dot and in the arrows, whereas NinjaTrader stores it on
		/// the drawing's IsAutoScale.
		/// </summary>
		public static DrawingTool Rectangle(Indicator owner, string tag, bool isAutoScale, int startBarsAgo, double startY, int endBarsAgo, double endY, Brush brush, Brush areaBrush, int areaOpacity)
		{
			return Add(owner, tag, "Rectangle", brush, areaBrush, areaOpacity, Anchor(owner, startBarsAgo, startY), Anchor(owner, endBarsAgo, endY));
		}

		public static DrawingTool Dot(Indicator owner, string tag, bool isAutoScale, int barsAgo, double y, Brush brush)
		{
			return Add(owner, tag, "Dot", brush, null, 0, Anchor(owner, barsAgo, y));
		}

		/// <summary>
		/// dashStyle and width are accepted but not stored, so the drawing keeps only its brush,
		/// whereas NinjaTrader's Ray is drawn with that dash style and width.
		/// </summary>
		public static DrawingTool Ray(Indicator owner, string tag, DateTime startTime, double startY, DateTime endTime, double endY, Brush brush, DashStyleHelper dashStyle, int width)
		{
			return Add(owner, tag, "Ray", brush, null, 0, new ChartAnchor { Time = startTime, Price = startY }, new ChartAnchor { Time = endTime, Price = endY });
		}

		public static DrawingTool ArrowUp(Indicator owner, string tag, bool isAutoScale, DateTime time, double y, Brush brush)
		{
			return Add(owner, tag, "ArrowUp", brush, null, 0, new ChartAnchor { Time = time, Price = y });
		}

		public static DrawingTool ArrowDown(Indicator owner, string tag, bool isAutoScale, DateTime time, double y, Brush brush)
		{
			return Add(owner, tag, "ArrowDown", brush, null, 0, new ChartAnchor { Time = time, Price = y });
		}

		private static ChartAnchor Anchor(Indicator owner, int barsAgo, double price)
		{
			return new ChartAnchor { BarIndex = owner.CurrentBar - barsAgo, Price = price };
		}

		private static DrawingTool Add(Indicator owner, string tag, string kind, Brush brush, Brush areaBrush, int areaOpacity, params ChartAnchor[] anchors)
		{
			DrawingTool tool = new DrawingTool { Kind = kind, Anchors = new List<ChartAnchor>(anchors), Brush = brush, AreaBrush = areaBrush, AreaOpacity = areaOpacity };
			owner.DrawObjects[tag] = tool;
			return tool;
		}
	}
}
