/*
 * Holds one named binding: a button or axis with two primary keys, two alternate keys, and an
 * optional axis name with an inversion flag.
 */
using UnityEngine;

public class InputEntry
{
	public string ID;

	public InputType type;

	public KeyCode key1;

	public KeyCode key2;

	public KeyCode alt1Key;

	public KeyCode alt2Key;

	public string axisMapping;

	public bool invertAxis;

	public static InputEntry creatAxis(string ID, JoyAxis axis, KeyCode defaultPositiveKey, KeyCode defaultNegativeKey, bool invert)
	{
		InputEntry inputEntry = new InputEntry();
		inputEntry.type = InputType.Axis;
		inputEntry.ID = ID;
		// The JoyAxis value indexes the manager's axis-name table, so the enum order must line up
		// with that table.
		inputEntry.axisMapping = InputProfileManager.Self.controllerAxisToCheck[(int)axis];
		inputEntry.key1 = defaultPositiveKey;
		inputEntry.key2 = defaultNegativeKey;
		inputEntry.invertAxis = invert;
		return inputEntry;
	}

	public static InputEntry createButton(string ID, KeyCode defaultKey1, KeyCode defaultKey2)
	{
		// type keeps its zero value, which is the row that learningProcess fills with the button
		// passes.
		return new InputEntry
		{
			ID = ID,
			key1 = defaultKey1,
			key2 = defaultKey2
		};
	}

	public void reset()
	{
		// Clears keys and axis but keeps ID, type and invertAxis.
		key1 = KeyCode.None;
		key2 = KeyCode.None;
		alt1Key = KeyCode.None;
		alt2Key = KeyCode.None;
		axisMapping = null;
	}
}
