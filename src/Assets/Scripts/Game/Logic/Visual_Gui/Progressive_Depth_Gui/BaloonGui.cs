/*
 * Pools balloon widgets that float over world objects, keeping one queue per balloon kind. A
 * balloon is taken from its queue or newly created under the info-balloon panel, given a depth,
 * bound to a target in a static dictionary and faded in. closeAndRecycle fades it out, and when
 * the fade completes the balloon returns to its queue. Each LateUpdate places an active balloon on
 * the GUI camera above the top of its target's bounds, with a small bob. All pool state is static
 * and shared by every balloon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaloonGui : ProgressiveDepthGui 
{
	/// <summary>
	/// Holds one balloon per target; setupBalloon closes any earlier balloon before adding a new
	/// one.
	/// </summary>
	public static Dictionary<Transform, BaloonGui> baloonsDictionary = new Dictionary<Transform, BaloonGui>();

	/// <summary>
	/// Shared counter handed by reference to setProgressiveDepth for each balloon taken from a
	/// pool.
	/// </summary>
	private static int currentDepth = 0;
	private static Queue<BaloonGui> freeEmptyBalloonGuis = new Queue<BaloonGui>();
	private static Queue<BaloonGui> freeShopBalloonGuis = new Queue<BaloonGui>();
	private static Queue<BaloonGui> freeShopDoubleBalloonGuis = new Queue<BaloonGui>();
	/// <summary>
	/// Every balloon created, whether free or in use; used to count the free ones and to destroy
	/// them all.
	/// </summary>
	private static List<BaloonGui> allBalloonGuis = new List<BaloonGui>();
	/// <summary>
	/// cacheBalloonGuis creates this many of each kind, so 4 gives 12 balloons.
	/// </summary>
	private static int guisToCache = 4;

	private BalloonType myBalloonType;
	private Transform target;
	
	private UILabel label;
	
	private float originalYScale;
	/// <summary>
	/// Top of the target's bounds in the target's local space, captured together with
	/// originalYScale at setup.
	/// </summary>
	private Vector3 point;
	private bool closing = false;

	protected override bool areAllGuisFree ()
	{
		// For example, 12 created with 12 queued gives true; one balloon on screen gives false.
		return (freeEmptyBalloonGuis.Count + freeShopBalloonGuis.Count + freeShopDoubleBalloonGuis.Count) == allBalloonGuis.Count;
	}

	/// <summary>
	/// Reuses and reactivates a queued balloon, or creates and registers a new one; either way it
	/// gets the next depth.
	/// </summary>
	private static BaloonGui getFreeEmptyBalloonGui() 
	{
		BaloonGui bGui;
		if (freeEmptyBalloonGuis.Count == 0) 
		{
			bGui = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonEmpty")).GetComponent<BaloonGui>();
			bGui.myBalloonType = BalloonType.Empty;
			allBalloonGuis.Add(bGui);
		} else 
		{
			bGui = freeEmptyBalloonGuis.Dequeue();
			bGui.gameObject.SetActive(true);
		}

		setProgressiveDepth(bGui, ref currentDepth);

		return bGui;
	}

	private static BaloonGui getFreeShopBalloonGui() 
	{
		BaloonGui bGui;
		if (freeShopBalloonGuis.Count == 0) 
		{
			bGui = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonShop")).GetComponent<BaloonGui>();
			bGui.myBalloonType = BalloonType.Shop;
			allBalloonGuis.Add(bGui);
		} else 
		{
			bGui = freeShopBalloonGuis.Dequeue();
			bGui.gameObject.SetActive(true);
		}
		
		setProgressiveDepth(bGui, ref currentDepth);
		
		return bGui;
	}

	private static BaloonGui getFreeShopDoubleBalloonGui() 
	{
		BaloonGui bGui;
		if (freeShopDoubleBalloonGuis.Count == 0) 
		{
			bGui = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonShopDouble")).GetComponent<BaloonGui>();
			bGui.myBalloonType = BalloonType.ShopDouble;
			allBalloonGuis.Add(bGui);
		} else 
		{
			bGui = freeShopDoubleBalloonGuis.Dequeue();
			bGui.gameObject.SetActive(true);
		}
		
		setProgressiveDepth(bGui, ref currentDepth);
		
		return bGui;
	}

	public static void cacheBalloonGuis() 
	{
		for (int i = 0; i < guisToCache; i++) 
		{
			// Empty Balloon
			BaloonGui bGui = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonEmpty")).GetComponent<BaloonGui>();
			bGui.myBalloonType = BalloonType.Empty;
			allBalloonGuis.Add(bGui);
			// Recycling right after creation hides the balloon and queues it as free.
			bGui.recycle();
			

			// Shop Balloon
			BaloonGui bGui2 = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonShop")).GetComponent<BaloonGui>();
			bGui2.myBalloonType = BalloonType.Shop;
			allBalloonGuis.Add(bGui2);
			bGui2.recycle();


			// Shop Double Balloon
			BaloonGui bGui3 = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject("GuiPrefabs/Baloons/BaloonShopDouble")).GetComponent<BaloonGui>();
			bGui3.myBalloonType = BalloonType.ShopDouble;
			allBalloonGuis.Add(bGui3);
			bGui3.recycle();
		}
	}

	/// <summary>
	/// Resets closing so the balloon can be closed again after reuse, and removes any fade-out left
	/// from closing before queueing it by kind.
	/// </summary>
	private void recycle() 
	{
		gameObject.SetActive(false);

		closing = false;
		
		// If still have a uifadeout
		UIFadeOut fo = GetComponent<UIFadeOut>();
		if (fo != null)
			DestroyImmediate(fo);

		switch (myBalloonType) 
		{
		case BalloonType.Empty:
			freeEmptyBalloonGuis.Enqueue(this);
			break;
		case BalloonType.Shop:
			freeShopBalloonGuis.Enqueue(this);
			break;
		case BalloonType.ShopDouble:
			freeShopDoubleBalloonGuis.Enqueue(this);
			break;
		}
	}

	public static void clearAllBalloonGuis() 
	{
		freeEmptyBalloonGuis.Clear();
		freeShopBalloonGuis.Clear();
		freeShopDoubleBalloonGuis.Clear();

		foreach (BaloonGui bGui in allBalloonGuis) 
		{
			DestroyImmediate(bGui.gameObject);
		}
		
		allBalloonGuis.Clear();
	}

	public static BaloonGui createEmpty(Transform target, string text) 
	{
		BaloonGui bGui = getFreeEmptyBalloonGui();

		setupBalloon(target, text, bGui);

		return bGui;
	}

	public static BaloonGui createShop(Transform target, string text) 
	{
		BaloonGui bGui = getFreeShopBalloonGui();
		
		setupBalloon(target, text, bGui);

		return bGui;
	}

	public static BaloonGui createShopDouble(Transform target, string text) 
	{
		BaloonGui bGui = getFreeShopDoubleBalloonGui();

		setupBalloon(target, text, bGui);

		return bGui;
	}

	private static void setupBalloon(Transform target, string text, BaloonGui bGui) 
	{
		// The old balloon is closed and its entry removed before Add, because Dictionary.Add
		// throws on a duplicate key.
		if (baloonsDictionary.ContainsKey(target)) 
		{
			baloonsDictionary[target].closeAndRecycle();
			baloonsDictionary.Remove(target);
		}

		bGui.label.text = text;
		bGui.target = target;
		baloonsDictionary.Add(target, bGui);

		// Check if the target is set.
		if (target != null) 
		{
			// Set original yscale.
			bGui.originalYScale = target.localScale.y;
			
			Bounds bounds = target.gameObject.CalculateBounds();
			// Builds a world point at the target's x and z with the bounds' top y, then stores it
			// in local space.
			bGui.point = target.InverseTransformPoint(new Vector3(target.position.x, bounds.max.y, target.position.z));
		}

		// Added on every setup; closeAndRecycle removes it if it is still attached.
		UIFadeIn fi = bGui.gameObject.AddComponent<UIFadeIn>();
		fi.easingType = EasingType.OutCubic;
	}

	protected void Awake()
	{
		base.Awake();
		// The label is cached here so setupBalloon can write text as soon as the balloon is
		// created.
		label = GetComponentInChildren<UILabel>();
	}

	void LateUpdate()
	{
		// When skipped, the balloon keeps its last position.
		if (Camera.main == null || target == null || GamePlayManager.gamePaused) 
		{
			return;
		}

		Vector3 localPoint = point;

		// This is to handle when the target gets resized.
		localPoint *= originalYScale / target.localScale.y;

		// Adds a vertical bob of up to 0.05 world units that follows cos(2t) before projecting to
		// viewport coordinates.
		Vector3 newPosition = Camera.main.WorldToViewportPoint(target.TransformPoint(localPoint + Vector3.right * 0) + Vector3.up * Mathf.Cos(EvilTimer.time(0)* 2) * 0.05f);

		// Only the viewport x and y are carried over to the GUI camera.
		newPosition.z = 0;

		transform.position =  GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(newPosition);
	}

	/// <summary>
	/// The closing flag makes repeated calls do nothing until recycle resets it; recycle runs when
	/// the fade-out completes.
	/// </summary>
	public void closeAndRecycle() 
	{
		if (closing) return;
		closing = true; 

		baloonsDictionary.Remove(target);
		
		// If still have a uifadein
		UIFadeIn fi = GetComponent<UIFadeIn>();
		if (fi != null)
			DestroyImmediate(fi);
		
		UIFadeOut fo = gameObject.AddComponent<UIFadeOut>();
		fo.easingType = EasingType.OutQuintic;
		fo.onComplete += recycle;
	}

	private enum BalloonType
	{
		Empty = 0,
		Shop = 1,
		ShopDouble = 2
	}
}
