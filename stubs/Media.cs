// Stand-in for WPF's System.Windows.Media brushes, which do not run here: a solid colour with an
// opacity. As in WPF, the named brushes are frozen, a frozen brush refuses a new Opacity, and
// Clone() gives an unfrozen copy.
using System;
using System.Globalization;

namespace System.Windows.Media
{
	public class Brush
	{
		private double opacity = 1.0;

		public Brush(uint color) { Color = color; }

		/// <summary>The colour as 0xAARRGGBB.</summary>
		public uint Color { get; private set; }

		public bool IsFrozen { get; private set; }

		public double Opacity
		{
			get { return opacity; }
			set
			{
				if (IsFrozen)
					throw new InvalidOperationException("Cannot set a property on a frozen Brush.");
				opacity = value;
			}
		}

		public Brush Clone() { return new Brush(Color) { opacity = opacity }; }

		public void Freeze() { IsFrozen = true; }

		/// <summary>"#AARRGGBB", followed by the opacity when it is not 1.</summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, opacity == 1.0 ? "#{0:X8}" : "#{0:X8} {1}", Color, opacity);
		}
	}

	public static class Brushes
	{
		public static readonly Brush Blue = Frozen(0xFF0000FF), Fuchsia = Frozen(0xFFFF00FF), Gold = Frozen(0xFFFFD700),
			Gray = Frozen(0xFF808080), Green = Frozen(0xFF008000), Ivory = Frozen(0xFFFFFFF0), Olive = Frozen(0xFF808000),
			Orange = Frozen(0xFFFFA500), Red = Frozen(0xFFFF0000), Silver = Frozen(0xFFC0C0C0), Yellow = Frozen(0xFFFFFF00);

		private static Brush Frozen(uint color)
		{
			Brush brush = new Brush(color);
			brush.Freeze();
			return brush;
		}
	}
}
