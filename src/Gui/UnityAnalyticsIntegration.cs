/*
 * Every member has an empty body, so playLevel records nothing.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour
{
	public UnityAnalyticsIntegration()
	{
	}

	private void Start()
	{
	}

	public static void playLevel(string name, int players)
	{
	}
}
