public static class StringExt
{
	public static bool IsNullOrEmpty(string value)
	{
		return string.IsNullOrEmpty(value);
	}
}
