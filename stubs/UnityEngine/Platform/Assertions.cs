// Stands in for Unity's engine (UnityEngine.Assertions and UnityEngine.Assertions.Must): real: a failed assertion
// throws AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage)
		{
		}
	}

	public static class Assert
	{
		private static void Check(bool ok, string message, string userMessage)
		{
			if (!ok)
				throw new AssertionException(message, userMessage);
		}

		public static void IsTrue(bool condition, string message = null) { Check(condition, "Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { Check(!condition, "Value was True", message); }

		public static void AreEqual<T>(T expected, T actual, string message = null)
		{
			Check(EqualityComparer<T>.Default.Equals(expected, actual), "Values are not equal: expected " + expected + ", got " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual, string message = null)
		{
			Check(!EqualityComparer<T>.Default.Equals(expected, actual), "Values are equal: " + actual, message);
		}

		public static void AreApproximatelyEqual(float expected, float actual, float tolerance = 0.00001f, string message = null)
		{
			Check(Math.Abs(expected - actual) <= tolerance, "Values are not close enough: expected " + expected + ", got " + actual, message);
		}

		// A destroyed engine object counts as null, as with its == operator.
		public static void IsNull<T>(T value, string message = null) where T : class { Check(IsNullObject(value), "Value was not Null", message); }
		public static void IsNotNull<T>(T value, string message = null) where T : class { Check(!IsNullObject(value), "Value was Null", message); }

		private static bool IsNullObject(object value)
		{
			Object o = value as Object;
			return value == null || (o != null && o == null);
		}
	}
}

namespace UnityEngine.Assertions.Must
{
	public static class MustExtensions
	{
		public static void MustBeTrue(this bool value, string message = null) { Assert.IsTrue(value, message); }
		public static void MustBeFalse(this bool value, string message = null) { Assert.IsFalse(value, message); }
		public static void MustBeEqual<T>(this T actual, T expected, string message = null) { Assert.AreEqual(expected, actual, message); }
		public static void MustNotBeEqual<T>(this T actual, T expected, string message = null) { Assert.AreNotEqual(expected, actual, message); }
		public static void MustBeNull<T>(this T value, string message = null) where T : class { Assert.IsNull(value, message); }
		public static void MustNotBeNull<T>(this T value, string message = null) where T : class { Assert.IsNotNull(value, message); }
	}
}
