/*
 * Returns at most the first |maxLength| characters, passing null or empty strings through
 * unchanged.
 */
using UnityEngine;

public static class StringExtensions
{
	public static string Left(this string value, int maxLength) {
		if (string.IsNullOrEmpty(value)) {
			return value;
		}
		maxLength = Mathf.Abs(maxLength);
		
		return (value.Length <= maxLength? value : value.Substring(0, maxLength));
	}
}
