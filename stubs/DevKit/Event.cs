// Stand-in for DevKit's analytics: records each event and its properties in System.Diagnostics.Trace and sends nothing.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DevKit.Tracking
{
	public static class Event
	{
		public static void Track (string name, Dictionary<string, string> properties = null)
		{
			var values = properties == null ? "" : string.Join (", ", properties.Select (p => p.Key + "=" + p.Value));
			Trace.WriteLine ("Event: " + name + " " + values);
		}
	}
}
