using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Weighted random: each element is drawn with a chance proportional to its weight. Drawing does not take the
/// element out. A cutoff keeps only the elements whose weight lies in [min, max].
/// </summary>
public class EvilWRandom<T>
{
	public delegate T parseConfigElementDelegate(string elementString);

	private List<T> elements = new List<T>();
	private List<float> weights = new List<float>();
	// running sums of the weights of the elements within the cutoff, rebuilt after a change
	private List<float> cumulative = new List<float>();
	private List<T> drawable = new List<T>();
	private bool dirty;
	private float cutoffMin = float.NegativeInfinity;
	private float cutoffMax = float.PositiveInfinity;

	// delayUpdate (more elements follow) changes nothing: the table is rebuilt at the next draw either way
	public void addElement(T element, float weight, bool delayUpdate = false)
	{
		elements.Add(element);
		weights.Add(weight);
		dirty = true;
	}

	public void removeElement(T element)
	{
		int index = elements.IndexOf(element);
		if (index < 0)
			return;
		elements.RemoveAt(index);
		weights.RemoveAt(index);
		dirty = true;
	}

	public void setCutoff(float min, float max)
	{
		cutoffMin = min;
		cutoffMax = max;
		dirty = true;
	}

	// Reads "element:weight,element:weight,..." with parse turning each element's text into an element.
	public void parseConfigurationString(string configuration, parseConfigElementDelegate parse)
	{
		foreach (string entry in configuration.Split(','))
		{
			string[] pair = entry.Split(':');
			addElement(parse(pair[0].Trim()), float.Parse(pair[1].Trim(), CultureInfo.InvariantCulture), true);
		}
	}

	// A weighted random element within the cutoff; default(T) when there is none.
	public T extractElement()
	{
		updateTable();
		if (drawable.Count == 0)
			return default(T);
		float total = cumulative[cumulative.Count - 1];
		// all weights nought: every element is as likely
		if (total <= 0f)
			return drawable[Random.Range(0, drawable.Count)];
		float roll = Random.Range(0f, total);
		for (int i = 0; i < drawable.Count; i++)
		{
			if (roll < cumulative[i])
				return drawable[i];
		}
		return drawable[drawable.Count - 1];
	}

	// Every element within the cutoff.
	public List<T> extractAllElements()
	{
		updateTable();
		return new List<T>(drawable);
	}

	public List<T> getElementsList()
	{
		return new List<T>(elements);
	}

	// The sum of the weights within the cutoff.
	public float getSum()
	{
		updateTable();
		return cumulative.Count == 0 ? 0f : cumulative[cumulative.Count - 1];
	}

	// Draws rolls times and counts how often each element came out, by its text.
	public Dictionary<string, int> testRandom(int rolls)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		for (int i = 0; i < rolls; i++)
		{
			string key = extractElement().ToString();
			int count;
			counts.TryGetValue(key, out count);
			counts[key] = count + 1;
		}
		return counts;
	}

	private void updateTable()
	{
		if (!dirty)
			return;
		dirty = false;
		cumulative.Clear();
		drawable.Clear();
		float sum = 0f;
		for (int i = 0; i < elements.Count; i++)
		{
			if (weights[i] < cutoffMin || weights[i] > cutoffMax)
				continue;
			sum += weights[i];
			cumulative.Add(sum);
			drawable.Add(elements[i]);
		}
	}
}
