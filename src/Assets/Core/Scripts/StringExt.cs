public static class StringExt
{
	public static bool IsNullOrEmpty(this string value)
	{
		return string.IsNullOrEmpty(value);
	}

	// Whether one of the items (tags split from a list) is value.
	public static bool matchOne(this string[] items, string value)
	{
		foreach (string item in items)
		{
			if (item.Trim() == value)
				return true;
		}
		return false;
	}
}
