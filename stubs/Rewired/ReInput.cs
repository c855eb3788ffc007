// Stands in for Rewired (Rewired.ReInput): real: four players and the system player, the keyboard (controller 0), the
// mouse, the joysticks the driver attaches (AttachJoystick: the connected event fires, as when a pad is plugged in)
// and the actions of Rewired.Data.Mapping.DefaultMaps. Joysticks are never unplugged: the disconnect events never fire.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly MappingHelper mapping = new MappingHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
		public static readonly PlayerHelper players = new PlayerHelper(controllers);

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent
		{
			add { }
			remove { }
		}

		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent
		{
			add { }
			remove { }
		}

		public sealed class PlayerHelper
		{
			private const int playerCount = 4;
			private readonly List<Player> all = new List<Player>();

			internal PlayerHelper(ControllerHelper controllers)
			{
				// The system player starts with its keyboard and mouse maps on; the others wait to be given a controller.
				SystemPlayer = new Player(9999999, controllers, true);
				all.Add(SystemPlayer);
				for (int i = 0; i < playerCount; i++)
				{
					all.Add(new Player(i, controllers, false));
				}
			}

			public Player SystemPlayer { get; }

			public IList<Player> AllPlayers
			{
				get { return all.AsReadOnly(); }
			}

			public Player GetSystemPlayer()
			{
				return SystemPlayer;
			}

			public Player GetPlayer(int playerId)
			{
				return all.Find(p => p.id == playerId);
			}
		}

		public sealed class ControllerHelper
		{
			public Keyboard Keyboard { get; } = new Keyboard();
			public Mouse Mouse { get; } = new Mouse();
			private readonly List<Joystick> joysticks = new List<Joystick>();

			public IList<Joystick> Joysticks
			{
				get { return joysticks.AsReadOnly(); }
			}

			public int joystickCount
			{
				get { return joysticks.Count; }
			}

			// The driver's: a plain gamepad is plugged in, with the next id.
			public Joystick AttachJoystick()
			{
				Joystick joystick = new Joystick(joysticks.Count);
				joysticks.Add(joystick);
				if (ControllerConnectedEvent != null)
				{
					ControllerConnectedEvent(new ControllerStatusChangedEventArgs(ControllerType.Joystick, joystick.id));
				}
				return joystick;
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				switch (controllerType)
				{
					case ControllerType.Keyboard:
						return Keyboard;
					case ControllerType.Mouse:
						return Mouse;
					case ControllerType.Joystick:
						return joysticks.Find(j => j.id == controllerId);
					default:
						return null;
				}
			}

			// The keyboard and the mouse belong to every player; a joystick to the player it was given to.
			public bool IsControllerAssignedToPlayer(ControllerType controllerType, int controllerId, int playerId)
			{
				if (controllerType == ControllerType.Joystick)
				{
					Player player = players.GetPlayer(playerId);
					return player != null && player.controllers.hasJoystick(controllerId);
				}
				return controllerType == ControllerType.Keyboard || controllerType == ControllerType.Mouse;
			}
		}

		public sealed class MappingHelper
		{
			private readonly List<InputAction> actions = new List<InputAction>();

			internal MappingHelper()
			{
				for (int id = 0; id < DefaultMaps.actions.Length; id++)
				{
					actions.Add(new InputAction(id, DefaultMaps.actions[id]));
				}
			}

			public InputAction GetAction(string actionName)
			{
				return actions.Find(a => a.name == actionName);
			}
		}
	}
}
