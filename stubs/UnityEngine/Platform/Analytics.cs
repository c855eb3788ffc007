// Stands in for Unity's engine (UnityEngine.Analytics): plain: events are accepted and go nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName) { return AnalyticsResult.Ok; }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
	}
}
