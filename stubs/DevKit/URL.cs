// Stand-in for DevKit's URL: opens an address with the default browser.
using System.Diagnostics;

namespace DevKit
{
	public static class URL
	{
		public static void Open (string url)
		{
			Process.Start (new ProcessStartInfo (url) { UseShellExecute = true });
		}
	}
}
