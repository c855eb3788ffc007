// Stands in for Rewired (Rewired.Controller, Keyboard, Mouse, Joystick, ControllerPollingInfo,
// ControllerStatusChangedEventArgs): the keyboard (controller 0) and the mouse are real, read from the engine's Input.
// A joystick is a plain gamepad the driver attaches (ReInput.controllers.AttachJoystick): its buttons are the engine's
// keys Joystick<N>Button<b> (N = id + 1), its axes values the driver sets (SetAxis), held until set again.
using System;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public class Controller
	{
		public int id { get; }
		public ControllerType type { get; }
		public string hardwareName { get; }

		internal Controller(ControllerType type, string hardwareName, int id = 0)
		{
			this.id = id;
			this.type = type;
			this.hardwareName = hardwareName;
		}
	}

	public sealed class Keyboard : Controller
	{
		// Every key of the keyboard: the key codes but None, the mouse buttons and the joystick buttons.
		private static readonly KeyCode[] keys = Enum.GetValues<KeyCode>().Where(k => k != KeyCode.None && !k.ToString().StartsWith("Mouse") && !k.ToString().StartsWith("Joystick")).ToArray();

		internal Keyboard() : base(ControllerType.Keyboard, "Keyboard")
		{
		}

		// The first key that went down this frame, if any.
		public ControllerPollingInfo PollForFirstKeyDown()
		{
			foreach (KeyCode key in keys)
			{
				if (Input.GetKeyDown(key))
				{
					return new ControllerPollingInfo(true, key);
				}
			}
			return new ControllerPollingInfo(false, KeyCode.None);
		}
	}

	public sealed class Mouse : Controller
	{
		internal Mouse() : base(ControllerType.Mouse, "Mouse")
		{
		}
	}

	public sealed class Joystick : Controller
	{
		// Per axis: the value the driver set, the value before it, and the first frame that reads the new one.
		private readonly float[] axes = new float[6], axesBefore = new float[6];
		private readonly int[] axesFrom = new int[6];

		internal Joystick(int id) : base(ControllerType.Joystick, "Joystick", id)
		{
		}

		public KeyCode buttonKey(int button)
		{
			return KeyCode.Joystick1Button0 + 20 * id + button;
		}

		// The driver's, between frames: the axis (0 left stick x, 1 left stick y, 3 right stick x, 4 right stick y)
		// holds this value from the next frame on.
		public void SetAxis(int axis, float value)
		{
			axesBefore[axis] = GetAxis(axis, false);
			axes[axis] = value;
			axesFrom[axis] = Time.frameCount;
		}

		// The axis now, or in the frame before (a value set before the engine restarted counts as old).
		public float GetAxis(int axis, bool previousFrame)
		{
			int frame = Time.frameCount - (previousFrame ? 1 : 0);
			return frame >= axesFrom[axis] || axesFrom[axis] > Time.frameCount ? axes[axis] : axesBefore[axis];
		}

		public bool supportsVibration
		{
			get { return false; }
		}

		public int vibrationMotorCount
		{
			get { return 0; }
		}

		public void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors)
		{
		}
	}

	public struct ControllerPollingInfo
	{
		public bool success { get; }
		public KeyCode keyboardKey { get; }

		internal ControllerPollingInfo(bool success, KeyCode keyboardKey)
		{
			this.success = success;
			this.keyboardKey = keyboardKey;
		}
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public ControllerType controllerType { get; }
		public int controllerId { get; }

		internal ControllerStatusChangedEventArgs(ControllerType controllerType, int controllerId)
		{
			this.controllerType = controllerType;
			this.controllerId = controllerId;
		}
	}
}
