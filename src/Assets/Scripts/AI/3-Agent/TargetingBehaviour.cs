/*
 * Drives an NPC's targeting and aggro for a logic-engine graph: damage feeds a per-attacker aggro
 * list, range checks wake the NPC, and exposed methods pick targets, test health, range and waits,
 * and choose attack or leash spots. updateTargeting is the per-tick driver; it lazily initializes
 * from the NPC connector's "Fixed" values, counts down the aggro timer and the targeting wait,
 * fires pending health checks, and, every areaCheckInterval seconds, polls the pending
 * localized-area checker. Logic methods that cannot finish at once store a delegate
 * (suddenWaitTimeElapsed, suddenTargetLocationReady) that updateTargeting later invokes to answer
 * the graph. Target selection keeps a shared heat count on each CharacterController, raised by
 * pointedTarget and lowered by _clearTarget, so several NPCs using the heat tie-breaks tend to
 * spread over targets. Static lists of playing characters and throwables are shared by every
 * instance and emptied by onEndGame.
 */
using UnityEngine;
using System.Collections.Generic;

[LogicEngineClass]
public class TargetingBehaviour : MonoBehaviour
{
	// Per-child count child instantiated by this object (simple name matching with Contains)
	private Dictionary<string, int> countedChildren = new Dictionary<string, int>();
	/// <summary>
	/// Counts live children per group name; each child decrements its group once when it is
	/// deactivated.
	/// </summary>
	public void addCountedChild(ObjectController child, string groupName)
	{
		if (countedChildren.ContainsKey(groupName))
		{
			countedChildren[groupName]++;
		}
		else
		{
			countedChildren.Add(groupName, 1);
		}
		
		
		ObjectController.OnEvent onDeactEvent = null;
		// The delegate is declared first so it can refer to itself and unsubscribe, so a reused
		// child does not decrement the count again.
		onDeactEvent = delegate()
		{
			countedChildren[groupName]--;
			child.onObjectDeactivatedEvent -= onDeactEvent;
		};
		child.onObjectDeactivatedEvent += onDeactEvent;
	}

	[LogicEngineMethod(null, "isBelow", "isAbove", "isEqual")]
	public void checkChildrenNumber(string groupName, int value, LEBCallMethod.MessageCallback callback)
	{
		// An unknown group is stored with 0, so asking with value 0 answers "isEqual" and with 3
		// answers "isBelow".
		if (!countedChildren.ContainsKey(groupName))	countedChildren.Add(groupName, 0);
		if (countedChildren[groupName] < value) callback("isBelow");
		else if (countedChildren[groupName] > value) callback("isAbove");
		else callback("isEqual");
	}
	
	// Internal aggro management
	public class AggroTarget
	{
		public CharacterController characterController;
		public float aggroAmount;
	}	
	/// <summary>
	/// Parameters are taken as (y, x) and compare x against y, so the list sorts by descending
	/// aggro: amounts 5, 20, 12 become 20, 12, 5.
	/// </summary>
	static System.Comparison<AggroTarget> aggroDescendingComparison = delegate(AggroTarget y, AggroTarget x)
	{
		return x.aggroAmount.CompareTo(y.aggroAmount);
	};
	public List<AggroTarget> aggroList = new List<AggroTarget>();

	/// <summary>
	/// Amount added to a target's currentAggroHeat while this NPC points at it; overwritten from
	/// "Fixed"/"aggroTargetHeat" on initialization.
	/// </summary>
	public int				aggroTargetHeat = 1;
	public float			aggroResetTime = 10f;
	private float			areaCheckInterval = 0.25f;
	private float			areaSetInterval = 1.5f;
	private float			ownerLeashDistance = 1.5f;

	public LocalizedArea	currentLocalizedArea;
	public SetPositionFromLocalizedArea setPositionFromLocalizedArea;
	public OnSuddenEvent	suddenTargetLocationReady;
	public OnSuddenEvent	suddenWaitTimeElapsed;

	[HideInInspector] public NPCController		npcController;
	/// <summary>
	/// Set when the NPC is woken and cleared whenever its aggro is reset.
	/// </summary>
	private bool								_hasBeenPulled;
    public bool hasBeenPulled { get{ return _hasBeenPulled; } }
	public CharacterController					pointedTarget;

	/// <summary>
	/// Shared by every instance; checkRange, LessHeat and MostWounded scan these characters.
	/// </summary>
	public static List<CharacterController>		playingCharacters = new List<CharacterController>();
	public static List<ObjectController>		playingThrowables = new List<ObjectController>();

	/// <summary>
	/// Holds the squared aggro range after initialization, so it compares directly with
	/// sqrMagnitude.
	/// </summary>
	public float								activationRange2;
	private float								squareAiTargetingDistance;
	public bool									initialized;
	private float								lastAreaCheckTime = 0f;
	private float								lastAreaSetTime = 0f;
	private bool								wasPulled = false;
	private float								targetingLogicWait = 0;
	/// <summary>
	/// Empties the shared lists so characters from a finished game are not scanned.
	/// </summary>
	public static void onEndGame()
	{
		playingCharacters.Clear();
		playingThrowables.Clear();
	}

	/// <summary>
	/// Keyed by health fraction; each entry fires once with "isBelow" and is then removed by
	/// updateTargeting.
	/// </summary>
	Dictionary<float, LEBCallMethod.MessageCallback> instantHealthChecks = new Dictionary<float, LEBCallMethod.MessageCallback>();

	/// <summary>
	/// Waits until at least one active game player exists; until then initialized stays false and
	/// updateTargeting keeps returning here.
	/// </summary>
	private void checkInitialize()
	{
		if (initialized)	return;
		if (GamePlayManager.Self.activeGamePlayers.Count <= 0)	return;

		initialized = true;
		npcController = GetComponent<NPCController>();
		if (npcController == null)	// Just in case we initialize even if bSuppressLogicEngine
		{
			Destroy(this);
			return;
		}

		// Both ranges are built from the plain aggro range before squaring: aggroRange 6 and boost
		// 2 give 36 and 64.
		activationRange2 = npcController.connector["Fixed"]["aggroRange"].asFloat;
        squareAiTargetingDistance = activationRange2 + GameOptions.Self.enemyAiTargetingRadiusBoost;
		
		activationRange2 *= activationRange2;
        squareAiTargetingDistance *= squareAiTargetingDistance;
		aggroTargetHeat = npcController.connector["Fixed"]["aggroTargetHeat"].asInt;
		
		// Starting at 0 means the NPC is asleep; the next activateNpc counts as a first pull.
		aggroResetTime = 0f;
	}
	
	/// <summary>
	/// Per-tick driver; returns early during dialog pause, before initialization, while invisible,
	/// while stopped, or after a reset caused by a dead target or expired aggro.
	/// </summary>
	public void updateTargeting()
	{
		if (GamePlayManager.dialogPauseActive ||
			npcController.connector["Action"]["DialogAllowed"].asBool)	return;

		if (!initialized)
		{
			checkInitialize();
			return;
		}
		
		// When the wait reaches zero the stored elapsed callback fires once and is cleared, so the
		// graph gets "OnTimeElapsed" a single time.
		if (targetingLogicWait > 0)	targetingLogicWait -= EvilTimer.deltaTime();
		else
		{
			if (suddenWaitTimeElapsed != null)
			{
				suddenWaitTimeElapsed();
				suddenWaitTimeElapsed = null;
			}
		}
		
		// An invisible NPC that was awake loses its aggro, target and pulled state at once instead
		// of waiting for the timer.
		if (!npcController.objectController.visible)
		{
			if (aggroResetTime > 0)
			{
				// Reset logic if NPC is invisible
				aggroResetTime = 0;
				resetCurrentLogic();
				aggroList.Clear();
				_hasBeenPulled = false;
			}
			return;
		}
		
		// Count down aggro, reset logic when it runs out
		if (aggroResetTime > 0)
		{
			// The timer is refreshed by each activateNpc; when it runs out the NPC resets its
			// logic, drops all aggro and counts as no longer pulled.
			aggroResetTime -= EvilTimer.deltaTime();
			if (aggroResetTime <= 0)
			{
				resetCurrentLogic();
				aggroList.Clear();
				_hasBeenPulled = false;
				return;
			}
		}
		// Clean no-longer visible targets
		else	aggroList.Clear();
		
		// Other health% triggers 
		List<float> keysToRemove = new List<float>();
		// Removal is deferred to a second loop because a Dictionary cannot be modified while it is
		// being enumerated.
		foreach (KeyValuePair<float, LEBCallMethod.MessageCallback> checkValueKVP in instantHealthChecks)
		{
			if (checkHealthValBelowValue(checkValueKVP.Key))
			{
				checkValueKVP.Value("isBelow");
				keysToRemove.Add(checkValueKVP.Key);
			}
		}
		foreach (float key in keysToRemove)	instantHealthChecks.Remove(key);
			
		// Do nothing while stopped
		if (npcController.stopTime > 0)	return;
		
		// Check if target is dead
		if (pointedTarget != null && pointedTarget.isDead())
		{
			resetCurrentLogic();
			return;
		}
		
		// Do area check
		if ((areaCheckInterval > 0) && (EvilTimer.time() > (lastAreaCheckTime + areaCheckInterval)))
		{
			// Throttles the range and position checks to once per areaCheckInterval (0.25 s)
			// instead of every tick.
			lastAreaCheckTime = EvilTimer.time();

			// Stays true when no enemy is in range, and when an enemy is in range but the NPC was
			// already awake; only a fresh wake skips the position step.
			bool doResetLogic = true;
			// Check activation range first
			if (checkRange(activationRange2))
			{
				// Also refreshes aggroResetTime, so an enemy standing in range keeps the NPC
				// awake.
				doResetLogic = !activateNpc();
			}

			if (doResetLogic)
			{
				// The position step runs only while the AI target follows a transform and a
				// localized-area checker is pending from selectLocalizedAreaSpot.
				if (npcController.target.hasTargetTransform())
				{
					bool callReady = false;
					if (setPositionFromLocalizedArea != null && currentLocalizedArea != null)
					{
						bool updateTargetOffset = false;
						// A new offset is chosen at most every areaSetInterval (1.5 s); the checks
						// in between only test the current spot, so the NPC is not re-aimed every
						// 0.25 s.
						if (areaSetInterval > 0 && (EvilTimer.time() > (lastAreaSetTime + areaSetInterval)))
						{
							lastAreaSetTime = EvilTimer.time();
							updateTargetOffset = true;
						}
						// The delegate set here clears both hooks and answers "ready", so it fires
						// at most once per selectLocalizedAreaSpot.
						callReady = setPositionFromLocalizedArea(currentLocalizedArea, updateTargetOffset);
					}
					if (callReady && suddenTargetLocationReady != null)
					{
						suddenTargetLocationReady();
					}
				}
			}
		}
	}
	
	void OnDestroy()
	{
		_clearTarget();
	}
	
	public void receiveHit(int damage, CharacterController trueDealer)
	{	
		// Ignores hits from itself, from its owner and from invulnerable dealers; damage 20 with
		// aggroModifier 1.5 adds 30 aggro, and a negative product adds 0.
		if (trueDealer != null && trueDealer != npcController && trueDealer != npcController.characterPrefab.owner && (!trueDealer.characterPrefab.invulnerable))
		{
			// Add aggro
			addAggro(Mathf.Max(0f, damage * trueDealer.aggroModifier), trueDealer);
		}
	}
	
	public void wakeUpNpc()
	{
		checkInitialize();
		activateNpc();
		updateTargeting();
	}
	
	/// <summary>
	/// Wakes the NPC even when the dealer is null, then merges the amount into the dealer's
	/// existing entry or adds a new one and re-sorts.
	/// </summary>
	public void addAggro(float aggroValue, CharacterController trueDealer)
	{
		checkInitialize();
		
		// Wake up NPC if is sleeping
		activateNpc();
		
		// Do nothing if the true dealer is missing
		if (trueDealer == null)	return;	
	
		// Add data
		AggroTarget aggroTarget = null;
		foreach (AggroTarget agt in aggroList)
		{
			CharacterController ch = agt.characterController;
			if (ch == trueDealer)
			{
				aggroTarget = agt;
				break;
			}
		}	
		if (aggroTarget != null)	aggroTarget.aggroAmount += aggroValue;
		else						aggroList.Add(new AggroTarget() { characterController = trueDealer, aggroAmount = aggroValue });
		
		// Sort by decreasing damage
		aggroList.Sort(aggroDescendingComparison);
	}

	/// <summary>
	/// Returns true only when the NPC was asleep (timer at or below 0); in that case the current
	/// logic is reset and the NPC is marked as pulled.
	/// </summary>
	private bool activateNpc()
	{
		bool wakeNpc = false;
		// If NPC was not aware of enemies
		if (aggroResetTime <= 0)
		{
			resetCurrentLogic();
			_hasBeenPulled = true;
			wakeNpc = true;
		}
		// Alawys reset counter
		if (npcController.connector != null)	aggroResetTime = npcController.connector["Fixed"]["aggroResetTime"].asFloat;

		// The timer is reloaded from "Fixed"/"aggroResetTime" on every call, whether the NPC was
		// asleep or not.
		return wakeNpc;
	}
	
	/// <summary>
	/// Returns true as soon as one non-invulnerable character carrying the opposite tag is within
	/// the squared range; only the first translated tag is used.
	/// </summary>
	public bool checkRange(float activationRangeSquared)
	{
		string enemyTag = DamageDealer.friendOrFoeTagTranslator(npcController.connector.gameUnit, "OPPOSITE")[0];
		
		foreach (CharacterController playChar in playingCharacters)
		{
			if (!playChar.characterPrefab.invulnerable &&
				playChar.connector.gameUnit.isTagged(enemyTag))
			{
					float squared_dist = (playChar.transform.position - transform.position).sqrMagnitude;
					if (squared_dist <= activationRangeSquared)   // <= instead of < solves 0 meters dist case
					{
						return true;
					}
			}
		}
		return false;
	}

	[LogicEngineMethod(null, "Found", "NotFound")]
	public void setTargetCharacter(
		[LEStringOptions("MostAggro", "LastTarget", "LessHeat", "MostWounded")] string criterium1,
		[LEStringOptions("MostAggro", "LastTarget", "LessHeat", "MostWounded")] string criterium2,
		[LEStringOptions("MostAggro", "LastTarget", "LessHeat", "MostWounded")] string criterium3,
		bool targetByItem, string targetByallowedTag, bool ignoreSelf, bool targetStunnedChars,
		LEBCallMethod.MessageCallback callback)
	{
		// Find targetable character with at least one criterium
		CharacterController foundCharacter = searchTargetByCriterium(criterium1, targetByItem, targetByallowedTag, ignoreSelf, targetStunnedChars);
		// Criteria are tried in order and a later one is used only when the earlier ones found
		// nobody.
		if (foundCharacter == null) foundCharacter = searchTargetByCriterium(criterium2, targetByItem, targetByallowedTag, ignoreSelf, targetStunnedChars);
		if (foundCharacter == null) foundCharacter = searchTargetByCriterium(criterium3, targetByItem, targetByallowedTag, ignoreSelf, targetStunnedChars);
		
		// If no target is found, stop action
		if (foundCharacter == null)
		{
			// With no target the AI target is cleared, pending area hooks are dropped and the
			// current NPC action is reset before answering "NotFound".
			_clearTarget(true);

			suddenTargetLocationReady = null;
			setPositionFromLocalizedArea = null;
			npcController.resetCurrentNpcAction();
			callback("NotFound");
			return;
		}

		// Othewise choose the new target and continue
		setTarget(foundCharacter.connector.gameUnit);
		
		// Heat moves only when the target changes: the old target loses aggroTargetHeat and the
		// new one gains it, so re-selecting the same character does not add heat twice.
		if (pointedTarget != foundCharacter)
		{
			if (pointedTarget != null)	pointedTarget.currentAggroHeat -= aggroTargetHeat;
			pointedTarget = foundCharacter;
			pointedTarget.currentAggroHeat += aggroTargetHeat;
		}
		callback("Found");
	}
	
	/// <summary>
	/// Search a CharacterController target based on the selection criterium. Investigates the vicinity of the NPCController.
	/// </summary>
	/// <returns>The target by selection criterium.</returns>
	/// <param name="criterium">What selection strategy we want to use (MostAggro, LastTarget, LessHeat)</param>
	private CharacterController searchTargetByCriterium(string criterium, bool targetByItem, string targetByallowedTag, bool ignoreSelf,
		bool targetStunnedChars)
	{
		// A null or empty criterium yields no target, letting the caller fall through to the next
		// one.
		if (criterium.IsNullOrEmpty())	return null;

		CharacterController foundCharacter = null;
		switch (criterium)
		{
			case "MostAggro":
			{
				// Relies on addAggro keeping the list sorted by descending aggro, so a later entry
				// replaces the choice only on an equal amount and lower heat.
				if (aggroList.Count == 0)	break;
				float maxAggro = -1f;
				int _num = aggroList.Count;
				for(int i = 0; i < _num; i++)
				{
					CharacterController aggroChar = aggroList[i].characterController;
					if (aggroChar == npcController && ignoreSelf)
					{
						continue;
					}
					// Dead or destroyed entries are removed in place; the index and count step
					// back so the next entry is not skipped.
					if (aggroChar == null || aggroChar.isDead())
					{
						aggroList.RemoveAt(i);
						_num--;
						i--;
						continue;
					}
					if (aggroList[i].aggroAmount >= maxAggro)
					{
						if (checkIfTargetIsAllowed(aggroChar, targetByItem, targetByallowedTag, targetStunnedChars))
						{
							if (foundCharacter == null ||
							    aggroChar.currentAggroHeat < foundCharacter.currentAggroHeat)
							{
								maxAggro = aggroList[i].aggroAmount;
								foundCharacter = aggroChar;
							}
						}
					}
				}
				break;
			}
			case "LastTarget":
			{
				// Keeps the current pointed target only if it still passes the allowed-target
				// test.
				if (pointedTarget == npcController && ignoreSelf)
				{
					break;
				}
				if (pointedTarget != null && checkIfTargetIsAllowed(pointedTarget, targetByItem, targetByallowedTag,
					targetStunnedChars))
				{
					foundCharacter = pointedTarget;
				}	
				break;
			}
			case "LessHeat":
			{
				// Picks the allowed character with the lowest heat within the boosted targeting
				// radius; on equal heat the earlier one in the list is kept.
				foreach (CharacterController playChar in playingCharacters)
				{
					if (playChar == npcController && ignoreSelf)
					{
						continue;
					}
					if ((playChar.transform.position - transform.position).sqrMagnitude > squareAiTargetingDistance)
					{
						continue;
					}

					if (checkIfTargetIsAllowed(playChar, targetByItem, targetByallowedTag, targetStunnedChars))
					{
						if (foundCharacter == null ||
						    playChar.currentAggroHeat < foundCharacter.currentAggroHeat)
						{
							foundCharacter = playChar;
						}
					}
				}
				break;
			}
			case "MostWounded":
			{
				// A character at full health (missingHealthPoints 0) is never chosen first, so
				// this criterium finds nobody when all nearby candidates are unhurt.
				foreach (CharacterController playChar in playingCharacters)
				{
					if (playChar == npcController && ignoreSelf)
					{
						continue;
					}
					if ((playChar.transform.position - transform.position).sqrMagnitude > squareAiTargetingDistance)
					{
						continue;
					}					

					if (checkIfTargetIsAllowed(playChar, targetByItem, targetByallowedTag, targetStunnedChars))
					{
						if ((foundCharacter == null && playChar.missingHealthPoints != 0) ||
							(foundCharacter != null && playChar.missingHealthPoints > foundCharacter.missingHealthPoints))
						{
							foundCharacter = playChar;
						}
					}
				}
				break;
			}
		}
		
		return foundCharacter;
	}
	
	/// <summary>
	/// Dead or invulnerable characters are always rejected; otherwise either the item handler
	/// decides, or the character must carry the translated tag and, unless stunned targets are
	/// allowed, not be stunned.
	/// </summary>
	private bool checkIfTargetIsAllowed(CharacterController character, bool targetByItem, string targetByallowedTag, bool targetStunnedChars)
	{
		if (character.isDead()  ||
			character.characterPrefab.invulnerable)	return false;
		if (targetByItem)		return npcController.getItemActionHandler().isTargetAllowed(character);
		else
		{
			string checkTag = DamageDealer.friendOrFoeTagTranslator(npcController.connector.gameUnit, targetByallowedTag)[0];
			if (character.connector.gameUnit.isTagged(checkTag))
			{
				if (targetStunnedChars || !character.isStunned())	return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Reports pulled-state transitions since the previous call: pulled now but not before gives
	/// "FirstPull", pulled both times "AlreadyPulled", pulled before but not now "FirstLeash", and
	/// neither "AlreadyLeashing".
	/// </summary>
	[LogicEngineMethod(null, "FirstPull", "AlreadyPulled", "FirstLeash", "AlreadyLeashing")]
	public void npcStatusCheck(LEBCallMethod.MessageCallback callback)
	{
		if (hasBeenPulled)
		{
			if (wasPulled)	callback("AlreadyPulled");
			else			callback("FirstPull");
		}
		else
		{
			if (wasPulled)	callback("FirstLeash");
			else			callback("AlreadyLeashing");
		}
		
		// Stores the state just reported, so the next call compares against it.
		wasPulled = hasBeenPulled;
	}
	
	/// <summary>
	/// Area source precedence: the item's usage area, then a named standard area, then an area
	/// built from distances and angles.
	/// </summary>
	[LogicEngineMethod(null, "ready", "targeting")]
	public void selectLocalizedAreaSpot(bool targetByItem,
		[LEStringOptions("Melee", "Ranged", "Ranged360", "Caster", "CasterClose", "Sniper")] string standardArea,
		float minDist, float maxDist, string csvAngles, float angleHalfSize, LEBCallMethod.MessageCallback callback)
	{
		// Get a valid area data
		if (targetByItem)	currentLocalizedArea = npcController.getItemActionHandler().getUsageLocalizedArea();
		else
		{
			if (!standardArea.IsNullOrEmpty())		currentLocalizedArea = new LocalizedArea(standardArea);
			else
			{
				float[] angles;
				if (!csvAngles.IsNullOrEmpty())
				{
					// Angles come as comma-separated degrees: "0,90" gives [0, 90]; an empty
					// string leaves the area without angle slots.
					string[] strAngles = csvAngles.Split(',');
					angles = new float[strAngles.Length];
					for (int i = 0; i < strAngles.Length; i++)
					{
						angles[i] = float.Parse(strAngles[i]);
					}
				}
				else	angles = null;
				
				currentLocalizedArea = new LocalizedArea
				{
					minDistanceFromTarget = minDist,
					maxDistanceFromTarget = maxDist,
					allowedAnglesInDeg = angles,
					angleHalfSizeInDeg = angleHalfSize
				};
			}
		}
		
		// Setup checker to auto-update logic flow if a valid spot is foud (hard to find it the first time?)
		setPositionFromLocalizedArea = null;
		suddenTargetLocationReady = null;
		
		// Called with setNewTargetOffset true, so a failing check also aims the NPC at a new spot;
		// updateTargeting then keeps polling until the spot is reached.
		if (!checkPositionInLocalizedArea(currentLocalizedArea, true))
		{
			setPositionFromLocalizedArea = checkPositionInLocalizedArea;
			suddenTargetLocationReady = delegate()
			{
				suddenTargetLocationReady = null;
				setPositionFromLocalizedArea = null;
				npcController.resetCurrentNpcAction();
				callback("ready");
			};
			
			// "targeting" answers at once; "ready" follows later from the stored delegate.
			callback("targeting");
		}
		else
		{
			callback("ready");
		}
	}
	
	[LogicEngineMethod(null, "completed")]
	public void selectLeashSpot(LEBCallMethod.MessageCallback callback)
	{
		// With no owner the existing leashPosition is reused unchanged.
		if (npcController.characterPrefab.owner != null)
		{
			if (!npcController.characterPrefab.owner.isDead() &&
				(transform.position - npcController.characterPrefab.owner.transform.position).sqrMagnitude > ownerLeashDistance * ownerLeashDistance)
			{
				// An owner farther than 1.5 units gives a random point within 1.5 units of the
				// owner on the ground plane; otherwise the NPC leashes where it stands.
				Vector2 random2Dirs = Random.insideUnitCircle;
				npcController.leashPosition = npcController.characterPrefab.owner.transform.position + ownerLeashDistance * (new Vector3(random2Dirs.x, 0, random2Dirs.y));
			}
			else
			{
				npcController.leashPosition = this.transform.position;
			}
		}
		npcController.target.setTarget(npcController.leashPosition, true);
		callback("completed");
	}

	[LogicEngineMethod(null, "isBelow")]
	public void setInstantHealthValueCheck(float value01, LEBCallMethod.MessageCallback callback)
	{
		// A second check with the same fraction replaces the earlier callback.
		instantHealthChecks[value01] = callback;
	}

	[LogicEngineMethod(null, "isBelow", "isAbove")]
	public void checkHealthValue(float value01, LEBCallMethod.MessageCallback callback)
	{
		if (checkHealthValBelowValue(value01))	callback("isBelow");
		else									callback("isAbove");
	}

	/// <summary>
	/// Compares the health fraction: 30 of 100 gives 0.3, which is below a threshold of 0.5.
	/// </summary>
	private bool checkHealthValBelowValue(float value01)
	{
		return (((float)npcController.healthPoints) / ((float)npcController.maxHealthPoints)) < value01;
	}

	[LogicEngineMethod(null, "isBelow", "isAbove")]
	public void checkRangeFromTarget(float value, LEBCallMethod.MessageCallback callback)
	{
		if (pointedTarget == null)
		{
			Debug.LogError("Unable to find current target, check Logic Flow !!!");
			return;
		}
		
		// The range scales with the NPC's size: value 2 and sizeMultiplier 1.5 give 3, compared
		// with a squared distance of 9.
		float chosenRange = value * npcController.characterPrefab.sizeMultiplier;

		if ((npcController.transform.position - pointedTarget.transform.position).sqrMagnitude <= (chosenRange * chosenRange))
		{
			callback("isBelow");
		}
		else
		{
			callback("isAbove");
		}
	}
	
	[LogicEngineMethod(null, "onComplete", "OnTimeElapsed")]
	public void setTargetingWait(float waitTime, bool sumWait, float randomFactor, LEBCallMethod.MessageCallback callback)
	{
		// Scales the wait randomly: waitTime 5 with randomFactor 0.2 becomes between 4 and 6.
		if (randomFactor != 0)	waitTime *= (1f + Random.Range(-randomFactor, randomFactor));

		if (sumWait)			targetingLogicWait += waitTime;
		else					targetingLogicWait = waitTime;
		
		// Replaces any pending elapsed callback; updateTargeting fires it once the wait is at or
		// below zero.
		suddenWaitTimeElapsed = delegate()
		{
			callback("OnTimeElapsed");
		};
		callback("onComplete");
	}
	
	[LogicEngineMethod(null, "Ready", "StillWaiting")]
	public void checkTargetingWait(LEBCallMethod.MessageCallback callback)
	{
		// Reads the same counter that updateTargeting decrements.
		if (targetingLogicWait > 0)		callback("StillWaiting");
		else						callback("Ready");
	}

	[LogicEngineMethod(null, "propagate")]
	public void clearTarget(LEBCallMethod.MessageCallback callback)
	{
		_clearTarget();
		callback("propagate");
	}

	[LogicEngineMethod(null, "propagate")]
	public void setTargetRandomDirection(bool targetIsLost, LEBCallMethod.MessageCallback callback)
	{
		_clearTarget(targetIsLost);
		// The point lies within one unit of the NPC on the ground plane.
		Vector2 random2Dirs = Random.insideUnitCircle;
		if (npcController != null && npcController.target != null)	// AI target
		{
			npcController.target.setTarget(transform.position + (new Vector3(random2Dirs.x, 0, random2Dirs.y)), targetIsLost);
		}
		callback("propagate");
	}

	/// <summary>
	/// Releases the heat this NPC placed on its target and points the AI target at the NPC's own
	/// position; also run from OnDestroy so heat is not left behind.
	/// </summary>
	public void _clearTarget(bool clearTargetTransform = true)
	{
		if (pointedTarget != null)	pointedTarget.currentAggroHeat -= aggroTargetHeat;
		pointedTarget = null;

		// AI target
		if (npcController != null && npcController.target != null)
		{
			npcController.target.setTarget(transform.position, clearTargetTransform);
		}
	}
	
	public void setTarget(GameUnit gameUnit)
	{
		npcController.target.setTarget(gameUnit);
	}

	/// Attack behaviours prepare section
	public delegate bool SetPositionFromLocalizedArea(LocalizedArea area, bool setNewTargetOffset);

	/// <summary>
	/// Returns true only when the NPC is both within the size-adjusted distance band and inside an
	/// allowed angle slot (or within the band when the area has no slots); when setNewTargetOffset
	/// is true it also sets a new target offset toward a chosen spot.
	/// </summary>
	bool checkPositionInLocalizedArea(LocalizedArea area, bool setNewTargetOffset)
	{
		bool positionOnPoint = true;
		Vector3 targetPosOffset = Vector3.zero;

		// Get data
		Vector3 pointedTargetPos = npcController.target.getTarget();
		// Heights are flattened so distance and angle are measured on the ground plane.
		pointedTargetPos.y = 0;

		Vector3 ownPosition = transform.position;
		ownPosition.y = 0;
		Vector3 distanceVector = -1f * (ownPosition - pointedTargetPos);

		// Check target distance
		float minDist = area.minDistanceFromTarget + (npcController.characterPrefab.sizeMultiplier * 0.5f);
		// The band widens with size: area 2 to 5 with sizeMultiplier 1 gives 2.5 to 6.
		float maxDist = area.maxDistanceFromTarget + (npcController.characterPrefab.sizeMultiplier );

		float distOffset = distanceVector.magnitude;
		if (distOffset < minDist || distOffset > maxDist)
		{
			// Check-only calls stop here on a bad distance; otherwise a new distance is drawn from
			// a range that UtilityMethods.IntervalReductor1D derives from the band with factor
			// 0.9.
			if (!setNewTargetOffset)	return false;	// WE just want to check the position, not repositionate it
			positionOnPoint = false;

			// Set target offset
			Vector2 dists = UtilityMethods.IntervalReductor1D(minDist, maxDist, 0.9f);
			distOffset = Random.Range(dists.x, dists.y);
		}

		// Check target angle
		float currentPosAngle = Vector3.Angle(Vector3.forward, distanceVector);
		// Vector3.Angle only spans 0 to 180, so directions with negative x are mirrored to 180 to
		// 360: the direction (-1, 0, 0) gives 90, mirrored to 270.
		if (distanceVector.x < 0)	currentPosAngle = 360 - currentPosAngle;	// Clockwise turn

		// Default checker will be current angle
		bool angleAlreadyOnPoint = false;
		float chosenAngle = currentPosAngle;
		float checkAngleHalfSize = area.angleHalfSizeInDeg;
		float[] checkAllowedAngles = area.allowedAnglesInDeg;

		// When there is no specific angle data, try to re-position the character in front of it's target with a 90 degree precision
		if (checkAllowedAngles == null)
		{
			// Without slots a correct distance is enough; a wrong one falls back to a single slot
			// of plus or minus 90 degrees around the current angle.
			if (positionOnPoint) return true;	// Just check the distance part

			checkAllowedAngles = new float[]{currentPosAngle};
			checkAngleHalfSize = 90f;
		}
		
		if (checkAllowedAngles != null)
		{
			float distanceToSlot = 360f;
			float[,] anglePoints = new float[checkAllowedAngles.Length, 2];	// minMax values for each checkAllowedAngles
			float bestMin = 0f, bestMax = 360f;

			for (int i = 0; i < checkAllowedAngles.Length; i++)
			{
				// Compute area min max based on inclusion angle
				if (checkAngleHalfSize == 0)	checkAngleHalfSize = 10;
				// A half size of 0 is widened to 10 degrees, so slot 90 spans 80 to 100.
				anglePoints[i, 0] = checkAllowedAngles[i] - checkAngleHalfSize;
				anglePoints[i, 1] = checkAllowedAngles[i] + checkAngleHalfSize;

				// Check if character is already in one of these angle slot
				if (currentPosAngle >= anglePoints[i, 0] && currentPosAngle <= anglePoints[i, 1])
				{
					// Returns early only when the distance is also correct; otherwise the angle is
					// remembered as already valid.
					if (positionOnPoint)	return true;	// position is valid, we don't need to fix it
					angleAlreadyOnPoint = true;
				}

				// At the same time, choose the better position the character can reach
				if (setNewTargetOffset)
				{
					// The best slot is the one with an edge closest to the current angle.
					float dist0 = Mathf.Abs(anglePoints[i, 0] - currentPosAngle);
					float dist1 = Mathf.Abs(anglePoints[i, 1] - currentPosAngle);
					
					if ((dist0 < distanceToSlot ||dist1 < distanceToSlot))
					{
						distanceToSlot = Mathf.Min(dist0, dist1);
						bestMin = anglePoints[i, 0];
						bestMax = anglePoints[i, 1];
					}
				}
			}

			// Move in front of spot
			if (distanceToSlot != 360f)
			{
				// The new angle is drawn from a range derived from the best slot by
				// IntervalReductor1D with factor 0.9.
				Vector2 angles = UtilityMethods.IntervalReductor1D(bestMin, bestMax, 0.9f);
				chosenAngle = Random.Range(angles.x, angles.y);
			}
		}

		// When the angle is outside every slot the result is false even if the distance was fine.
		if (!angleAlreadyOnPoint)	// Won't travel if not in any specific angle cone; we rather leave character idle
		{
			positionOnPoint = false;
		}
		
		// Move in front of spot
		if (setNewTargetOffset)
		{
			// Set direction from origin, rotation only use directions
			targetPosOffset = Quaternion.Euler(0, chosenAngle, 0) * Vector3.forward;
			// Set distance from direction
			targetPosOffset *= distOffset;
			// The offset is the negated chosen direction times the distance, since angles were
			// measured on the vector from the NPC toward its target.
			npcController.target.setTargetOffset(new Vector3(-targetPosOffset.x, 0, -targetPosOffset.z));
		}

		return positionOnPoint;
	}

	/// <summary>
	/// Clears the target and any pending area hooks; unless the prefab opts out, it also resets the
	/// current NPC action and restarts the logic graph at "AggroReset".
	/// </summary>
	private void resetCurrentLogic()
	{
		_clearTarget();
		suddenTargetLocationReady = null;
		setPositionFromLocalizedArea = null;
		
		if (npcController.characterPrefab.dontResetOnStateChange)	return;

		npcController.resetCurrentNpcAction();

		if (npcController.connector.logicGraph != null)
		{
			npcController.connector.logicGraph.reset();
			npcController.connector.startEngine("AggroReset");
		}
	}

	public delegate void OnChildDeactivated(GameObject child, string groupName);
	public delegate void OnSuddenEvent();
}
