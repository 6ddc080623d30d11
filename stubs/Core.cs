// Stand-in for NinjaTrader's core namespaces that the indicator names: the install folder, the
// resource class of its Display attributes, and two namespaces that only its using lines name.
using System;
using System.IO;

namespace NinjaTrader.Core
{
	public static class Globals
	{
		/// <summary>The folder the program runs from, without a trailing separator.</summary>
		public static readonly string InstallDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
	}
}

namespace NinjaTrader.Core.FloatingPoint { }

namespace NinjaTrader.Cbi { }

namespace NinjaTrader.Custom
{
	public static class Resource { }
}
