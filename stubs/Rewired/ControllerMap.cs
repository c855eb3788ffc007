// Stands in for Rewired (Rewired.InputAction, ControllerMap, KeyboardMap, ActionElementMap, ElementAssignment): real:
// a map binds actions to keys (KeyCodes; the mouse map to KeyCode.Mouse0/Mouse1; a joystick's map to its buttons and
// axes) and can be rebound.
using System.Collections.Generic;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired
{
	public sealed class InputAction
	{
		public int id { get; }
		public string name { get; }

		internal InputAction(int id, string name)
		{
			this.id = id;
			this.name = name;
		}
	}

	public class ControllerMap
	{
		private bool on;
		private int onSince;
		internal readonly Controller controller;
		// The keyboard and the mouse have one map each in every player, in category and layout "Default".
		internal readonly string category = "Default";
		internal readonly string layout = "Default";
		private readonly List<ActionElementMap> elements = new List<ActionElementMap>();

		internal ControllerMap(Controller controller, (string action, Pole pole, KeyCode key)[] bindings)
		{
			this.controller = controller;
			foreach (var binding in bindings)
			{
				ReplaceOrCreateElementMap(new ElementAssignment(binding.key, ModifierKeyFlags.None, DefaultMaps.actionId(binding.action), binding.pole));
			}
		}

		// A map turned on during a frame drives its player from the next frame.
		public bool enabled
		{
			get { return on; }
			set
			{
				if (value && !on)
				{
					onSince = Time.frameCount;
				}
				on = value;
			}
		}

		// Whether the map drove its player in this frame (ago 0) or the one before (ago 1); a frame count from before the
		// engine restarted is long ago.
		internal bool drives(int ago)
		{
			return on && (onSince < Time.frameCount - ago || onSince > Time.frameCount);
		}

		internal ControllerMap(Joystick joystick, (string action, Pole pole, int button, int axis)[] bindings)
		{
			controller = joystick;
			foreach (var binding in bindings)
			{
				ActionElementMap element = new ActionElementMap(this);
				element.actionId = DefaultMaps.actionId(binding.action);
				element.axisContribution = binding.pole;
				element.keyCode = binding.button < 0 ? KeyCode.None : joystick.buttonKey(binding.button);
				element.axis = binding.axis;
				element.button = binding.button;
				elements.Add(element);
			}
		}

		public ControllerType controllerType
		{
			get { return controller.type; }
		}

		public int controllerId
		{
			get { return controller.id; }
		}

		public IEnumerable<ActionElementMap> AllMaps
		{
			get { return elements; }
		}

		public bool ContainsAction(string actionName)
		{
			return GetElementMapsWithAction(actionName) != null;
		}

		public ActionElementMap[] GetElementMapsWithAction(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			return GetElementMapsWithAction(action == null ? -1 : action.id);
		}

		// The bindings of the action, or null when it has none (as the controls menu expects).
		public ActionElementMap[] GetElementMapsWithAction(int actionId)
		{
			List<ActionElementMap> found = elements.FindAll(e => e.actionId == actionId);
			return found.Count == 0 ? null : found.ToArray();
		}

		// Rebinds the element the assignment names, or adds a new one.
		public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
		{
			ActionElementMap element = elements.Find(e => e.id == assignment.elementMapId);
			if (element == null)
			{
				element = new ActionElementMap(this);
				elements.Add(element);
			}
			element.actionId = assignment.actionId;
			element.axisContribution = assignment.axisContribution;
			element.keyCode = assignment.keyboardKey;
			return true;
		}

		internal void ClearElementMaps()
		{
			elements.Clear();
		}
	}

	public sealed class KeyboardMap : ControllerMap
	{
		internal KeyboardMap(Controller controller, (string action, Pole pole, KeyCode key)[] bindings) : base(controller, bindings)
		{
		}

		public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
		{
			return ReplaceOrCreateElementMap(new ElementAssignment(keyCode, modifierKeyFlags, actionId, axisContribution) { elementMapId = elementMapId });
		}
	}

	// One binding: an action, the way it pushes, and the key (or mouse button) that drives it.
	public sealed class ActionElementMap
	{
		private static int nextId;
		public int id { get; } = nextId++;
		public int actionId { get; internal set; }
		public Pole axisContribution { get; internal set; }
		public KeyCode keyCode { get; internal set; }
		internal readonly ControllerMap controllerMap;
		// A joystick's element: its button (else -1) or its axis (else -1).
		internal int button = -1, axis = -1;
		private static readonly string[] buttonNames = { "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start" };
		private static readonly string[] axisNames = { "Left Stick X", "Left Stick Y", "Triggers", "Right Stick X", "Right Stick Y" };

		internal ActionElementMap(ControllerMap controllerMap)
		{
			this.controllerMap = controllerMap;
		}

		public string elementIdentifierName
		{
			get
			{
				if (axis >= 0)
				{
					return axisNames[axis];
				}
				if (button >= 0)
				{
					return buttonNames[button];
				}
				switch (keyCode)
				{
					case KeyCode.Mouse0:
						return "Left Mouse Button";
					case KeyCode.Mouse1:
						return "Right Mouse Button";
					default:
						return keyCode.ToString();
				}
			}
		}

		// What the element gives its action now or in the frame before: a held key +1 (-1 on the negative pole), an axis
		// its value.
		internal float value(bool previousFrame)
		{
			if (axis >= 0)
			{
				return controllerMap.drives(previousFrame ? 1 : 0) ? ((Joystick)controllerMap.controller).GetAxis(axis, previousFrame) : 0f;
			}
			return isHeld(previousFrame) ? (axisContribution == Pole.Positive ? 1f : -1f) : 0f;
		}

		// Whether the key is down now, or was down in the frame before (an axis is no key).
		internal bool isHeld(bool previousFrame)
		{
			if (axis >= 0 || !controllerMap.drives(previousFrame ? 1 : 0))
			{
				return false;
			}
			if (previousFrame)
			{
				return (Input.GetKey(keyCode) && !Input.GetKeyDown(keyCode)) || Input.GetKeyUp(keyCode);
			}
			return Input.GetKey(keyCode);
		}
	}

	public struct ElementAssignment
	{
		internal KeyCode keyboardKey;
		internal int actionId;
		internal Pole axisContribution;
		internal int elementMapId;

		// The game binds single keys only, so the modifier keys are always None.
		public ElementAssignment(KeyCode keyboardKey, ModifierKeyFlags modifierKeys, int actionId, Pole axisContribution)
		{
			this.keyboardKey = keyboardKey;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			elementMapId = -1;
		}
	}
}
