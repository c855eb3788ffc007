using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class UtilityMethods
{
	// the flashes running now, one for each object, with the time each ends
	private static Dictionary<GameObject, KeyValuePair<Easing, float>> flashes = new Dictionary<GameObject, KeyValuePair<Easing, float>>();

	// The scene's object of type T; where there is none, one made on an object of its own that outlives scenes.
	public static T findOrCreate<T>() where T : MonoBehaviour
	{
		T found = Object.FindObjectOfType(typeof(T)) as T;
		if (found == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			Object.DontDestroyOnLoad(go);
			found = go.AddComponent<T>();
		}
		return found;
	}

	// The singleton kept in cached; when there is none yet, the scene's object of type T (made where there is none).
	public static T findOrCreate<T>(ref T cached) where T : MonoBehaviour
	{
		if (cached == null)
			cached = findOrCreate<T>();
		return cached;
	}

	public static float RoundToDigit(this float value, int digits)
	{
		float power = Mathf.Pow(10f, digits);
		return Mathf.Round(value * power) / power;
	}

	// Maps value from the range [fromMin, fromMax] to the same proportion of [toMin, toMax].
	public static float lerpProportion(float fromMin, float fromMax, float toMin, float toMax, float value)
	{
		return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
	}

	// A random point of the two segments [-maxRadius, -minRadius] and [minRadius, maxRadius].
	public static float getPointInsideThorus1D(float minRadius, float maxRadius)
	{
		float radius = Random.Range(minRadius, maxRadius);
		return Random.value < 0.5f ? -radius : radius;
	}

	// A random point of the ring between minRadius and maxRadius around the origin, evenly spread over its area.
	public static Vector2 getPointInsideThorus2D(float minRadius, float maxRadius)
	{
		float radius = Mathf.Sqrt(Random.Range(minRadius * minRadius, maxRadius * maxRadius));
		float angle = Random.Range(0f, 2f * Mathf.PI);
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
	}

	// count points evenly spaced on a circle of radius, the first at startAngle degrees.
	public static List<Vector2> getPointsOnCirle(int count, float radius, float startAngle)
	{
		List<Vector2> points = new List<Vector2>();
		for (int i = 0; i < count; i++)
		{
			float angle = (startAngle + i * 360f / count) * Mathf.Deg2Rad;
			points.Add(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
		}
		return points;
	}

	// The interval [min, max] shrunk around its centre to factor of its length, as (min, max).
	public static Vector2 IntervalReductor1D(float min, float max, float factor)
	{
		float center = (min + max) * 0.5f;
		float halfLength = (max - min) * 0.5f * factor;
		return new Vector2(center - halfLength, center + halfLength);
	}

	// The component by component product of a and b (a_i * b_i, no sum), made positive if absolute.
	public static Vector3 EinsteinSum(Vector3 a, Vector3 b, bool absolute)
	{
		Vector3 result = Vector3.Scale(a, b);
		if (absolute)
			result = new Vector3(Mathf.Abs(result.x), Mathf.Abs(result.y), Mathf.Abs(result.z));
		return result;
	}

	public static Vector3 averageCollisionPosition(ContactPoint[] contacts)
	{
		Vector3 sum = Vector3.zero;
		foreach (ContactPoint contact in contacts)
			sum += contact.point;
		return sum / contacts.Length;
	}

	// The first object named name below root, depth first.
	public static GameObject findFirstChildByName(string name, GameObject root)
	{
		foreach (Transform child in root.transform)
		{
			if (child.name == name)
				return child.gameObject;
			GameObject found = findFirstChildByName(name, child.gameObject);
			if (found != null)
				return found;
		}
		return null;
	}

	public static Transform[] getOnlyDirectChildren(Transform parent)
	{
		Transform[] children = new Transform[parent.childCount];
		for (int i = 0; i < children.Length; i++)
			children[i] = parent.GetChild(i);
		return children;
	}

	// Sets every one of the animator's bool parameters named to the same value.
	public static void SetBool(this Animator animator, string[] names, bool value)
	{
		foreach (string name in names)
			animator.SetBool(name, value);
	}

	// Appends text to a log file in the game's data folder.
	public static void logToFile(string text, string fileName)
	{
		File.AppendAllText(Path.Combine(Application.persistentDataPath, fileName), text);
	}

	/// <summary>
	/// Flashes the colour of target (its NGUI widgets, or else the colour of its renderers' materials) from "from" to "to"
	/// and back within period. While the object flashes a new flash is refused (null) unless forceOverride, which
	/// stops the running one. colorProperty names the material colour; empty means _TintColor where the material has
	/// one, otherwise _Color. The easing runs under filter.
	/// </summary>
	public static Easing flashToColor(this GameObject target, Color from, Color to, float period, string filter, bool forceOverride = false, string colorProperty = "")
	{
		KeyValuePair<Easing, float> running;
		if (flashes.TryGetValue(target, out running) && Time.time < running.Value)
		{
			if (!forceOverride)
				return null;
			running.Key.clear();
		}

		UIWidget[] widgets = target.GetComponentsInChildren<UIWidget>();
		Material[] materials = new Material[0];
		if (widgets.Length == 0)
		{
			Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
			materials = new Material[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
				materials[i] = renderers[i].material;
		}

		System.Action<Color> apply = delegate(Color color)
		{
			if (target == null)
				return;
			foreach (UIWidget widget in widgets)
				widget.color = color;
			foreach (Material material in materials)
			{
				string property = colorProperty;
				if (string.IsNullOrEmpty(property))
					property = material.HasProperty("_TintColor") ? "_TintColor" : "_Color";
				material.SetColor(property, color);
			}
		};

		Easing flash = Easing.easeFloat(0f, 1f, period, EasingType.Linear, filter, RenderTimerType.UnityUpdate);
		flashes[target] = new KeyValuePair<Easing, float>(flash, Time.time + period);
		apply(from);
		flash.setOnEasingProgressFloat((es, value) =>
		{
			apply(Color.Lerp(from, to, Mathf.Sin(value * Mathf.PI)));
		});
		flash.setOnEasingComplete(es =>
		{
			KeyValuePair<Easing, float> current;
			if (flashes.TryGetValue(target, out current) && current.Key == es)
				flashes.Remove(target);
			apply(from);
		});
		return flash;
	}
}
