/*
 * Stores bindings by ID and answers input queries from them. Registering a binding first removes
 * its keys and axis from every other ID, so registration never leaves two IDs sharing one.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputProfile
{
	public Dictionary<string, InputEntry> keyBindings;

	/// <summary>
	/// Keeps IDs in first-registration order, which the dictionary does not promise; re-registering
	/// an ID keeps its place.
	/// </summary>
	private List<string> IDS;

	public InputProfile()
	{
		keyBindings = new Dictionary<string, InputEntry>();
		IDS = new List<string>();
	}

	private void freeKey(KeyCode key, string excludedID)
	{
		if (key == KeyCode.None)
		{
			return;
		}
		foreach (KeyValuePair<string, InputEntry> keyBinding in keyBindings)
		{
			if (excludedID != keyBinding.Key)
			{
				if (keyBinding.Value.key1 == key)
				{
					keyBinding.Value.key1 = KeyCode.None;
				}
				if (keyBinding.Value.key2 == key)
				{
					keyBinding.Value.key2 = KeyCode.None;
				}
				if (keyBinding.Value.alt1Key == key)
				{
					keyBinding.Value.alt1Key = KeyCode.None;
				}
				if (keyBinding.Value.alt2Key == key)
				{
					keyBinding.Value.alt2Key = KeyCode.None;
				}
			}
		}
	}

	/// <summary>
	/// A null axes matches only bindings that already have no mapping, so registering a button
	/// changes nothing here.
	/// </summary>
	private void freeAxis(string axes, string excludedID)
	{
		foreach (KeyValuePair<string, InputEntry> keyBinding in keyBindings)
		{
			if (excludedID != keyBinding.Key && keyBinding.Value.axisMapping == axes)
			{
				keyBinding.Value.axisMapping = null;
			}
		}
	}

	public void registerBinding(InputEntry entry)
	{
		freeKey(entry.key1, entry.ID);
		freeKey(entry.key2, entry.ID);
		freeKey(entry.alt1Key, entry.ID);
		freeKey(entry.alt2Key, entry.ID);
		freeAxis(entry.axisMapping, entry.ID);
		if (!keyBindings.ContainsKey(entry.ID))
		{
			IDS.Add(entry.ID);
		}
		keyBindings[entry.ID] = entry;
	}

	public void foreachBinding(keyEnumerationDelegate del)
	{
		foreach (KeyValuePair<string, InputEntry> keyBinding in keyBindings)
		{
			del(keyBinding.Key, keyBinding.Value);
		}
	}

	public InputEntry getBindingByID(string id)
	{
		if (keyBindings.ContainsKey(id))
		{
			return keyBindings[id];
		}
		return null;
	}

	public int getBindingsCount()
	{
		return keyBindings.Count;
	}

	public string[] getBindingsID()
	{
		return IDS.ToArray();
	}

	/// <summary>
	/// Priority is key1 (+1), key2 (-1), alt1Key (+1), alt2Key (-1), then the mapped axis. With
	/// key1 held and the stick at -0.6 the result is 1. Inversion applies only to the axis, turning
	/// a raw 0.4 into -0.4.
	/// </summary>
	public float getAxis(string id)
	{
		if (!keyBindings.ContainsKey(id))
		{
			return 0f;
		}
		if (Input.GetKey(keyBindings[id].key1))
		{
			return 1f;
		}
		if (Input.GetKey(keyBindings[id].key2))
		{
			return -1f;
		}
		if (Input.GetKey(keyBindings[id].alt1Key))
		{
			return 1f;
		}
		if (Input.GetKey(keyBindings[id].alt2Key))
		{
			return -1f;
		}
		if (keyBindings[id].axisMapping == null)
		{
			return 0f;
		}
		return Input.GetAxis(keyBindings[id].axisMapping) * (float)(keyBindings[id].invertAxis ? (-1) : 1);
	}

	/// <summary>
	/// Reads only the mapped axis and ignores every key.
	/// </summary>
	public float getProgressive(string id)
	{
		if (!keyBindings.ContainsKey(id))
		{
			return 0f;
		}
		if (keyBindings[id].axisMapping == null)
		{
			return 0f;
		}
		return Input.GetAxis(keyBindings[id].axisMapping) * (float)(keyBindings[id].invertAxis ? (-1) : 1);
	}

	public bool getButton(string id)
	{
		if (!keyBindings.ContainsKey(id))
		{
			return false;
		}
		// Buttons read only key1 and key2; the alternate keys count only in getAxis.
		return Input.GetKey(keyBindings[id].key1) || Input.GetKey(keyBindings[id].key2);
	}

	public bool getButtonDown(string id)
	{
		if (!keyBindings.ContainsKey(id))
		{
			return false;
		}
		return Input.GetKeyDown(keyBindings[id].key1) || Input.GetKeyDown(keyBindings[id].key2);
	}

	public bool getButtonUp(string id)
	{
		if (!keyBindings.ContainsKey(id))
		{
			return false;
		}
		return Input.GetKeyUp(keyBindings[id].key1) || Input.GetKeyUp(keyBindings[id].key2);
	}
}
