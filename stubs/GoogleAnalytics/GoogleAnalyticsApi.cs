/*
 * Stand-in for the Google Analytics client (an analytics service, not rebuilt here). It has only
 * what FennoTo calls: Enabled, and TrackEvent, which writes each event to Trace while Enabled is
 * true and does nothing otherwise. Nothing leaves the machine. The class sits in the JalsaLia
 * namespace, which every caller imports or lives in.
 */
using System.Diagnostics;

namespace JalsaLia
{
	public static class GoogleAnalyticsApi
	{
		public static bool Enabled { get; set; }

		public static void TrackEvent(string screen, string category, string action, string label, int? value = null)
		{
			if (!Enabled)
				return;
			Trace.WriteLine(string.Format("screen={0} category={1} action={2} label={3} value={4}",
				screen, category, action, label, value), "GoogleAnalytics");
		}
	}
}
