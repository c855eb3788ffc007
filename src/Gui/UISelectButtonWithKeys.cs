/*
 * Moves a highlight over a grid of the child UIButtons using menu axes from one or more Rewired
 * players, and presses the highlighted button on Confirm. Buttons are stored row-major, so slot
 * (x, y) is index x + y * columns. Each button's child named SELECTOR is shown or hidden to mark
 * the current slot. init collects the buttons, Update turns axis edges into moveCursor calls, and
 * each move ends in select. select either fires an out-of-bound callback or moves the highlight,
 * and other menus pass focus between selectors through disableSelector and the enableSelector
 * overloads.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISelectButtonWithKeys : MonoBehaviour
{
	/// <summary>
	/// Move hooks receive the proposed slot by reference and may rewrite it before select runs.
	/// </summary>
	public delegate void OnCursorMovement(ref int newPosX, ref int newPosY);
	public delegate void OnOutOfBound(UISelectButtonWithKeys selector);

	public int columns                                                                    = 1;
	public OnCursorMovement onCursorMoveRight;
	public OnCursorMovement onCursorMoveLeft;
	public OnCursorMovement onCursorMoveUp;
	public OnCursorMovement onCursorMoveDown;

	public int startX                                                                     = 0;
	public int startY                                                                     = 0;
	public bool mouseAllowed                                                              = false;
	public bool useKeyDown                                                                = false;
	/// <summary>
	/// When true, each selection change presses the new button, and Confirm presses nothing.
	/// </summary>
	public bool pressuButtonOnSelectionChange                                             = false;

	UIButton[] buttons;

	/// <summary>
	/// Current slot; -1 means nothing has been selected yet.
	/// </summary>
	int selectedX = -1;
	int selectedY = -1;

	/// <summary>
	/// Set by each moveCursor call and cleared at the start of the next active Update, so readers
	/// should check it after Update, for example in LateUpdate.
	/// </summary>
	[HideInInspector]
	public bool selectionChanged;

	public UIButton[] getButtons()
	{
		return buttons;
	}

	public OnOutOfBound outOfBoundLeft, outOfBoundRight, outOfBoundTop, outOfBoundBottom;

	float startTime;

	public List<Rewired.Player> allInputs;


	/// <summary>
	/// An axis counts as pushed only when it crosses 0.3 this frame after being below it on the
	/// previous frame, so holding a stick gives a single step.
	/// </summary>
	float controllerInputAxisThreshold         = 0.3f;

	/// <summary>
	/// Blocks cursor moves while true. init and every move set it, and it clears on a frame where
	/// an input shows no axis edge and no Confirm, so an edge on the very first frame after init is
	/// ignored.
	/// </summary>
	bool pression = false;

	/// <summary>
	/// Limits input to one player and adopts that player's mouse setting; a null owner leaves
	/// everything unchanged.
	/// </summary>
	public void setOwner(GamePlayManager.PlayerEntity ownerPlayerEntity = null)
	{
		if (ownerPlayerEntity != null)
		{
			allInputs       = new List<Rewired.Player>() { ownerPlayerEntity.playerRewiredInput };
			mouseAllowed    = ownerPlayerEntity.playerRewiredInput.controllers.hasMouse;
		}
	}

	[HideInInspector]
	public bool menuStateIsChanging;

	public int selectedI
	{
		get
		{
			// Row-major index: with 5 columns, x 2 and y 1 give 7.
			return (selectedX + selectedY * columns);
		}
	}

	public UIButton selectedButton
	{
		get
		{
			return buttons[selectedI];
		}
	}


	void Start()
	{
		startTime = Time.time;

		if (buttons == null)
		{
			init();
		}
	}

	public void restart()
	{
		buttons = null;

		Start();
	}

	/// <summary>
	/// The input list is built only once, and later calls reuse it. Highlights on the previously
	/// collected buttons are hidden before the child buttons are collected again, and every button
	/// gets a probe that points back at this selector.
	/// </summary>
	public void init()
	{

		if (allInputs == null)
		{
			allInputs       = new List<Rewired.Player>()
			{
				Rewired.ReInput.players.SystemPlayer
			};

			if (Rewired.ReInput.players.SystemPlayer.controllers.hasMouse)
			{
				mouseAllowed = true;
			}

			if (GamePlayManager.Self != null && GamePlayManager.Self.activeGamePlayers.Count != 0)
			{
				foreach (GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
				{
					allInputs.Add(pe.playerRewiredInput);

					if (!mouseAllowed && pe.playerRewiredInput.controllers.hasMouse)
					{
						mouseAllowed = true;
					}
				}
			}
		}

		if (buttons != null)
		{
			foreach (UIButton button in buttons)
			{
				Transform sel = button.transform.FindChild("SELECTOR");
				sel.GetComponent<UIWidget>().enabled = false;

				foreach (Transform child in sel)
				{
					child.gameObject.SetActive(false);
				}
			}
		}

		buttons                                                 = GetComponentsInChildren<UIButton>();

		foreach (UIButton button in buttons)
		{
			UISelectButtonWithKeysProbe p = button.GetComponent<UISelectButtonWithKeysProbe>();

			if (p == null)
			{
				p       = button.gameObject.AddComponent<UISelectButtonWithKeysProbe>();
			}

			p.masterSelector    = this;

			Transform sel = button.transform.FindChild("SELECTOR");
			sel.GetComponent<UIWidget>().enabled = false;

			foreach (Transform child in sel)
			{
				child.gameObject.SetActive(false);
			}
		}

		if (isActive)
		{
			select(startX, startY);
		}

		for (int i = 0; i < 4; i++)
		{
			pression = true;
		}
	}

	void Update()
	{
		if (!isActive)
		{
			return;
		}

		selectionChanged            = false;

		if (Console.opened || menuStateIsChanging)
		{
			return;
		}

		foreach (Rewired.Player input in allInputs)
		{
			if (buttons.Length > 0)
			{
				Vector2 input2D = input.GetAxis2D("Menu Horizontal", "Menu Vertical");
				Vector2 prev2D  = input.GetAxis2DPrev("Menu Horizontal", "Menu Vertical");

				// useKeyDown chooses whether Confirm acts on press or on release. Either way the
				// frame ends here, even when pressuButtonOnSelectionChange suppresses the press.
				if (useKeyDown && input.GetButtonDown("Confirm") || (!useKeyDown && input.GetButtonUp("Confirm")))
				{
					if (!pressuButtonOnSelectionChange)
					{
						buttons[selectedX + selectedY * columns].SendMessage("OnPressed");
					}

					return;
				}

				// A positive vertical axis calls moveCursorDown, which lowers the row index toward
				// outOfBoundTop at row -1; a negative axis raises the row toward the bottom edge.
				if (input2D.y >= controllerInputAxisThreshold && prev2D.y < controllerInputAxisThreshold)
				{
					moveCursorDown();
					return;
				}

				if (input2D.y <= -controllerInputAxisThreshold && prev2D.y > -controllerInputAxisThreshold)
				{
					moveCursorUp();

					return;
				}

				if (input2D.x >= controllerInputAxisThreshold && prev2D.x < controllerInputAxisThreshold)
				{
					moveCursorRight();
					return;
				}

				if (input2D.x <= -controllerInputAxisThreshold && prev2D.x > -controllerInputAxisThreshold)
				{
					moveCursorLeft();
					return;
				}

				pression = false;
			}
		}
	}

	public void moveCursorRight()
	{
		if (!pression)
		{
			int newPosX = selectedX + 1;
			int newPosY = selectedY;

			if (onCursorMoveRight != null)
			{
				onCursorMoveRight(ref newPosX, ref newPosY);
			}
			select(newPosX, newPosY);
		}

		// Both flags are set even when pression blocked the move.
		pression = true;
		selectionChanged = true;
	}

	public void moveCursorLeft()
	{
		if (!pression)
		{
			int newPosX = selectedX - 1;
			int newPosY = selectedY;

			if (onCursorMoveLeft != null)
			{
				onCursorMoveLeft(ref newPosX, ref newPosY);
			}

			select(newPosX, newPosY);
		}

		pression = true;
		selectionChanged = true;
	}

	public void moveCursorUp()
	{
		if (!pression)
		{
			int newPosX = selectedX;
			int newPosY = selectedY + 1;

			if (onCursorMoveUp != null)
			{
				onCursorMoveUp(ref newPosX, ref newPosY);
			}

			select(newPosX, newPosY);
		}

		pression = true;
		selectionChanged = true;
	}

	public void moveCursorDown()
	{
		if (!pression)
		{
			int newPosX = selectedX;
			int newPosY = selectedY - 1;

			if (onCursorMoveDown != null)
			{
				onCursorMoveDown(ref newPosX, ref newPosY);
			}

			select(newPosX, newPosY);
		}

		pression = true;
		selectionChanged = true;
	}

	bool mouseWasEnabled;

	public void reEnableMouse()
	{
		if (mouseWasEnabled)
		{
			mouseAllowed = true;
		}
	}

	public bool isActive = true;

	/// <summary>
	/// Returns whether the selector was active before, and stores the mouse setting so
	/// reEnableMouse can restore it when the selector is enabled again.
	/// </summary>
	public bool disableSelector(bool disableMouse = false, bool keepSelectorActive = false)
	{
		bool wasEnabled = isActive;

		if (buttons == null)
		{
			restart();
		}

		mouseWasEnabled = mouseAllowed;

		if (disableMouse)
		{
			mouseAllowed = false;
		}

		if (!keepSelectorActive && buttons.Length > 0 && selectedX >= 0 && selectedY >= 0)
		{
			Transform sel = buttons[selectedX + selectedY * columns].transform.FindChild("SELECTOR");
			sel.GetComponent<UIWidget>().enabled = false;

			foreach (Transform child in sel)
			{
				child.gameObject.SetActive(false);
			}
		}

		isActive = false;

		return wasEnabled;
	}

	/// <summary>
	/// Every enable overload does nothing until buttons have been collected. Each then calls select
	/// with force set and sound off, so the highlight is redrawn silently.
	/// </summary>
	public void enableSelector(bool resetPosition = false)
	{
		if (buttons == null)
		{
			return;
		}

		enableCore();
		if (resetPosition || selectedX < 0)
		{
			select(startX, startY, true, false);
		}

		else
		{
			select(selectedX, selectedY, true, false);
		}
	}

	public void enableSelector(int positionX, int positionY)
	{
		if (buttons == null)
		{
			return;
		}

		enableCore();
		select(positionX, positionY, true, false);
	}

	public void enableSelector(GameObject activeButton)
	{
		if (buttons == null)
		{
			return;
		}

		enableCore();

		for (int i = 0; i < buttons.Length; i++)
		{
			if (activeButton == buttons[i].gameObject)
			{
				// Float division truncated to the row: index 7 with 5 columns gives row 1, column
				// 2. If the object is not a collected button, the start slot is used.
				int posi = (int)(((float)i) / columns);
				select(i - posi * columns, posi, true, false);
				return;
			}
		}
		select(startX, startY, true, false);
	}

	public void enableCore()
	{
		reEnableMouse();

		if (buttons.Length > 0 && selectedX >= 0 && selectedY >= 0)
		{
			Transform sel = buttons[selectedX + selectedY * columns].transform.FindChild("SELECTOR");
			sel.GetComponent<UIWidget>().enabled = false;

			foreach (Transform child in sel)
			{
				child.gameObject.SetActive(false);
			}
		}

		isActive = true;
	}

	public void select(GameObject obj)
	{
		if (buttons.Length == 0)
		{
			return;
		}

		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].gameObject == obj)
			{
				int posX = i % columns;
				int posY = (i - posX) / columns;

				select(posX, posY, false, false);
			}
		}
	}

	public void select(int x, int y, bool force = false, bool allowSound = true)
	{
		if (buttons == null)
		{
			init();
		}

		if (buttons.Length == 0)
		{
			return;
		}

		// Bounds are checked left, right, top, then bottom. An off-grid target never moves the
		// cursor; it only calls the matching callback if one is set, with a blip, and resets
		// startTime so this selector stays silent for the next 0.1 s.
		if (x < 0)
		{
			if (outOfBoundLeft != null)
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				outOfBoundLeft(this);
				startTime   = Time.time;
			}

			return;
		}

		if (x >= columns)
		{
			if (outOfBoundRight != null)
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				outOfBoundRight(this);
				startTime   = Time.time;
			}

			return;
		}

		if (y < 0)
		{
			if (outOfBoundTop != null)
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				outOfBoundTop(this);
				startTime   = Time.time;	
			}

			return;
		}

		// The bottom test uses the index, so a short last row counts too: with 5 columns and 13
		// buttons, (3, 2) is index 13 and out of bounds.
		if (x + y * columns >= buttons.Length)
		{
			if (outOfBoundBottom != null)
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				outOfBoundBottom(this);
				startTime   = Time.time;
			}

			return;
		}

		// Clamped because the old slot may still be -1, -1; with 5 columns that index is -6, which
		// becomes 0.
		Transform currentSelector = buttons[Mathf.Clamp(selectedX + selectedY * columns, 0, buttons.Length - 1)].transform.FindChild("SELECTOR");

		if (currentSelector != null)
		{
			currentSelector.GetComponent<UIWidget>().enabled = false;

			foreach (Transform child in currentSelector)
			{
				child.gameObject.SetActive(false);
			}
		}

		if (force || selectedX != x || selectedY != y)
		{
			if (pressuButtonOnSelectionChange)
			{
				selectedX   = x;
				selectedY   = y;

				// Sound is skipped for 0.1 s after Start or after an out-of-bound callback.
				if (allowSound && isActive && Time.time - startTime > 0.1f)
				{
					EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				}

				buttons[x + y * columns].SendMessage("OnPressed");
			}
			else if (allowSound && isActive && Time.time - startTime > 0.1f)
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
			}
		}

		selectedX                       = x;
		selectedY                       = y;

		currentSelector = buttons[selectedX + selectedY * columns].transform.FindChild("SELECTOR");

		if (currentSelector != null)
		{
			currentSelector.GetComponent<UIWidget>().enabled = true;

			foreach (Transform child in currentSelector)
			{
				child.gameObject.SetActive(true);
			}
		}
	}
}
