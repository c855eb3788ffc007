// Stands in for NGUI (UIInput): real: the selected input takes typed text (Input.inputString, or UICamera.Type),
// keeps it in value (shown on its label), calls onChange when it changes and onSubmit on Enter (typed or the Return
// key while selected) or OnSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	static UIInput selected;
	string mValue = "";

	public static UIInput selection
	{
		get { return selected; }
		set { UICamera.selectedObject = value != null ? value.gameObject : null; }
	}

	public bool isSelected
	{
		get { return selected == this; }
		set
		{
			if (value) selection = this;
			else if (isSelected) selection = null;
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	void Update()
	{
		if (isSelected && !string.IsNullOrEmpty(Input.inputString)) OnInput(Input.inputString);
		if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) Submit();
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected) selected = this;
		else if (selected == this) selected = null;
	}

	void OnSubmit()
	{
		Submit();
	}

	void OnInput(string text)
	{
		char prev = ' ';
		foreach (char c in text)
		{
			if (c == '\b')
			{
				if (mValue.Length > 0) value = mValue.Substring(0, mValue.Length - 1);
			}
			else if (c == '\r' || (c == '\n' && prev != '\r'))
			{
				Submit();
			}
			else if (c != '\n')
			{
				value = mValue + c;
			}
			prev = c;
		}
	}
}
