// Stands in for Rewired (Rewired.Controller, Keyboard, Mouse, Joystick, ControllerPollingInfo,
// ControllerStatusChangedEventArgs): the keyboard (controller 0) and the mouse are real, read from the engine's Input;
// joysticks are never attached, so no Joystick is ever made and no controller event ever fires.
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

		internal Controller(ControllerType type, string hardwareName)
		{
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
		private Joystick() : base(ControllerType.Joystick, "Joystick")
		{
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
	}
}
