/*
 * Pools floating text labels drawn over the game view: damage numbers, icons, onomatopoeia, and
 * info or auxiliary texts attached to a character. Each create method takes a label from
 * getFreeFlyingGui, which either dequeues a recycled label or instantiates the prefab under the
 * flying numbers panel. It then sets the label's size, lifetime, speed, world origin, text and
 * font. Every frame, Update projects the origin plus elapsed time times moveSpeed through the main
 * camera into the GUI camera, then scales, fades and rotates the label. It returns the label to
 * the free queue once its lifetime has run out. The static pool collections are shared by all
 * instances, and clearAllFlyingGuis destroys every label.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class FlyingNumbersGui : ProgressiveDepthGui
{
	/// <summary>
	/// freeFlyingGuis holds inactive labels ready for reuse, and allFlyingGuis holds every label
	/// ever created, so equal counts mean no label is on screen.
	/// </summary>
	private static Queue<FlyingNumbersGui> freeFlyingGuis = new Queue<FlyingNumbersGui>();
	private static List<FlyingNumbersGui> allFlyingGuis = new List<FlyingNumbersGui>();
	/// <summary>
	/// Running depth counter passed by reference to setProgressiveDepth each time a label is taken
	/// from the pool.
	/// </summary>
	private static int currentDepth = 0;

	/// <summary>
	/// Number of labels cacheFlyingGuis creates ahead of time.
	/// </summary>
	private static int guisToCache = 20;


	/* ----INSTANCE---------------------------------------------------------------------- */

	private float startTime;
	private Vector3 origin;
	private UILabel label;
	private bool flashSize;
	private bool rotating;
	private float dropAccelerationY;
	private float lifetime;
	private float fadeTime;
	private Vector2 moveSpeed;
	private float autofitStartSize;
	private Transform parent; // for relative placement when a character is damaged
	/// <summary>
	/// Counts Update calls for this component; when it reaches 2, meaning on the third Update, the
	/// label alpha is set to 1.
	/// </summary>
	private int updateCount;
	protected override bool areAllGuisFree()
	{
		return freeFlyingGuis.Count == allFlyingGuis.Count;
	}

	private static FlyingNumbersGui getFreeFlyingGui()
	{
		FlyingNumbersGui newFlyingGui;

		// Regular behaviour: dequeue free Gui
		if (freeFlyingGuis.Count == 0)
		{
			newFlyingGui =
				NGUITools.AddChild(GameOptions.Self.FlyingNumbersPanel,
					ResourceManager.loadGameObject("GuiPrefabs/FlyingNumberGui")).GetComponent<FlyingNumbersGui>();
			allFlyingGuis.Add(newFlyingGui);
		}
		else
		{
			newFlyingGui = freeFlyingGuis.Dequeue();
			// Recycled labels were deactivated, so they must be reactivated before Update runs on
			// them again.
			newFlyingGui.gameObject.SetActive(true);
		}

		// Resetting startTime restarts the age that Update uses for size, fade, movement and
		// recycling.
		newFlyingGui.startTime = EvilTimer.time(0);
		setProgressiveDepth(newFlyingGui, ref currentDepth);
		return newFlyingGui;
	}

	public static void cacheFlyingGuis()
	{
		// Each pre-created label is recycled immediately, so it starts inactive and waiting in the
		// free queue.
		for (int i = 0; i < guisToCache; i++)
		{
			FlyingNumbersGui newFlyingGui = NGUITools.AddChild(GameOptions.Self.FlyingNumbersPanel,
					ResourceManager.loadGameObject("GuiPrefabs/FlyingNumberGui")).GetComponent<FlyingNumbersGui>();
			allFlyingGuis.Add(newFlyingGui);
			newFlyingGui.recycle();
		}
	}
	private void recycle()
	{
		// Deactivating stops Update on the label, and alpha is restored to 1 before the label is
		// queued for reuse.
		gameObject.SetActive(false);
		label.alpha = 1f;
		freeFlyingGuis.Enqueue(this);
	}

	public static void clearAllFlyingGuis()
	{
		// Both collections are emptied, so the next fetch creates a fresh prefab instance instead
		// of returning a destroyed object.
		freeFlyingGuis.Clear();
		foreach (FlyingNumbersGui fng in allFlyingGuis)
		{
			DestroyImmediate(fng.gameObject);
		}
		allFlyingGuis.Clear();
	}

	public static void createFlyingIcon(Vector3 position, string iconName)
	{
		FlyingNumbersGui newFlyingNumber = FlyingNumbersGui.getFreeFlyingGui();
		newFlyingNumber.flashSize = true;
		newFlyingNumber.rotating = false;

		// Pop in and out of existence
		newFlyingNumber.autofitStartSize = GameOptions.Self.damageSizeMult;
		newFlyingNumber.transform.localScale =
			Vector3.one * newFlyingNumber.autofitStartSize;

		// Moving acceleration
		newFlyingNumber.dropAccelerationY = GameOptions.Self.damageDropAccel;

		// Lifetime
		newFlyingNumber.lifetime = GameOptions.Self.damageLifetime;

		// Initial state, position and movement
		newFlyingNumber.transform.rotation = Quaternion.identity;
		// Icons use 0.2 to 0.5 of the average horizontal speed, and they rise faster than damage
		// numbers because the vertical factor is 1.2 to 1.6 instead of 1 to 1.2.
		newFlyingNumber.moveSpeed = new Vector2(
				UtilityMethods.getPointInsideThorus1D(
					GameOptions.Self.damageAverageSpeed.x * 0.2f, GameOptions.Self.damageAverageSpeed.x * 0.5f),
				GameOptions.Self.damageAverageSpeed.y * UnityEngine.Random.Range(1.2f, 1.6f));
		// The horizontal offset is derived from moveSpeed.x by lerpProportion, mapping the speed
		// range onto the displacement range. The vertical offset is always damageDisplacement.y.
		newFlyingNumber.origin = position +
			new Vector3(
				UtilityMethods.lerpProportion(
					-GameOptions.Self.damageAverageSpeed.x, GameOptions.Self.damageAverageSpeed.x,
					-GameOptions.Self.damageDisplacement.x, GameOptions.Self.damageDisplacement.x,
					newFlyingNumber.moveSpeed.x),
				GameOptions.Self.damageDisplacement.y);
		newFlyingNumber.parent = null;

		// Set text
		newFlyingNumber.label.text = "[" + iconName + "]";

		// Set initial screen position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(newFlyingNumber.origin);
		viewportPoint.z = 0;
		newFlyingNumber.transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

		newFlyingNumber.label.bitmapFont = GameOptions.Self.flyingNumberIconFont;
	}

	public static void createDamage(Vector3 position, int amount, string damageType)
	{
		FlyingNumbersGui newFlyingNumber = FlyingNumbersGui.getFreeFlyingGui();
		newFlyingNumber.flashSize = true;
		newFlyingNumber.rotating = false;

		// Pop in and out of existence
		newFlyingNumber.autofitStartSize = GameOptions.Self.damageSizeMult;
		newFlyingNumber.transform.localScale =
			Vector3.one * newFlyingNumber.autofitStartSize;

		// Moving acceleration
		newFlyingNumber.dropAccelerationY = GameOptions.Self.damageDropAccel;

		// Lifetime
		newFlyingNumber.lifetime = GameOptions.Self.damageLifetime;

		// Initial state, position and movement
		newFlyingNumber.transform.rotation = Quaternion.identity;
		// Damage numbers use between half and all of the average horizontal speed, with vertical
		// speed scaled by 1 to 1.2.
		newFlyingNumber.moveSpeed = new Vector2(
				UtilityMethods.getPointInsideThorus1D(
					GameOptions.Self.damageAverageSpeed.x * 0.5f, GameOptions.Self.damageAverageSpeed.x),
				GameOptions.Self.damageAverageSpeed.y * UnityEngine.Random.Range(1f, 1.2f));
		newFlyingNumber.origin = position +
			new Vector3(
				UtilityMethods.lerpProportion(
					-GameOptions.Self.damageAverageSpeed.x, GameOptions.Self.damageAverageSpeed.x,
					-GameOptions.Self.damageDisplacement.x, GameOptions.Self.damageDisplacement.x,
					newFlyingNumber.moveSpeed.x),
				GameOptions.Self.damageDisplacement.y);
		newFlyingNumber.parent = null;

		// Set text
		string prefix = string.Empty;
		// The prefix and flashing colour both depend on the sign of amount, and the absolute value
		// is displayed. For example, -35 physical shows "35" flashing damagePhysicalColor, while
		// 20 shows "+ 20" flashing damageHealingColor.
		Color flashingColor = getDamageTypeFlashingColor(damageType, amount, out prefix);
		newFlyingNumber.label.text = prefix + Mathf.Abs(amount).ToString();

		// Set initial screen position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(newFlyingNumber.origin);
		viewportPoint.z = 0;
		newFlyingNumber.transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

		// Set base color
		Color baseColor = Color.white;

		// True damage
		if (damageType == "true")
		{
			newFlyingNumber.autofitStartSize = GameOptions.Self.damageCriticalSizeMult;
			newFlyingNumber.transform.localScale =
				Vector3.one * newFlyingNumber.autofitStartSize;
	
			baseColor = GameOptions.Self.damageTrueColorBase;
		}

		newFlyingNumber.label.color = baseColor;

		newFlyingNumber.label.bitmapFont = GameOptions.Self.flyingNumbersFontNew;
		newFlyingNumber.label.spacingX = GameOptions.Self.flyingNumbersFontSpacing;
		// Passes base colour, flashing colour and the label's lifetime to flashToColor for this
		// label's game object.
		UtilityMethods.flashToColor(newFlyingNumber.gameObject, baseColor, flashingColor, newFlyingNumber.lifetime,
			"flyingNumber", false, string.Empty);
	}

	public static void createOnomatopoeia(Vector3 position, string text, Color color)
	{
		FlyingNumbersGui newFlyingOnom = FlyingNumbersGui.getFreeFlyingGui();
		newFlyingOnom.flashSize = true;
		newFlyingOnom.rotating = true;

		// Pop in and out of existence
		newFlyingOnom.autofitStartSize = GameOptions.Self.onomSizeMult;
		newFlyingOnom.transform.localScale =
			Vector3.one * newFlyingOnom.autofitStartSize;

		// Moving acceleration
		newFlyingOnom.dropAccelerationY = GameOptions.Self.onomDropAccel;

		// Lifetime
		newFlyingOnom.lifetime = GameOptions.Self.onomLifetime;

		// Movement and position
		newFlyingOnom.moveSpeed = new Vector2(
				UtilityMethods.getPointInsideThorus1D(
					GameOptions.Self.onomAverageSpeed.x * 0.5f, GameOptions.Self.onomAverageSpeed.x),
				GameOptions.Self.onomAverageSpeed.y * UnityEngine.Random.Range(1f, 1.2f));
		// The offset is pushed to the same side the text moves on. Mathf.Sign returns 1 for a
		// speed of exactly 0.
		newFlyingOnom.origin = position +
			new Vector3(GameOptions.Self.onomDisplacement.x * Mathf.Sign(newFlyingOnom.moveSpeed.x), GameOptions.Self.onomDisplacement.y, 0);

		// Rotation
		newFlyingOnom.transform.rotation = Quaternion.Euler(0, 0,
            Mathf.Sign(newFlyingOnom.moveSpeed.x) *
			UnityEngine.Random.Range(GameOptions.Self.onomMinRotationAbsDeg, GameOptions.Self.onomMaxRotationAbsDeg));

		newFlyingOnom.parent = null;

		// Set text
		newFlyingOnom.label.text = text;

		// Set initial screen position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(newFlyingOnom.origin);
		viewportPoint.z = 0;
		newFlyingOnom.transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

		// Set color
		newFlyingOnom.label.color = color;

		newFlyingOnom.label.bitmapFont = GameOptions.Self.onomatopoeiasFontNew;
		newFlyingOnom.label.spacingX = GameOptions.Self.onomatopoeiasFontSpacing;
	}

	public static void createInfo(CharacterController character, string text, Color color)
	{
		// A null character returns before any label is taken from the pool.
		if (character == null)
		{
			return;
		}
		FlyingNumbersGui newFlyingInfo = FlyingNumbersGui.getFreeFlyingGui();
		newFlyingInfo.flashSize = false;
		newFlyingInfo.rotating = false;

		// Pop in and out of existence
		newFlyingInfo.autofitStartSize = GameOptions.Self.infoSizeMult;
		newFlyingInfo.transform.localScale =
			Vector3.one * newFlyingInfo.autofitStartSize;

		// Moving acceleration
		newFlyingInfo.dropAccelerationY = GameOptions.Self.infoDropAccel;

		// Lifetime
		newFlyingInfo.lifetime = GameOptions.Self.damageLifetime;

		// Initial state, position and movement
		newFlyingInfo.transform.rotation = Quaternion.identity;
		Vector2 randomInsideUnitCircle = UnityEngine.Random.insideUnitCircle;
		// Here origin is an offset relative to the character and not a world position. Update adds
		// parent.position every frame, so the text follows the character's flyingNumbers
		// transform.
		newFlyingInfo.origin = new Vector3(
			GameOptions.Self.infoQueueFixedOffset.x + randomInsideUnitCircle.x * GameOptions.Self.infoQueueRandomOffset.x,
			GameOptions.Self.infoQueueFixedOffset.y + randomInsideUnitCircle.y * GameOptions.Self.infoQueueRandomOffset.y);
		newFlyingInfo.parent = character.characterPrefab.flyingNumbers;

		// Set text
		newFlyingInfo.label.text = text;

		// Set color and alpha
		color.a = 0f;
		newFlyingInfo.label.color = color;
		// Info texts move at a fixed configured speed with no random component.
		newFlyingInfo.moveSpeed = GameOptions.Self.infoQueueSpeed;

		// Set initial screen position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(newFlyingInfo.origin + newFlyingInfo.parent.position);
		viewportPoint.z = 0;
		newFlyingInfo.transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

		newFlyingInfo.label.bitmapFont = GameOptions.Self.infoTextsFontNew;
		newFlyingInfo.label.spacingX = GameOptions.Self.infoTextsFontSpacing;
	}

	public static void createAuxiliary(CharacterController character, string text, Color color)
	{
		if (character == null)
		{
			return;
		}
		FlyingNumbersGui newFlyingInfo = FlyingNumbersGui.getFreeFlyingGui();
		newFlyingInfo.flashSize = false;
		newFlyingInfo.rotating = false;

		// Pop in and out of existence
		newFlyingInfo.autofitStartSize = GameOptions.Self.auxSizeMult;
		newFlyingInfo.transform.localScale =
			Vector3.one * newFlyingInfo.autofitStartSize;

		// Moving acceleration
		newFlyingInfo.dropAccelerationY = GameOptions.Self.auxDropAccel;

		// Lifetime
		newFlyingInfo.lifetime = GameOptions.Self.auxLifetime;

		// Initial state, position and movement
		newFlyingInfo.transform.rotation = Quaternion.Euler(0, 0, GameOptions.Self.auxAngleZ);
		// Auxiliary texts are placed like info texts but use their own offsets, lifetime and a
		// fixed tilt of auxAngleZ.
		Vector2 randomInsideUnitCircle = UnityEngine.Random.insideUnitCircle;
		newFlyingInfo.origin = new Vector3(
			GameOptions.Self.auxQueueFixedOffset.x + randomInsideUnitCircle.x * GameOptions.Self.auxQueueRandomOffset.x,
			GameOptions.Self.auxQueueFixedOffset.y + randomInsideUnitCircle.y * GameOptions.Self.auxQueueRandomOffset.y);
		newFlyingInfo.parent = character.characterPrefab.flyingNumbers;

		// Set text
		newFlyingInfo.label.text = text;

		// Set color and alpha
		color.a = 0f;
		newFlyingInfo.label.color = color;
		newFlyingInfo.moveSpeed = GameOptions.Self.auxQueueSpeed;

		// Set initial screen position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(newFlyingInfo.origin + newFlyingInfo.parent.position);
		viewportPoint.z = 0;
		newFlyingInfo.transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

		newFlyingInfo.label.bitmapFont = GameOptions.Self.infoTextsFontNew;
		newFlyingInfo.label.spacingX = GameOptions.Self.infoTextsFontSpacing;
	}

	public static void scheduleInfo(CharacterController character, string text, Color textColor)
	{
		if (character == null)
		{
			return;
		}
		// Only queues the text on the character's queue manager; no label is created here.
		character.flyingNumbersQueueManager.infoQueue.Enqueue(new FlyingNumbersQueueManager.FlyingText(text, textColor));
	}

	public static void scheduleAuxiliary(CharacterController character, string text, Color textColor)
	{
		if (character == null)
		{
			return;
		}
		character.flyingNumbersQueueManager.auxQueue.Enqueue(new FlyingNumbersQueueManager.FlyingText(text, textColor));
	}

	protected void Awake()
	{
		// The label reference is cached and starts fully transparent.
		base.Awake();
		label = GetComponent<UILabel>();
		label.alpha = 0f;
	}
	private void Update()
	{
		// While the game is paused, the label keeps its size, fade, position and rotation, and it
		// is not recycled.
		if (GamePlayManager.gamePaused) return;

		float timeSinceCreation = EvilTimer.time(0) - startTime;

		// Bounce in and out of existence
		if (flashSize)
		{
			// Age over lifetime gives a value from 0 to 1 for the sizeFlash curve. For example, a
			// 1.5 s lifetime at 0.75 s samples the curve at 0.5, and the result is multiplied by
			// the base size.
			float t = timeSinceCreation / lifetime;
			transform.localScale = Vector3.one * (GameOptions.Self.sizeFlash.Evaluate(t) * autofitStartSize);
		}
		else
		{
			transform.localScale = Vector3.one * autofitStartSize;
		}
		 

		// Fade out
		float lifetimeLeft = lifetime - timeSinceCreation;
		// The label stays fully opaque until the last textFadeTime seconds, then fades linearly.
		// With textFadeTime 0.5 and 0.25 s left, alpha is 0.5; with no time left, it is 0.
		float alphaProportion = Mathf.InverseLerp(0, GameOptions.Self.textFadeTime, lifetimeLeft);
		label.color = new Color(label.color.r, label.color.g, label.color.b, Mathf.Clamp01(alphaProportion));

		// Movement
		if (UnityEngine.Camera.main != null)
		{
			// Position is recomputed each frame as origin plus age times the current moveSpeed,
			// not integrated step by step. Lowering moveSpeed.y afterwards therefore bends the
			// whole path starting with the next frame.
			Vector3 trueOrigin = origin;
			if (parent != null)
			{
				trueOrigin += parent.position;
			}
			Vector3 viewportPoint = Camera.main.WorldToViewportPoint(trueOrigin +
				timeSinceCreation * new Vector3(moveSpeed.x, moveSpeed.y, 0));

			moveSpeed.y -= dropAccelerationY * EvilTimer.deltaTime(0);

			viewportPoint.z = 0;
			transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(viewportPoint);

			

			// Rotating version
			if (rotating)
			{
				// Euler z lies in [0, 360). Angles below 180 are pushed further up and angles at
				// or above 180 are pushed further down, so the tilt keeps turning in the direction
				// it started.
				float eulerZ = transform.rotation.eulerAngles.z;
				if (eulerZ < 180.0f)
				{
					transform.rotation = Quaternion.Euler(0, 0, eulerZ + GameOptions.Self.onomRotationSpeed * EvilTimer.deltaTime(0));
				}
				else
				{
					transform.rotation = Quaternion.Euler(0, 0, eulerZ - GameOptions.Self.onomRotationSpeed * EvilTimer.deltaTime(0));
				}
			}
		}

	

		// Go back to the pool
		if (lifetimeLeft <= 0)
		{
			recycle();
		}
		if (updateCount == 2)
		{
			label.alpha = 1f;
		}
		updateCount++;
	}

	// Damage parsing
	private static Color getDamageTypeFlashingColor(string damageType, int amount, out string prefix)
	{
		// Positive amounts count as healing, with the healing colour and a "+ " prefix; zero and
		// negative amounts count as damage.
		Color flashingColor = GameOptions.Self.damageHealingColor;
		prefix = "+ ";

		// Damage
		if (amount <= 0)
		{
			prefix = string.Empty;

			switch (damageType)
			{
				case "physical":
					flashingColor = GameOptions.Self.damagePhysicalColor;
					break;
				case "fire":
					flashingColor = GameOptions.Self.damageFireColor;
					break;
				case "poison":
					flashingColor = GameOptions.Self.damagePoisonColor;
					break;
				case "magic":
					flashingColor = GameOptions.Self.damageMagicColor;
					break;
				case "true":
					flashingColor = GameOptions.Self.damageTrueColor;
					break;
				// Unrecognised damage types flash with the physical colour.
				default:
					flashingColor = GameOptions.Self.damagePhysicalColor;
					break;
			}
		}

		return flashingColor;
	}

	//==========================================================================
	/// <summary>
	/// Trap onomatopoeia utilities
	/// </summary>
	public static void trapClick(Transform origin, bool clickSound, Vector3 offset = default(Vector3))
	{
		// Text
		FlyingNumbersGui.randomTrapOnomatopoeia("CLICK", 5, origin.position + offset);

		// SFX
		if (clickSound)
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", "mechanismClick", origin, EvilAudioManager.LoopType.NoLoop);
		}
	}

	public static void randomTrapOnomatopoeia(string catalogRoot, int rangeMax, Vector3 position)
	{
		// The integer Random.Range excludes its upper bound, so rangeMax + 1 picks 1 to rangeMax.
		// For example, catalog root "CLICK" with rangeMax 5 can give the key "CLICK3".
		string onom = CatalogManager.Self[catalogRoot + UnityEngine.Random.Range(1, rangeMax + 1).ToString()];
		FlyingNumbersGui.createOnomatopoeia(position, onom, new Color(0.8f, 0.8f, 0.8f));
	}

	public static void singleTrapOnomatopoeia(string catalogRoot, Vector3 position)
	{
		// The catalog root is used as the full key, with no random suffix.
		string onom = CatalogManager.Self[catalogRoot];
		FlyingNumbersGui.createOnomatopoeia(position, onom, new Color(0.8f, 0.8f, 0.8f));
	}
	
	//==========================================================================
}
