// Stand-in for the parts of NinjaTrader.Gui that the indicator calls: plot strokes and styles, the
// brush serializer that workspaces and templates use, and the property grid's editor attribute.
using System;
using System.Globalization;
using System.Windows.Media;

namespace NinjaTrader.Gui
{
	public enum DashStyleHelper { Dash, DashDot, DashDotDot, Dot, Solid }

	public enum PlotStyle { Line }

	public class Stroke
	{
		public Stroke(Brush brush, DashStyleHelper dashStyleHelper, float width)
		{
			Brush = brush;
			DashStyleHelper = dashStyleHelper;
			Width = width;
		}

		public Brush Brush { get; set; }
		public DashStyleHelper DashStyleHelper { get; set; }
		public float Width { get; set; }
	}

	public class Plot : Stroke
	{
		public Plot(Stroke stroke, PlotStyle plotStyle, string name) : base(stroke.Brush, stroke.DashStyleHelper, stroke.Width)
		{
			PlotStyle = plotStyle;
			Name = name;
		}

		public PlotStyle PlotStyle { get; set; }
		public string Name { get; set; }
	}

	public static class Serialize
	{
		/// <summary>Written as Brush.ToString() gives it: "#AARRGGBB", then the opacity when it is not 1.</summary>
		public static string BrushToString(Brush brush)
		{
			return brush.ToString();
		}

		public static Brush StringToBrush(string text)
		{
			string[] parts = text.Split(' ');
			Brush brush = new Brush(uint.Parse(parts[0].TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			if (parts.Length > 1)
				brush.Opacity = double.Parse(parts[1], CultureInfo.InvariantCulture);
			brush.Freeze();
			return brush;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(string editorTypeName) { EditorTypeName = editorTypeName; }

		public string EditorTypeName { get; private set; }
		public string Filter { get; set; }
	}
}

namespace NinjaTrader.Gui.Chart
{
	public enum ScaleJustification { Right }
}
