// Stands in for Rewired (Rewired.Player): real: answers buttons and axes from the bindings of its enabled keyboard map,
// while it has the mouse its mouse map, and the maps of the joysticks given to it, reading the keys from the engine's
// Input. As in Rewired, which reads the devices once at the start of each frame, a map enabled during a frame drives
// the player from the next frame on.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired
{
	public sealed class Player
	{
		public int id { get; }
		public bool isPlaying;
		public ControllerHelper controllers { get; }

		internal Player(int id, ReInput.ControllerHelper devices, bool mapsEnabled)
		{
			this.id = id;
			controllers = new ControllerHelper(devices, mapsEnabled);
		}

		public bool GetButton(string actionName)
		{
			return value(actionName, false) > 0f;
		}

		public bool GetButtonDown(string actionName)
		{
			return value(actionName, false) > 0f && value(actionName, true) <= 0f;
		}

		public bool GetButtonUp(string actionName)
		{
			return value(actionName, false) <= 0f && value(actionName, true) > 0f;
		}

		public float GetAxis(string actionName)
		{
			return value(actionName, false);
		}

		public Vector2 GetAxis2D(string xActionName, string yActionName)
		{
			return new Vector2(value(xActionName, false), value(yActionName, false));
		}

		public Vector2 GetAxis2DPrev(string xActionName, string yActionName)
		{
			return new Vector2(value(xActionName, true), value(yActionName, true));
		}

		public bool GetAnyButton()
		{
			return anyElement(e => e.isHeld(false));
		}

		public bool GetAnyButtonUp()
		{
			return anyElement(e => !e.isHeld(false) && e.isHeld(true));
		}

		// The action's value now or in the frame before: +1 for each held key of the positive pole, -1 for the negative,
		// plus the joystick axes bound to it.
		private float value(string actionName, bool previousFrame)
		{
			int actionId = DefaultMaps.actionId(actionName);
			float sum = 0f;
			foreach (ActionElementMap element in activeElements())
			{
				float v = element.actionId == actionId ? element.value(previousFrame) : 0f;
				if (v != 0f)
				{
					sum += v;
					if (!previousFrame)
					{
						controllers.lastActive = element.controllerMap.controller;
					}
				}
			}
			return Math.Clamp(sum, -1f, 1f);
		}

		private bool anyElement(Predicate<ActionElementMap> match)
		{
			foreach (ActionElementMap element in activeElements())
			{
				if (match(element))
				{
					controllers.lastActive = element.controllerMap.controller;
					return true;
				}
			}
			return false;
		}

		private IEnumerable<ActionElementMap> activeElements()
		{
			foreach (ControllerMap map in controllers.maps.GetAllMaps())
			{
				if (map.enabled && (map.controllerType != ControllerType.Mouse || controllers.hasMouse))
				{
					foreach (ActionElementMap element in map.AllMaps)
					{
						yield return element;
					}
				}
			}
		}

		public sealed class ControllerHelper
		{
			public bool hasMouse;
			public MapHelper maps { get; }
			internal Controller lastActive;
			private readonly List<Joystick> joysticks = new List<Joystick>();

			internal ControllerHelper(ReInput.ControllerHelper devices, bool mapsEnabled)
			{
				hasMouse = mapsEnabled;
				maps = new MapHelper(new KeyboardMap(devices.Keyboard, DefaultMaps.keyboard) { enabled = mapsEnabled }, new ControllerMap(devices.Mouse, DefaultMaps.mouse) { enabled = mapsEnabled });
			}

			public IList<Joystick> Joysticks
			{
				get { return joysticks.AsReadOnly(); }
			}

			internal bool hasJoystick(int joystickId)
			{
				return joysticks.Exists(j => j.id == joystickId);
			}

			// The keyboard and the mouse belong to every player: only a joystick is given (with its map, on) or taken.
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				Joystick joystick = controller as Joystick;
				if (joystick == null || joysticks.Contains(joystick))
				{
					return;
				}
				if (removeFromOtherPlayers)
				{
					foreach (Player player in ReInput.players.AllPlayers)
					{
						player.controllers.RemoveController(joystick);
					}
				}
				joysticks.Add(joystick);
				maps.Add(new ControllerMap(joystick, DefaultMaps.joystick) { enabled = true });
			}

			public void RemoveController(Controller controller)
			{
				Joystick joystick = controller as Joystick;
				if (joystick != null && joysticks.Remove(joystick))
				{
					maps.Remove(joystick);
					if (lastActive == joystick)
					{
						lastActive = null;
					}
				}
			}

			public void ClearAllControllers()
			{
				foreach (Joystick joystick in joysticks.ToArray())
				{
					RemoveController(joystick);
				}
				hasMouse = false;
				lastActive = null;
			}

			// The controller that last drove one of this player's actions, else the keyboard while its map is on.
			public Controller GetLastActiveController()
			{
				if (lastActive != null)
				{
					return lastActive;
				}
				ControllerMap keyboardMap = maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
				return keyboardMap.enabled ? keyboardMap.controller : null;
			}
		}

		public sealed class MapHelper
		{
			private readonly List<ControllerMap> all;

			internal MapHelper(params ControllerMap[] maps)
			{
				all = new List<ControllerMap>(maps);
			}

			public IEnumerable<ControllerMap> GetAllMaps()
			{
				return all;
			}

			internal void Add(ControllerMap map)
			{
				all.Add(map);
			}

			internal void Remove(Controller controller)
			{
				all.RemoveAll(m => m.controller == controller);
			}

			public T GetMap<T>(int controllerId, string categoryName, string layoutName) where T : ControllerMap
			{
				return (T)all.Find(m => m is T && m.controllerId == controllerId && isIn(m, categoryName, layoutName));
			}

			public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
			{
				return all.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && isIn(m, categoryName, layoutName));
			}

			public void SetAllMapsEnabled(bool state)
			{
				foreach (ControllerMap map in all)
				{
					map.enabled = state;
				}
			}

			public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName)
			{
				SetMapsEnabled(state, controllerType, categoryName, null);
			}

			public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
			{
				foreach (ControllerMap map in all)
				{
					if (map.controllerType == controllerType && isIn(map, categoryName, layoutName))
					{
						map.enabled = state;
					}
				}
			}

			// Whether the map is of the category and the layout (any layout when it is null).
			private static bool isIn(ControllerMap map, string categoryName, string layoutName)
			{
				return map.category == categoryName && (layoutName == null || map.layout == layoutName);
			}
		}
	}
}
