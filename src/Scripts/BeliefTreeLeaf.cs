/*
 * A node in a belief tree UI. init finds the icon sprite named after perkApplied and a highlight
 * child, and it must run before any state change because the state setter uses both sprites.
 * changeLeafState first cascades through unlockedByMe and blockedByMe, then the private setter
 * recolours the icon, the highlight, the connector pipe and the side connectors. The setter also
 * records a label and colour for display. BeliefTree.saveTree copies the current state into
 * savedState.
 */
using UnityEngine;

public class BeliefTreeLeaf : MonoBehaviour
{
	public string perkApplied;
	
	[HideInInspector]
	public BeliefTreePanel myTreePanel;
	
	private UISprite mySprite;
	private string mySpriteRootName;
	private UISprite highlightSprite;
	
	public BeliefTreeLeaf[] blockedByMe;
	public BeliefTreeLeaf[] unlockedByMe;
	
	public UIWidget blockedConnectorsSide; //if this object is "Blocked" then it will turn all bottom bits to blocked
	public UISprite myConnectorPipe; //if this object is either "Acquired" or "WaitingAcquisitionConfirm" it will turn my pipe connector that color
	
	public LeafType leafType;
	
	
	public enum LeafType { Dot, Quad, Gem, Root };
	
	
	public LeafState defaultState;
	
	public void init()
	{
		mySprite = GetComponent<UISprite>();
		bool found = false;
		// Checks the perk name against the atlas. If it is missing, an error is logged and the
		// sprite keeps its existing name, which then becomes the root for the "_off" variants.
		foreach(UISpriteData s in mySprite.atlas.spriteList)
		{
			if(s.name == perkApplied)
			{
				found = true;
			}
		}
		if(found)
		{
			mySprite.spriteName = perkApplied;
		}
		else
		{
			Debug.LogError("Belief Leaf Sprite Not Found For Perk \"" + perkApplied + "\"");
		}
		
		// Root name for the state sprites. Locked, Unlocked and Blocked append "_off", while the
		// other states use the name unchanged.
		mySpriteRootName = mySprite.spriteName;
		
		// At least one child needs a UISprite, because highlightSprite is used unchecked below.
		// When several children have one, the last child wins.
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform otherChild = transform.GetChild(i);
			
			if(otherChild != transform && otherChild.GetComponent<UISprite>() != null)
			{
				highlightSprite = otherChild.GetComponent<UISprite>();
			}
		}
		
		switch(leafType)
		{
			case LeafType.Dot:
				highlightSprite.spriteName = "small_talent_selected";
				break;
			case LeafType.Quad:
				highlightSprite.spriteName = "upgrade_talent_icon_selected";
				break;
			case LeafType.Gem:
				highlightSprite.spriteName = "power_talent_icon_selected";
				break;
			case LeafType.Root:
				// Root leaves get no highlight sprite name.
				highlightSprite.spriteName = null;
				break;
		}
	}
	
	
	
	public enum LeafState { Locked, Unlocked, WaitingAcquisitionConfirm, Acquired, Blocked};
	
	private string _currentStateString;
	public string currentStateString
	{
		get
		{
			return _currentStateString;
		}
	}
	
	private Color _currentStateColor;
	public Color currentStateColor
	{
		get
		{
			return _currentStateColor;
		}
	}
	
	/// <summary>
	/// Shared colours. The Locked and Blocked label colours are scaled by 1.5, so dark 0.3 becomes
	/// 0.45 and blocked becomes about (0.5, 0.15, 0.15) in RGB.
	/// </summary>
	static private Color darkColor = new Color(0.3f,0.3f,0.3f,1);
	static private Color baseColor = new Color(1f,1f,1f,1);
	static private Color blockedLinkColor = new Color(0.33f,0.1f,0.1f,1);
	static private Color lockedLinkColor = new Color(0.3f,0.3f,0.3f,1);
	static private Color openLinkColor = new Color(1f,1f,1f,1);
	static private Color waitingAcquisitionLinkColor = new Color(0.53f,0.666f,1f,1);
	static private Color acquiredLinkColor = new Color(1f,0.82f,0f,1);
	
	/// <summary>
	/// Defaults to Locked as the first enum value, but no visuals are applied until the setter
	/// first runs.
	/// </summary>
	private LeafState _currentState;
	public LeafState currentState
	{
		get
		{
			return _currentState;
		}
		private set
		{
			// Leaving Blocked resets the side connectors to the locked colour before the new state
			// is applied. Entering Blocked tints them with the blocked colour in its case below.
			if(_currentState == LeafState.Blocked && value != LeafState.Blocked)
			{
				toggleConnectorSideBlock(false);
			}
			
			_currentState = value;
			switch(currentState)
			{
				case LeafState.Locked:
				{
					mySprite.spriteName = mySpriteRootName + "_off";
					highlightSprite.gameObject.SetActive(false);
					
					mySprite.color = darkColor;
					
					_currentStateString = "Locked";
					_currentStateColor = darkColor * 1.5f;
				}
				break;
				
				case LeafState.Unlocked:
				{
					mySprite.spriteName = mySpriteRootName + "_off";
					highlightSprite.gameObject.SetActive(false);
					
					mySprite.color = baseColor;
					_currentStateString = "Available";
					_currentStateColor = openLinkColor;
				}
				break;
				
				case LeafState.WaitingAcquisitionConfirm:
				{
					mySprite.spriteName = mySpriteRootName;
					highlightSprite.gameObject.SetActive(true);
					highlightSprite.color = waitingAcquisitionLinkColor;
					
					mySprite.color = baseColor;
					
					_currentStateString = "Pending";
					_currentStateColor = waitingAcquisitionLinkColor;
				}
				break;
				
				case LeafState.Acquired:
				{
					mySprite.spriteName = mySpriteRootName;
					highlightSprite.gameObject.SetActive(false);
					mySprite.color = baseColor;
					_currentStateString = "Acquired";
					_currentStateColor = acquiredLinkColor;
				}
				break;
				
				case LeafState.Blocked:
				{
					mySprite.spriteName = mySpriteRootName + "_off";
					highlightSprite.gameObject.SetActive(true);
					highlightSprite.color = blockedLinkColor;
					
					mySprite.color = darkColor;
					
					_currentStateString = "Unavailable";
					_currentStateColor = blockedLinkColor * 1.5f;
					
					toggleConnectorSideBlock(true);
				}
				break;
			}
			
			// The pipe colour follows the new state in every case and is applied last.
			setMyConnector(_currentState);
		}
	}
	
	/// <summary>
	/// Recolours every UISprite under blockedConnectorsSide. Nothing happens when no container is
	/// assigned.
	/// </summary>
	private void toggleConnectorSideBlock(bool blocked)
	{
		if(blockedConnectorsSide == null)
		{
			return;
		}
		Color c;
		if(blocked)
		{
			c = blockedLinkColor;
		}
		else
		{
			c = lockedLinkColor;
		}
		UISprite[] sprs = blockedConnectorsSide.GetComponentsInChildren<UISprite>();
		foreach(UISprite spr in sprs)
		{
			spr.color = c;
		} 
	}
	
	private void setMyConnector(LeafState state)
	{
		if(myConnectorPipe == null)
		{
			return;
		}
		
		// Locked, and any state not listed below, keeps the locked colour.
		Color c = lockedLinkColor;
		
		switch(state)
		{
			case LeafState.Unlocked:
				c = openLinkColor;
				break;
			case LeafState.WaitingAcquisitionConfirm:
				c = waitingAcquisitionLinkColor;
				break;
			case LeafState.Acquired:
				c = acquiredLinkColor;
				break;
			case LeafState.Blocked:
				c = blockedLinkColor;
				break;
			
		}	
		
		myConnectorPipe.color = c;
	}
	
	
	/// <summary>
	/// Copied from currentState by BeliefTree.saveTree.
	/// </summary>
	public LeafState savedState;
	
	/// <summary>
	/// The cascade runs before this leaf's own state is set. sender is the leaf that started the
	/// chain and is passed down unchanged, so neighbours skip only that origin. For example,
	/// acquiring A blocks each leaf in A.blockedByMe and unlocks each leaf in A.unlockedByMe, and
	/// every newly blocked leaf then blocks its own unlockedByMe. With chainReaction false, only
	/// this leaf changes.
	/// </summary>
	public void changeLeafState(LeafState newState, bool chainReaction = true, BeliefTreeLeaf sender = null)
	{
		if(chainReaction)
		{
			if(sender == null)
			{
				sender = this;
			}
			
			switch(newState)
			{
				// Locked and Unlocked both push their unlockedByMe leaves back to Locked.
				case LeafState.Locked:
					lockChildren(sender);
					break;
				case LeafState.Unlocked:
					lockChildren(sender);
					break;	
				case LeafState.WaitingAcquisitionConfirm:
					blockChildren(sender);
					unlockChildren(sender);
					break;	
				case LeafState.Acquired:
					blockChildren(sender);
					unlockChildren(sender);
					break;
				case LeafState.Blocked:
					lockChildren(sender, true);
					break;
				
			}
		}
		currentState = newState;
	}
	
	private void blockChildren(BeliefTreeLeaf sender)
	{
		for(int i = 0; i < blockedByMe.Length; i ++)
		{
			if(blockedByMe[i] != sender)
			{
				blockedByMe[i].changeLeafState(LeafState.Blocked, true, sender);
			}
		}
	}
	
	private void unblockChildren(BeliefTreeLeaf sender)
	{
		for(int i = 0; i < blockedByMe.Length; i ++)
		{
			if(blockedByMe[i] != sender)
			{
				blockedByMe[i].changeLeafState(LeafState.Unlocked, true, sender);
			}
		}
	}
	
	/// <summary>
	/// When block is true, every leaf in unlockedByMe except the origin becomes Blocked instead of
	/// Locked.
	/// </summary>
	private void lockChildren(BeliefTreeLeaf sender, bool block = false)
	{
		for(int i = 0; i < unlockedByMe.Length; i ++)
		{
			if(unlockedByMe[i] != sender)
			{
				if(block)
				{
					unlockedByMe[i].changeLeafState(LeafState.Blocked, true, sender);
				}
				else
				{
					unlockedByMe[i].changeLeafState(LeafState.Locked, true, sender);
				}
			}
		}
	}
	
	private void unlockChildren(BeliefTreeLeaf sender)
	{
		for(int i = 0; i < unlockedByMe.Length; i ++)
		{
			if(unlockedByMe[i] != sender)
			{
				unlockedByMe[i].changeLeafState(LeafState.Unlocked, true, sender);
			}
		}
	}
	
	
}
