/*
 * Runs one NPC whose behaviour is driven by a logic graph. Each method marked LogicEngineMethod is
 * called by the graph with a MessageCallback. Most of them build an action object, wire its
 * outcome callbacks through setupNpcActionLogicOutcome, and hand it to startNpcAction, which
 * stores it as currentNpcAction. _Update then advances that action every frame, counts down stun,
 * runs the delayed death and removal sequence, and spawns periodic bullet and decal drops. Hits,
 * stun, dialogs and death interrupt the running action through resetCurrentNpcAction and reset,
 * pause or restart the logic graph. A static registry groups game units by category and challenge
 * points.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

[LogicEngineClass]
public class NPCController : CharacterController
{
	/// <summary>
	/// Pairs a game unit id with its challenge points; instances are stored per category in the
	/// static categories map and filtered by getNPCListByCategory.
	/// </summary>
	public struct NpcMetadata{
		public string id;
		public int challengePoints;

		public NpcMetadata(string _id, int _challengePoints){
			id = _id;
			challengePoints = _challengePoints;
		}
	}

	/// <summary>
	/// Settings captured by startDecalDropping and read by decalDropUpdate on every frame while
	/// currentDroppedDecal is non-null; damage is already multiplied by enemyPower and rounded.
	/// </summary>
	class DroppedDecal{
		public string name;
		public float dropTimer, lastDropTime;
		public float size, duration;
		public bool isCombatPrefab;
		public int damage;
		public int stun;
		public string onHitPerks, element;
		public string [] hitTags;
		public float tickingTime;
	}

	/// <summary>
	/// Chooses which extra callbacks setupNpcActionLogicOutcome wires. Action gets only fail, abort
	/// and complete, WarnedAction adds onWarningEnd, and AnimatedAction adds both
	/// onAnimatedActivation and onWarningEnd.
	/// </summary>
	private enum NpcStandardActionOutcomeTypes{
		Action,
		WarnedAction,
		AnimatedAction
	}

	/// <summary>
	/// Signature of the one-shot callback that shootThrowable stores and startThrow fires.
	/// </summary>
	private delegate void OnThrowStarted();

	protected bool stunned = false;
	protected bool dead=false;
	protected bool preDeath = false;
	protected float deadStartTime = 0;
	/// <summary>
	/// Returns 0 while a dialog has stopped the NPC, otherwise the configured rate. _Update and
	/// _stun divide stun amounts by this value to estimate stun duration.
	/// </summary>
	protected float stunRecoveryPerSecond { get { if(dialogStopped) return 0; else return connector["Fixed"]["stunRecoveryPerSecond"].asFloat; } }
	/// <summary>
	/// Seconds after die() before loot is rolled and the unit is flagged for removal, read from the
	/// Effect section of the connector config.
	/// </summary>
	protected float deadReplaceDelay { get { return connector["Effect"]["deathTime"].asFloat; } }
	public override bool isStunned(){return stunned;}
	public override bool isDead(){return dead;}

	/// <summary>
	/// Starting value only; _Update recomputes it on every stunned frame from the remaining stun
	/// time.
	/// </summary>
	protected float bounceStunInterval = 1.0f; 
	protected float lastBounceTime; 
	/// <summary>
	/// False from the start of a bounce until scaleManager reports that bounce finished, so bounces
	/// never overlap.
	/// </summary>
	protected bool canBounce = true;
	/// <summary>
	/// Set in _stun as stun amount divided by recovery rate; _Update divides the remaining time by
	/// it to get how far through the stun the NPC is.
	/// </summary>
	protected float fullEstimatedStunTime;

	/// <summary>
	/// The single action advanced by _Update; null when idle. startNpcAction overwrites it, and
	/// resetCurrentNpcAction resets and clears it.
	/// </summary>
	protected CharacterController.Action currentNpcAction = null;
	public TargetingBehaviour targetingBehaviour = null;

	/// <summary>
	/// Keyed by bullet name, so starting a drop with a name already present replaces that entry's
	/// timer and settings rather than adding a second one.
	/// </summary>
	public Dictionary<string, BulletToDrop> bulletsBeingDropped = new Dictionary<string, BulletToDrop>();
	/// <summary>
	/// Point the next throw goes to; throwObject sets it and startThrow turns it into the throw
	/// vector.
	/// </summary>
	public Vector3 aimedSpot = new Vector3 ();
	public AITarget target;
	public NpcMetadata metaDataUsed;
	/// <summary>
	/// While true, _Update skips updateCharacterController, applyMovement and manageAnimations,
	/// leaving motion to the current action. resetCurrentNpcAction clears it, but only when an
	/// action was running.
	/// </summary>
	public bool overrideMovementController = false;
	/// <summary>
	/// Static, so it is shared by every NPC instance and filled through registerToCategory.
	/// </summary>
	protected static Dictionary<string, List<NpcMetadata>> categories = new Dictionary<string, List<NpcMetadata>> ();

	/// <summary>
	/// Set when a non-boss takes a full-damage hit. _Update restarts the logic graph once stopTime
	/// drops below zero, and dialogEnd clears it.
	/// </summary>
	bool resumeLogicAsHitEnds = false;
	private LifeBarGui guiBar;

	/// <summary>
	/// Pending delay before a completed action reports onComplete. While it is non-null and no
	/// action runs, _Update does not turn the NPC toward its target.
	/// </summary>
	public Easing postActionWaitEasing = null;
	DroppedDecal currentDroppedDecal = null;
	/// <summary>
	/// Spawn position, recorded once in Start.
	/// </summary>
	public Vector3 leashPosition;

	/// <summary>
	/// Set by shootThrowable; startThrow invokes it once and then clears it.
	/// </summary>
	OnThrowStarted onThrowStarted;

	/// <summary>
	/// When true, _alwaysUpdate forces visible to true and no longer toggles the connector or
	/// liquid effect.
	/// </summary>
	public bool disableVisibleCheck = false;
	/// <summary>
	/// Copied from die(); when true, the death sequence finalizes on the first update without
	/// running pre-death effects or waiting deadReplaceDelay.
	/// </summary>
	bool preDeathDenied = false;
	/// <summary>
	/// Set after loot has dropped; the next _Update removes the game unit and returns before doing
	/// anything else.
	/// </summary>
	bool flaggedForRemoval = false;
	/// <summary>
	/// Abort handler of the action a dialog interrupted. dialogEnd invokes it so the graph still
	/// receives onAborted for that action.
	/// </summary>
	CharacterController.Action.OnActionEvent dialogInterruptedActionCallback = null;
	/// <summary>
	/// Stored by defeatEvent and invoked with "onDefeat" from die().
	/// </summary>
	protected LEBCallMethod.MessageCallback defeatCallback = null;

	/// <summary>
	/// Creates the category list on first use and always appends, so registering the same unit
	/// twice yields two entries.
	/// </summary>
	public static void registerToCategory(string gameUnit, string category, int challengePoints){
		if (!categories.ContainsKey (category)) {
			categories.Add (category, new List<NpcMetadata>());
		}
		categories [category].Add (new NpcMetadata(gameUnit, challengePoints));
	}

	/// <summary>
	/// Bounds are inclusive. Entries with 3, 5 and 8 points and a range of 4..8 return the 5 and 8
	/// entries. Returns null rather than an empty list both for an unknown category and when
	/// nothing matches.
	/// </summary>
	public static List<NpcMetadata> getNPCListByCategory(string category, int minPoints, int maxPoints){
		
		if (!categories.ContainsKey (category)) {
			return null;
		}

		List<NpcMetadata> gameUnitsFiltered = new List<NpcMetadata> ();

		foreach (NpcMetadata gamePoints in categories[category]){
			if(gamePoints.challengePoints >= minPoints && gamePoints.challengePoints <= maxPoints){
				gameUnitsFiltered.Add (gamePoints);	
			}
		}

		if (gameUnitsFiltered.Count == 0) {
			return null;
		}

		return gameUnitsFiltered;
	}

	/// <summary>
	/// Copies the keys into a new array, so callers get a snapshot in the dictionary's own
	/// enumeration order.
	/// </summary>
	public static string [] getNPCCategories(){
		string [] keys = new string [categories.Keys.Count];
		categories.Keys.CopyTo (keys, 0);
		return keys;
	}

	/// <summary>
	/// Only a stunned NPC that has not begun recovering can be picked up; _unstun sets recovering,
	/// which ends pickability immediately.
	/// </summary>
	public override bool canBePicked(){
		if (stunned && !recovering) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Spawns the game unit at the origin with identity rotation and adds a fresh NPCController to
	/// its connector's game object, returning that component.
	/// </summary>
	public static NPCController create( string gameUnit ) {
		GameUnit gameUnitInstance = SceneManager.Self.AddGameUnit (gameUnit, Vector3.zero, Quaternion.identity, null, true);

		return gameUnitInstance.connector.gameObject.AddComponent<NPCController> ();
	}

	/// <summary>
	/// Targeting is set up only for prefabs that use it. An existing TargetingBehaviour is reused
	/// and otherwise added, then marked uninitialized and linked back to this controller.
	/// </summary>
	protected override void Awake (){
		base.Awake ();

		if (characterPrefab.usesTargeting) {
			targetingBehaviour = this.gameObject.GetComponent<TargetingBehaviour>();
			if (targetingBehaviour == null) {
				targetingBehaviour = this.gameObject.AddComponent<TargetingBehaviour> ();
			}

			targetingBehaviour.initialized = false;
			targetingBehaviour.npcController = this;
		}
	}
		
	/// <summary>
	/// target must exist before init() and the damage handlers below, since later code reads it.
	/// Damage events are hooked only when a receiver exists and the prefab is not invulnerable.
	/// </summary>
	void Start () {
		preDeathDenied = false;
		target = new AITarget (transform);

		init ();

		if (anim != null) {
			animatorSetFloat ("meleeSpeedMultiplier", GameOptions.Self.npcActionSpeedScaleMultiplier);
		}

		if (damageReceiver != null && !characterPrefab.invulnerable) {
			// Every damage blink flashes the model and calls onRecoveryFinished.
			damageReceiver.onDamageBlink += (int amount, CharacterController trueDealer) => { hitFlashCharacter();
				onRecoveryFinished();
			};

			if (targetingBehaviour != null) {
				damageReceiver.onDamageBlink += targetingBehaviour.receiveHit;
			}

			damageReceiver.onHealingBlink += (int damage, CharacterController trueDealer) => healFlashCharacter();

			// Stop time is at least minimumStopTime. Non-boss NPCs lose their current action and
			// graph state, and _Update restarts the graph once the stop time has run out; bosses
			// keep their logic running through hits.
			damageReceiver.onFullDamageEffect += delegate(int amount, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit) {
				stopTime = Mathf.Max (GameOptions.Self.minimumStopTime, stopTimeInflicted);
				if(characterType != CharacterController.CharacterType.Boss) { 
					resumeLogicAsHitEnds = true;
					resetCurrentNpcAction(); 
					connector.logicGraph.reset(); 
				}
			};

			// The life bar is created or refreshed on both damage and healing.
			damageReceiver.onDamageBlink += refreshLifeBar;

			damageReceiver.onHealingBlink += refreshLifeBar;

		}

		freeMovement = true;

		// Effects are reset before spawning so that previous effect state is cleared first.
		characterPrefab.resetEffects (); 
		spawnEffects ();

		leashPosition = transform.position;
		// A BossEncounterBehaviour is added only for units tagged bossEncounter; die() notifies it
		// on defeat.
		if (connector.gameUnit.isTagged ("bossEncounter")) {
			bossEncounterBehaviour = gameObject.AddComponent<BossEncounterBehaviour>();
		}
		else {
			bossEncounterBehaviour = null;
		}

		// Precedence is the boss tag, then the bully tag, then an invulnerable prefab counted as a
		// trap, and otherwise a pawn.
		if (connector.gameUnit.isTagged ("boss")) {
			characterType = CharacterController.CharacterType.Boss;

		} else if (connector.gameUnit.isTagged ("bully")) {
			characterType = CharacterController.CharacterType.Bully;

		} else if (characterPrefab.invulnerable && characterPrefab) {
			characterType = CharacterController.CharacterType.Trap;

		} else {
			characterType = CharacterController.CharacterType.Pawn;
		}
	}

	/// <summary>
	/// Creates a new bar when none exists or the old one has been disabled, passing true as the
	/// third argument when the config's showHealthBar is false. Otherwise it only refreshes the
	/// existing bar. Does nothing without a GameGui.
	/// </summary>
	void refreshLifeBar(int value, CharacterController trueDealer){
		if (GameGui.Self == null) {
			return;
		}

		if(guiBar == null || !guiBar.isActiveAndEnabled){
			if (connector ["Fixed"] ["showHealthBar"].asBool) {
				guiBar = GameGui.Self.showLifeBar (this, value);
			} else {
				guiBar = GameGui.Self.showLifeBar (this, value, true);
			}
		}
		else{
			guiBar.refresh ();
        }
	}



	/// <summary>
	/// Destroys the targeting and damage receiver components before the base deactivation logic
	/// runs.
	/// </summary>
	protected override void onObjectDeactivated(PooledObjectControllerBehaviour myself){
		if (targetingBehaviour != null) {
			Destroy (targetingBehaviour);
		}
		if (damageReceiver != null) {
			Destroy (damageReceiver);
		}
		base.onObjectDeactivated (myself);
	}

	public override void _OnDestroy (){
		base._OnDestroy ();
		if (targetingBehaviour != null) {
			Destroy (targetingBehaviour);
        }
		// Fix for audio bug. OnDestroy is called after OnDisable, that will un-pool the object. This causes issues.
		PooledObjectControllerBehaviour pocb = GetComponent <PooledObjectControllerBehaviour> ();
		// Unsubscribing here stops the pool callbacks from firing on this component after
		// destruction.
		pocb.onActivation -= onObjectActivated;
		pocb.onDeactivation -= onObjectDeactivated;
	}

	/// <summary>
	/// Follows the given unit's transform and answers ok; a null unit answers notFound.
	/// </summary>
	[LogicEngineMethod(null, "ok","notFound")]
	public void setTarget(GameUnit gameUnit, LEBCallMethod.MessageCallback callback){
		if (gameUnit != null) {
			target.setTarget (gameUnit.connector.transform);
			callback.Invoke ("ok", null);
			return;
		}
		callback.Invoke ("notFound", null);
	}

	[LogicEngineMethod(null, "ok","notFound")]
	public void setTargetNearestPlayer(bool checkObstacles, LEBCallMethod.MessageCallback callback){
		float minDistance = float.MaxValue;
		PlayerController target = null;
		foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers) {
			if (player.playerController == null) {
				continue;
			}
			float playerDistance = Vector3.Distance (player.playerController.transform.position, transform.position);
			if (playerDistance < minDistance) {
				RaycastHit hit;
				Vector3 origin =  transform.position + Vector3.up * 0.25f;
				Vector3 playerOrigin =  player.playerController.transform.position + Vector3.up * 0.25f;
				Vector3 toPlayer =  playerOrigin- origin ;
				if (!checkObstacles || !Physics.Raycast (origin, toPlayer.normalized, out hit, toPlayer.magnitude, GameOptions.Self.characterMovementMask)) {
					minDistance = playerDistance;
					target = player.playerController;
				}
			}
		}
		if (target != null) {
			this.target.setTarget (target.transform.position, false);
			callback.Invoke ("ok", null);
			return;
		}
		callback.Invoke ("notFound", null);

	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so indices 0..3 pick one of the four
	/// horizontal axes as the target offset.
	/// </summary>
	[LogicEngineMethod(null)]
	public void setTargetRandomAxis(LEBCallMethod.MessageCallback callback){

		Vector3[] directions = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
		target.setTargetOffset (directions [UnityEngine.Random.Range (0, directions.Length)]);
	}

	/// <summary>
	/// While the NPC is stunned, dead or recovering, the action's abort handler runs at once and
	/// nothing is stored. Otherwise the action replaces currentNpcAction; initAction is told
	/// whether it is the handheld item handler.
	/// </summary>
	void startNpcAction(CharacterController.Action action){
		if (stunned || dead || recovering) {
			if (action.onActionAborted != null) {
				action.onActionAborted ();
			}
			return;
		}
		currentNpcAction = action;
		currentNpcAction.initAction ( this , action==handheldItemActionHandler);
		currentNpcAction.startAction ();
	}

	/// <summary>
	/// Clearing the easing cancels any pending post-action wait, so its onComplete never reaches
	/// the graph. The action reset and the clearing of overrideMovementController and freeMovement
	/// happen only if an action was running.
	/// </summary>
	public void resetCurrentNpcAction(){
		if (postActionWaitEasing != null) {
			postActionWaitEasing.clear ();
		}
		postActionWaitEasing = null;


		if (currentNpcAction != null) {
			currentNpcAction.resetAction ();
			currentNpcAction = null;
			overrideMovementController = false;
			freeMovement = false;
		}
	}

	/// <summary>
	/// Graph-facing overload that always answers "propagate" after the reset.
	/// </summary>
	[LogicEngineMethod(null, "propagate")]
	public void resetCurrentNpcAction(LEBCallMethod.MessageCallback callback){
		resetCurrentNpcAction ();
		callback.Invoke ("propagate", null);
	}

	/// <summary>
	/// Replaces any decal settings already in use. lastDropTime 0 means the first decal appears
	/// once timer 0 passes dropClockDelay. Damage is damageFactor times enemyPower rounded, so 1.5
	/// and 10 give 15.
	/// </summary>
	[LogicEngineMethod(null, "onComplete")]
	public void startDecalDropping ( string decalName, float decalSize, float decalDuration, float dropClockDelay, bool isCombatPrefab, float damageFactor, int tickStun, string tickOnHitPerks,  string element, string hitTags,float tickingTime, LEBCallMethod.MessageCallback callback){

		currentDroppedDecal = new DroppedDecal ();
		currentDroppedDecal.name = decalName;
		currentDroppedDecal.dropTimer = dropClockDelay;
		currentDroppedDecal.lastDropTime = 0;
		currentDroppedDecal.size = decalSize;
		currentDroppedDecal.duration = decalDuration;
		currentDroppedDecal.isCombatPrefab = isCombatPrefab;
		currentDroppedDecal.damage = Mathf.RoundToInt( damageFactor*enemyPower );
		currentDroppedDecal.stun = tickStun;
		currentDroppedDecal.onHitPerks = tickOnHitPerks;
		currentDroppedDecal.element = element;
		currentDroppedDecal.hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags);
		currentDroppedDecal.tickingTime = tickingTime;
		callback.Invoke ("onComplete", null);
	}

	/// <summary>
	/// A decal spawns 1 unit above the NPC, laid flat by the 90° X rotation with a random spin
	/// about Z. It is recycled 2 seconds after its duration and fades between duration and duration
	/// + 0.5. Only the first AreaTrap receives the damage settings.
	/// </summary>
	void decalDropUpdate (){
		if (currentDroppedDecal != null && EvilTimer.timers [0].time > currentDroppedDecal.lastDropTime + currentDroppedDecal.dropTimer) {
			currentDroppedDecal.lastDropTime = EvilTimer.timers [0].time;

			string destFolder;
			// Combat decals load from CombatPrefabs and others from Effects, both under
			// StaticObjects.
			if (currentDroppedDecal.isCombatPrefab) {
				destFolder = "CombatPrefabs/";
			} else {
				destFolder = "Effects/";
			}

			GameObject nextDecal = SceneManager.Self.AddGamePrefab ("StaticObjects/" + destFolder + currentDroppedDecal.name,  transform.position + new Vector3(0,1f,0), Quaternion.Euler (90, 0, UnityEngine.Random.Range (0,360) )).gameObject;
			nextDecal.GetComponent <EffectRecycler> ().setRecycleTime (currentDroppedDecal.duration + 2, false);
			DecalAutoRemover decalCo = nextDecal.GetComponent<DecalAutoRemover> ();
			decalCo.setRadius (currentDroppedDecal.size);
			decalCo.setFadeTimes (currentDroppedDecal.duration, currentDroppedDecal.duration + 0.5f);
			if (decalCo.areaTraps != null && decalCo.areaTraps.Length > 0) { 
				AreaTrap trapCo = decalCo.areaTraps [0];
				trapCo.setTrapTrueDealer (this);
				trapCo.overrideTrapValues (currentDroppedDecal.tickingTime, 0, currentDroppedDecal.damage
					, currentDroppedDecal.stun, currentDroppedDecal.onHitPerks, currentDroppedDecal.element);
				trapCo.hittableTags = currentDroppedDecal.hitTags;
			}
		}
	}

	[LogicEngineMethod(null, "onComplete")]
	public void stopDecalDropping ( LEBCallMethod.MessageCallback callback){
		currentDroppedDecal = null;
		callback.Invoke ("onComplete", null);
	}

	/// <summary>
	/// Removing first is required because Dictionary.Add throws on an existing key; a restart
	/// replaces that bullet's settings.
	/// </summary>
	[LogicEngineMethod(null, "onComplete")]
	public void startBulletDropping ( string bulletName, float dropClockDelay, float damageFactor, int stunPower, string onHitPerks, string bulletLootTable, LEBCallMethod.MessageCallback callback){
		BulletToDrop newlyDroppedBullet = new BulletToDrop(dropClockDelay, Mathf.RoundToInt( damageFactor*enemyPower ), stunPower,onHitPerks, bulletLootTable);
		if (bulletsBeingDropped.ContainsKey (bulletName)) {
			bulletsBeingDropped.Remove (bulletName); 
		}
		bulletsBeingDropped.Add (bulletName, newlyDroppedBullet);
		callback.Invoke ("onComplete", null);
	}

	/// <summary>
	/// Each entry fires independently once its own interval has passed on timer 0. An empty loot
	/// table is filled from the config's bulletDropLootPreset on the first drop and written back,
	/// so later drops reuse it.
	/// </summary>
	void bulletDropUpdate(){
		if (bulletsBeingDropped.Count == 0) {
			return;
		}
		foreach (KeyValuePair<string, BulletToDrop> entry in bulletsBeingDropped) {
			if (EvilTimer.timers[0].time > entry.Value.bulletDropLastTime + entry.Value.bulletDropTimer) {
				
				BulletBehaviour newlyDroppedBullet = 
					DroppedBulletBehaviour.create (entry.Key, this, characterPrefab.bulletFirePoint.position, entry.Value.bulletDropimpactPower, entry.Value.bulletDropstunPower, entry.Value.bulletDropOnHitPerks, null, 0);  
				if (entry.Value.bulletOnKillLootTable.IsNullOrEmpty ()) {
					entry.Value.bulletOnKillLootTable = connector ["Fixed"] ["bulletDropLootPreset"].asString;
				}
				newlyDroppedBullet.onDeathLootTable = entry.Value.bulletOnKillLootTable;
				entry.Value.bulletDropLastTime = EvilTimer.timers[0].time;
			}
		}
	}

	[LogicEngineMethod(null, "onComplete")]
	public void stopBulletDropping ( string bulletName, LEBCallMethod.MessageCallback callback){
		bulletsBeingDropped.Remove(bulletName);
		callback.Invoke ("onComplete", null);
	}

	/// <summary>
	/// Called when a dialog starts, on stun and on death so no drops continue through those states.
	/// </summary>
	void stopAllDroppings(){
		bulletsBeingDropped.Clear ();
		currentDroppedDecal = null;
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed")]
	public void waitCharacterDistance(float triggerDistance, string hitTags, float setAggro, float timeout, float postActionWait,  LEBCallMethod.MessageCallback callback){
		// hitTags strings go through friendOrFoeTagTranslator relative to this unit before being
		// stored on the action.
		NpcActionWaitCharacterDistance action = new NpcActionWaitCharacterDistance {
			timeout = timeout,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			triggetDistance = triggerDistance,
			setAggro = setAggro
		};

		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.Action , postActionWait);

		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed")]
	public void waitCharacterAlignment(float triggerDistance,  bool aimForward, string anglesToWait, string hitTags, float setAggro, float timeout, float postActionWait,  LEBCallMethod.MessageCallback callback){

		float forwardAngle = 0;
		if (aimForward) {
			forwardAngle = Vector3.Angle (Vector3.forward, transform.forward);
			Vector3 dir = transform.forward;
			if (dir.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}           
		}

		// With aimForward and no angles, a single 0 offset watches the facing direction itself.
		// With neither, directions stays null.
		if (anglesToWait.IsNullOrEmpty() && aimForward) {
			anglesToWait = "0";
		}

		Vector3 [] directions = null;
		if (!anglesToWait.IsNullOrEmpty ()) {
			string [] segmentedAngles = anglesToWait.Split (',');
			directions = new Vector3[ segmentedAngles.Length ];
			for(int i =0 ; i < segmentedAngles.Length ; i ++){
				// Each listed angle is an offset in degrees added to forwardAngle, then turned
				// into a horizontal direction by rotating +Z about Y.
				float rotAngle = float.Parse (segmentedAngles [i]) + forwardAngle;
				directions [i] = Quaternion.Euler (0, rotAngle, 0) * Vector3.forward;
			}  
		}

		NpcActionWaitCharacterAlignment action = new NpcActionWaitCharacterAlignment(){
			timeout = timeout,
			directions =   directions,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			triggetDistance = triggerDistance,
			setAggro = setAggro
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.Action , postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed","onWarningEnd")]
	public void shootBulletSpray(string bulletName, float sequenceInterval, int sequenceWaves, float damageFactor, int stunPower, string onHitPerks, string hitTags, int minRandBullets, int maxRandBullets, float randBulletHalfCone, string anglesToShoot, bool aimAngleAtTarget, bool aimDistanceAtTarget, float minRandomDistanceOverride, float maxRandomDistanceOverride, string bulletLootTable, float warningTime, float postActionWait, string countAsChildrenGroup, LEBCallMethod.MessageCallback callback){
		if (sequenceWaves == 0) {
			sequenceWaves = 1;
		}
		if (bulletName.IsNullOrEmpty ()) {
			bulletName = connector ["Fixed"] ["bulletFired"].asString;
		}
		float forwardAngle = 0;

		Vector3 targetDir = target.getDirection (0);
		if (aimAngleAtTarget) {
			forwardAngle = Vector3.Angle (Vector3.forward, targetDir);
			if (targetDir.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
		}

		string [] segmentedAngles;
		// With no angles, aiming at the target fires a single 0 offset straight at it; otherwise
		// there are no angles and every wave is empty.
		if (anglesToShoot.IsNullOrEmpty ()) {
			if (aimAngleAtTarget) {
				segmentedAngles = new string[]{ "0" }; 
			} else {
				segmentedAngles = new string[0]; 
			}
		} else {
			segmentedAngles = anglesToShoot.Split (',');	
		}

		Vector3 [][] wavesDirs = new Vector3[ sequenceWaves ][];
		float [][] wavesMaxDists = new float[ sequenceWaves ][];
		for (int i = 0; i < sequenceWaves; i++) {
			int waveBulletCount = 0;

			int [] randCounter = new int[ segmentedAngles.Length ];
			for (int j = 0; j < segmentedAngles.Length; j++) {
				// The bullet count per angle is uniform in min..max inclusive. With min 2 and max
				// 4, Range(0,3) gives 0..2, which plus 2 gives 2..4.
				int randBullets = UnityEngine.Random.Range (0, maxRandBullets-minRandBullets + 1) + minRandBullets;
				waveBulletCount += randBullets;
				randCounter [j] = randBullets;
			}
			wavesDirs [i] = new Vector3[ waveBulletCount ];
			wavesMaxDists [i] = new float[ waveBulletCount ];

			// offset packs each angle's bullets contiguously, so angle j's bullets follow all
			// bullets of earlier angles in the wave array.
			int offset = 0;
			for (int j = 0; j < segmentedAngles.Length; j++) {
				float rotAngle = float.Parse (segmentedAngles [j]) + forwardAngle;
				for (int k = 0; k < randCounter [j]; k++) {
					// Spreads each bullet within ±randBulletHalfCone degrees of its angle. An
					// angle of 90 with a cone of 10 yields headings between 80 and 100.
					float randAngle = UnityEngine.Random.Range (-randBulletHalfCone, randBulletHalfCone);
					wavesDirs [i] [offset + k] = Quaternion.Euler (0, rotAngle+randAngle, 0) * Vector3.forward;

					// Distance per bullet is the target distance capped at
					// maxTargetBulletAimedDistance when aiming distance, otherwise a random
					// override if either bound is nonzero, and otherwise -1, the same default the
					// other shooting methods use.
					float baseDistance = -1;
					if (aimDistanceAtTarget) {
						if (baseDistance == -1) {
							baseDistance = Mathf.Min (targetDir.magnitude, GameOptions.Self.maxTargetBulletAimedDistance);
						}							
						wavesMaxDists [i] [offset + k] = baseDistance;
					} else if (minRandomDistanceOverride != 0 || maxRandomDistanceOverride != 0) {
						wavesMaxDists[i] [offset + k] = UnityEngine.Random.Range (minRandomDistanceOverride, maxRandomDistanceOverride);
					} else {
						wavesMaxDists[i] [offset + k] = -1;
					}
				}
				offset += randCounter [j];
			}
		}

		NPCActionShootBulletSpray action = new NPCActionShootBulletSpray() {
			sequenceWaves = sequenceWaves,
			sequenceInterval = sequenceInterval,
			bulletName = bulletName,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			wavesDirections = wavesDirs,
			bulletPathDistances = wavesMaxDists,
			onBulletDeathLootTable = bulletLootTable,
			warningTime = warningTime,
			addChildrenToGroup = countAsChildrenGroup
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.WarnedAction , postActionWait);
		startNpcAction (action);
	}

	/// <summary>
	/// Scales postActionWait by the global multiplier; a 2 second wait with a 0.5 multiplier
	/// becomes 1 second. For the warned and animated types, the action must be usable as the cast
	/// types, because the null from "as" would throw on assignment.
	/// </summary>
	void setupNpcActionLogicOutcome(CharacterController.Action action, LEBCallMethod.MessageCallback callback, NpcStandardActionOutcomeTypes type, float postActionWait){
		postActionWait *= GameOptions.Self.postActionWaitScaleMultiplier;

		switch (type) {
		case NpcStandardActionOutcomeTypes.WarnedAction:
			(action as CharacterActionWarned).onWarnedActionStart = () => callback.Invoke("onWarningEnd", null);
			break;
		case NpcStandardActionOutcomeTypes.AnimatedAction:
			(action as CharacterActionAnimated).onAnimatedActivation= () => callback.Invoke("onAnimatedActivation", null);
			(action as CharacterActionWarned).onWarnedActionStart = () => callback.Invoke("onWarningEnd", null);
			break;
		}

		// Failure and abort reset the current action and answer immediately, with no post-action
		// wait.
		action.onActionFailed = () => {
			resetCurrentNpcAction ();
			callback.Invoke ("onFailed", null);
		};

		action.onActionAborted = () => {
			resetCurrentNpcAction ();
			callback.Invoke ("onAborted", null);
		};

		// The reset happens before the easing is assigned, because resetCurrentNpcAction clears
		// postActionWaitEasing. Any later reset, such as a hit or stun, cancels the easing and
		// suppresses onComplete.
		action.onActionCompleted = () => {
			resetCurrentNpcAction ();
			postActionWaitEasing =  Easing.easeFloat (0, 1f, postActionWait, EasingType.Linear, "NpcLogics_Pausable", RenderTimerType.UnityUpdate ).setOnEasingComplete ((es) => {
				callback.Invoke ("onComplete", null);
			});
		};
	}

	[LogicEngineMethod(null, "onComplete","onProceeding","onAborted","onFailed","onWarningEnd", "onAnimatedActivation")]
	public void shootBulletsSpawnSequence(string bulletName, float sequenceInterval,  float damageFactor, int stunPower, string onHitPerks, string hitTags, int numberOfRandomBullets, string anglesToShoot, bool aimAngleAtTarget, bool aimDistanceAtTarget, float bulletdistanceOverride, string bulletSequenceTable, float warningTime, float postActionWait, string countAsChildrenGroup, LEBCallMethod.MessageCallback callback){
		if (bulletName.IsNullOrEmpty ()) {
			bulletName = connector ["Fixed"] ["bulletFired"].asString;
		}

		float targetDistance = -1;
		float forwardAngle = 0;
		Vector3 origincharacter2target = target.getDirection (0);
		if (aimDistanceAtTarget) {
			targetDistance = Mathf.Min( origincharacter2target.magnitude, GameOptions.Self.maxTargetBulletAimedDistance);
		} else if (bulletdistanceOverride != 0) {
			targetDistance = bulletdistanceOverride;
		}
		if (aimAngleAtTarget) {
			forwardAngle = Vector3.Angle (Vector3.forward, origincharacter2target);
			if (origincharacter2target.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
		}

		string [] segmentedAngles;
		if (anglesToShoot.IsNullOrEmpty ()) {
			if (aimAngleAtTarget) {
				segmentedAngles = new string[]{ "0" }; 
			} else {
				segmentedAngles = new string[0]; 
			}
		} else {
			segmentedAngles = anglesToShoot.Split (',');	
		}

		// An empty sequence table falls back to the config's bulletDropLootPreset.
		if (bulletSequenceTable.IsNullOrEmpty ()) {
			bulletSequenceTable = connector ["Fixed"] ["bulletDropLootPreset"].asString; 
		}

		List<string> sequenceEntries = LootSystem.rollLootNames (bulletSequenceTable, string.Empty, tier);
		Vector3 [][] wavesDirs = new Vector3[ sequenceEntries.Count ][];
		for (int i = 0; i < sequenceEntries.Count; i++) {
			// Each wave holds the fixed angles first and then numberOfRandomBullets random
			// horizontal directions.
			wavesDirs [i] = new Vector3[ segmentedAngles.Length + numberOfRandomBullets];
			for (int j = 0; j < segmentedAngles.Length; j++) {
				float rotAngle = float.Parse (segmentedAngles [j]) + forwardAngle;
				wavesDirs [i] [j] = Quaternion.Euler (0, rotAngle, 0) * Vector3.forward;
			}
			for (int j = 0; j < numberOfRandomBullets; j++) {
				wavesDirs [i] [segmentedAngles.Length + j] = 
					new Vector3 ( UnityEngine.Random.Range (-1f, 1f), 0,  UnityEngine.Random.Range (-1f, 1f)).normalized;
			}
		}

		NPCActionShootBulletSpawnSequence action= new NPCActionShootBulletSpawnSequence() {
			bulletName = bulletName,
			sequenceInterval = sequenceInterval,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			numberOfRandomBulletsToFire = numberOfRandomBullets,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			directions = wavesDirs,
			bulletPathDistance = targetDistance,
			spawnSequence = sequenceEntries,
			warningTime = warningTime,
			addChildrenToGroup = countAsChildrenGroup,
			onActionProceeding = ()=>callback.Invoke("onProceeding", null)
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction, postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete")]
	public void shootComplementaryBullets(string bulletName, float damageFactor, int stunPower, string onHitPerks, string hitTags, int numberOfRandomBullets, string anglesToShoot, [LEStringOptions("AimAbsoluteAngle", "AimAngleAtFront", "AimAngleAtTarget")]string aimType, bool aimDistanceAtTarget, float bulletdistanceOverride, string bulletLootTable, string countAsChildrenGroup,  LEBCallMethod.MessageCallback callback){
		if (bulletName.IsNullOrEmpty ()) {
			bulletName = connector ["Fixed"] ["bulletFired"].asString;
		}

		float targetDistance = -1;
		float forwardAngle = 0;
		Vector3 originCharacter2target = target.getDirection (0);
		if (aimDistanceAtTarget) {
			targetDistance =  Mathf.Min( originCharacter2target.magnitude, GameOptions.Self.maxTargetBulletAimedDistance);
		} else if (bulletdistanceOverride != 0) {
			targetDistance = bulletdistanceOverride;
		}
		// AimAbsoluteAngle, like any unlisted string, leaves forwardAngle at 0, so the listed
		// angles become world headings.
		switch(aimType){
		case "AimAngleAtTarget":
			forwardAngle = Vector3.Angle (Vector3.forward, originCharacter2target);
			if (originCharacter2target.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
			break;
		case "AimAngleAtFront":
			// AimAngleAtFront measures from the bullet fire point's forward rather than the NPC
			// transform.
			forwardAngle = Vector3.Angle (Vector3.forward, characterPrefab.bulletFirePoint.forward);
			if (characterPrefab.bulletFirePoint.forward.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
			break;
		}

		string [] segmentedAngles;
		// With no angles, only AimAbsoluteAngle fires no fixed bullets; every other aimType fires
		// one bullet at offset 0.
		if (anglesToShoot.IsNullOrEmpty ()) {
			if (aimType=="AimAbsoluteAngle") {
				segmentedAngles = new string[0];
			} else {
				segmentedAngles = new string[]{ "0" }; 
			}
		} else {
			segmentedAngles = anglesToShoot.Split (',');	
		}
		// The array holds fixed plus random directions: "0,45" with 3 random bullets gives 5
		// entries.
		Vector3 [] directions = new Vector3[ segmentedAngles.Length + numberOfRandomBullets];
		for (int i = 0; i < segmentedAngles.Length; i++) {
			float rotAngle = float.Parse (segmentedAngles [i]) + forwardAngle;
			directions [i] = Quaternion.Euler (0, rotAngle, 0) * Vector3.forward;
		}
		for (int i = 0; i < numberOfRandomBullets; i++) {
			directions [segmentedAngles.Length + i] = 
				new Vector3 ( UnityEngine.Random.Range (-1f, 1f), 0,  UnityEngine.Random.Range (-1f, 1f)).normalized;
		}
		if (bulletLootTable.IsNullOrEmpty ()) {
			bulletLootTable = connector ["Fixed"] ["bulletDropLootPreset"].asString;
		}
		NPCActionShootBullet.shootBullets (directions, bulletName, this, Mathf.RoundToInt( damageFactor*enemyPower ), stunPower, onHitPerks,
			DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags), targetDistance, bulletLootTable, countAsChildrenGroup);
		callback.Invoke ("onComplete", null);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd")]
	public void shootInstantBullets(string bulletName, float damageFactor, int stunPower, string onHitPerks, string hitTags, int numberOfRandomBullets, string anglesToShoot, bool aimAngleAtTarget, bool aimDistanceAtTarget, float bulletdistanceOverride, string bulletLootTable, float warningTime, float postActionWait, string countAsChildrenGroup,  LEBCallMethod.MessageCallback callback){
		if (bulletName.IsNullOrEmpty ()) {
			bulletName = connector ["Fixed"] ["bulletFired"].asString;
		}

		float targetDistance = -1;
		float forwardAngle = 0;
		Vector3 originCharacter2target = target.getDirection (0);
		if (aimDistanceAtTarget) {
			targetDistance =  Mathf.Min( originCharacter2target.magnitude, GameOptions.Self.maxTargetBulletAimedDistance);
		} else if (bulletdistanceOverride != 0) {
			targetDistance = bulletdistanceOverride;
		}
		if (aimAngleAtTarget) {
			forwardAngle = Vector3.Angle (Vector3.forward, originCharacter2target);
			if (originCharacter2target.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
		}
			
		string [] segmentedAngles;
		if (anglesToShoot.IsNullOrEmpty ()) {
			if (aimAngleAtTarget) {
				segmentedAngles = new string[]{ "0" }; 
			} else {
				segmentedAngles = new string[0]; 
			}
		} else {
			segmentedAngles = anglesToShoot.Split (',');	
		}

		Vector3 [] directions = new Vector3[ segmentedAngles.Length + numberOfRandomBullets];
		for (int i = 0; i < segmentedAngles.Length; i++) {
			float rotAngle = float.Parse (segmentedAngles [i]) + forwardAngle;
			directions [i] = Quaternion.Euler (0, rotAngle, 0) * Vector3.forward;
		}
		for (int i = 0; i < numberOfRandomBullets; i++) {
			directions [segmentedAngles.Length + i] = 
				new Vector3 ( UnityEngine.Random.Range (-1f, 1f), 0,  UnityEngine.Random.Range (-1f, 1f)).normalized;
		}

		if (bulletLootTable.IsNullOrEmpty ()) {
			bulletLootTable = connector ["Fixed"] ["bulletDropLootPreset"].asString;
		}

		NPCActionShootInstantBullet action = new NPCActionShootInstantBullet() {
			bulletName = bulletName,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			numberOfRandomBulletsToFire = numberOfRandomBullets,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			directions = directions,
			bulletPathDistance = targetDistance,
			onBulletDeathLootTable = bulletLootTable,
			warningTime = warningTime,
			addChildrenToGroup = countAsChildrenGroup
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.WarnedAction, postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void shootBullets(string bulletName, float damageFactor, int stunPower, string onHitPerks, string hitTags, int numberOfRandomBullets, string anglesToShoot, bool aimAngleAtTarget, bool aimDistanceAtTarget, float bulletdistanceOverride, string bulletLootTable, float warningTime, float postActionWait, string countAsChildrenGroup,  LEBCallMethod.MessageCallback callback){
		if (bulletName.IsNullOrEmpty ()) {
			bulletName = connector ["Fixed"] ["bulletFired"].asString;
		}

		float targetDistance = -1;
		float forwardAngle = 0;
		Vector3 originCharacter2target = target.getDirection (0);
		if (aimDistanceAtTarget) {
			targetDistance =  Mathf.Min( originCharacter2target.magnitude, GameOptions.Self.maxTargetBulletAimedDistance);
		} else if (bulletdistanceOverride != 0) {
			targetDistance = bulletdistanceOverride;
		}
		// Without aimAngleAtTarget, forwardAngle stays 0 and angles are world headings.
		if (aimAngleAtTarget) {
			forwardAngle = Vector3.Angle (Vector3.forward, originCharacter2target);
			if (originCharacter2target.x < 0) {
				forwardAngle = 360 - forwardAngle;
			}
		}

		string [] segmentedAngles;
		if (anglesToShoot.IsNullOrEmpty ()) {
			if (aimAngleAtTarget) {
				segmentedAngles = new string[]{ "0" }; 
			} else {
				segmentedAngles = new string[0]; 
			}
		} else {
			segmentedAngles = anglesToShoot.Split (',');	
		}
		Vector3 [] directions = new Vector3[ segmentedAngles.Length + numberOfRandomBullets];
		for (int i = 0; i < segmentedAngles.Length; i++) {
			float rotAngle = float.Parse (segmentedAngles [i]) + forwardAngle;
			directions [i] = Quaternion.Euler (0, rotAngle, 0) * Vector3.forward;
		}
		for (int i = 0; i < numberOfRandomBullets; i++) {
			directions [segmentedAngles.Length + i] = 
				new Vector3 ( UnityEngine.Random.Range (-1f, 1f), 0,  UnityEngine.Random.Range (-1f, 1f)).normalized;
		}

		// An empty loot table falls back to the config's bulletDropLootPreset before it is handed
		// to the action.
		if (bulletLootTable.IsNullOrEmpty ()) {
			bulletLootTable = connector ["Fixed"] ["bulletDropLootPreset"].asString;
		}
		NPCActionShootBullet action = new NPCActionShootBullet() {
			bulletName = bulletName,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			numberOfRandomBulletsToFire = numberOfRandomBullets,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hitTags),
			directions = directions,
			bulletPathDistance = targetDistance,
			onBulletDeathLootTable = bulletLootTable,
			warningTime = warningTime,
			addChildrenToGroup = countAsChildrenGroup
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction, postActionWait);
		startNpcAction (action);
	}
		
	[LogicEngineMethod(null, "onComplete", "onAnimatedActivation")]
	public void playAnimation([LEStringOptions("aggro","deAggro","fall","rise")] string animation, float postActionWait, LEBCallMethod.MessageCallback callback){
		float length = 1;
		float activationFrame = 0;
		string animationState = "IMMOVABLE";
		CharacterController.Action.OnActionEvent onWarnedActionStart=null;
		CharacterController.Action.OnActionEvent onAnimatedActivation=null;
		switch (animation) {
		case "aggro":
			length = 0.7f;
			activationFrame = 0;
			animationState = "aggro";
			EvilAudioManager.Self.PlaySFX3D ("3DSOUND", "getAggro", transform, EvilAudioManager.LoopType.NoLoop);
			onWarnedActionStart = () => showWarning ("Red");
			break;
		case "deAggro":
			length = 0.7f;
			activationFrame = 0;
			animationState = "aggro";
			break;
		case "fall":
			length = 0.7f;
			activationFrame = 0;
			animationState = "fall";
            anim.SetBool("dead", true);
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
            break;
		case "rise":
			length = 0.7f;
			activationFrame = 0;
			animationState = "fastRecover";
            anim.SetBool("dead", false);
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "dodge", transform, EvilAudioManager.LoopType.NoLoop);
            break;

		}
		CharacterActionAnimated action = new CharacterActionAnimated(){
			warningTime = 0f,
			animTrigger = animationState,
			animationTime = length,
			activationFrame = activationFrame,
			onAnimatedActivation = ()=>{
				// The local onAnimatedActivation runs first if set; the graph is then told
				// "onAnimatedActivation".
				if(onAnimatedActivation != null){
					onAnimatedActivation();
				}
				callback.Invoke("onAnimatedActivation", null);
			},
			onWarnedActionStart = onWarnedActionStart,
			onActionFailed = null,
			onActionAborted = null,
			onActionCompleted = ()=>{
				resetCurrentNpcAction ();
				// The wait here is used as passed, without the postActionWaitScaleMultiplier that
				// setupNpcActionLogicOutcome applies.
				postActionWaitEasing =  Easing.easeFloat (0, 1f, postActionWait, EasingType.Linear, "NpcLogics_Pausable", RenderTimerType.UnityUpdate ).setOnEasingComplete ((es) => {
					callback.Invoke("onComplete", null);
				});
			},
		};

		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onPathfindComplete", "onComplete", "onAborted", "onFailed")]
	public void moveTo(float distanceFromFinalPosition, float targetOffsetMul,  LEBCallMethod.MessageCallback callback){
		NpcActionGoto action = new NpcActionGoto () {
			distance = distanceFromFinalPosition,
			targetOffsetMul = targetOffsetMul,
			onPathfindComplete = (bool success)=>{
				callback.Invoke("onPathfindComplete", null);
			},
			onActionFailed = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onFailed", null);
			},
			onActionAborted = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onAborted", null);
			},
			onActionCompleted = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onComplete", null);
			}
		};
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete", "onAborted", "onFailed")]
	public void walk(float distance, float time, float targetOffsetMul, LEBCallMethod.MessageCallback callback){
		float? traslationDistance = null;
		if (distance != 0) {
			traslationDistance = distance;
		}
		float? movementTime = null;
		if (time != 0) {
			movementTime = time;
		}
		NpcActionMovement action = new NpcActionMovement () {
			distance = traslationDistance,
			time = movementTime,
			targetOffsetMul = targetOffsetMul,
			onActionFailed = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onFailed", null);
			},
			onActionAborted = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onAborted", null);
			},
			onActionCompleted = () => {
				resetCurrentNpcAction ();
				callback.Invoke ("onComplete", null);
			}
		};
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete", "onAborted", "onFailed")]
	public void jump(float distance,  LEBCallMethod.MessageCallback callback){
		NpcActionJump action = new NpcActionJump (){distance = distance};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.Action,  0);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete")]
	public void wait(float time,  LEBCallMethod.MessageCallback callback){
		NpcActionWait action = new NpcActionWait () {timeout = time};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.Action,  0);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onChargeEnd", "onTargetHit")]
	public void charge(float acceleration, float damageFactor, bool useCallbackOnHit, float force, string perksToApply, string damageType, float warningTime, float postActionWait,  LEBCallMethod.MessageCallback callback){
		freeMovement = false;
		Vector3 direction = target.getDirection (0);
		NpcActionCharge action = new NpcActionCharge (){
			direction = direction.normalized, 
			distanceSquared = direction.sqrMagnitude, 
			acceleration = acceleration,
			useCallbackEffect = useCallbackOnHit,
			force = force,
			damage = Mathf.RoundToInt( damageFactor*enemyPower ),
			perksToApply = perksToApply,
			damageType = damageType,
			warningTime = warningTime,
			hitTags = DamageDealer.friendOrFoeTagTranslator(connector.gameUnit, "OPPOSITE"),
			onChargeEnded = () => {
				callback.Invoke("onChargeEnd", null);
			},
			onChargeHit = () => {
				callback.Invoke("onTargetHit", null);
			}
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.WarnedAction,  postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void hitMostWounded(float radius, float damageFactor, int stunPower, string onHitPerks, string tagsToHit, string element, float warningTime, float postActionWait,  LEBCallMethod.MessageCallback callback){
		// Candidates at full health are skipped. Among the others, the one missing the most health
		// wins, and ties keep the earlier candidate; if all are at full health, the main target
		// stays null.
		NpcActionSingleTargetHit.SetMainTarget setTarget = delegate(CharacterController validTarget, ref CharacterController currentMainTarget) {
			if (validTarget.missingHealthPoints != 0) {                
				if (currentMainTarget == null || validTarget.missingHealthPoints > currentMainTarget.missingHealthPoints) {
					currentMainTarget = validTarget;
				}
			}
		};
		NpcActionSingleTargetHit action = new NpcActionSingleTargetHit (){
			setTargetByCriteria = setTarget,
			radius = radius,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, tagsToHit),
			element =  element,
			warningTime = warningTime
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction,  postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null,  "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void sphereEffect(float radius, float damageFactor, int stunPower, string onHitPerks, string tagsToHit, string element, float warningTime, float postActionWait,  LEBCallMethod.MessageCallback callback){
		// A radius hit around the NPC; damage uses the same damageFactor times enemyPower rounding
		// as the other attacks.
		CharacterActionSphereEffect action = new CharacterActionSphereEffect (){
			radius = radius,
			impactPower =  Mathf.RoundToInt(damageFactor * enemyPower),
			stunPower = stunPower,
			onHitPerks = onHitPerks,
			hitTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, tagsToHit),
			element = element,
			warningTime = warningTime
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction,  postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void fireMeteor(bool centerOnSelf, float targetingRadius, string hittableTags, string meteorBulletName,  float meteorDamageFactor, int meteorStun, string meteorPerks,   string meteorFilling, string element, float warningTime, float postActionWait,  string countAsChildGroup, LEBCallMethod.MessageCallback callback){
		Vector3 rainCenter;
		if (centerOnSelf) {
			rainCenter = transform.position;
		} else {
			rainCenter = target.getTarget (0);
		} 
		NpcActionCallMeteor action = new NpcActionCallMeteor () {
			rainCenter = rainCenter,
			rainTargetRadius = targetingRadius,
			hittableTags = DamageDealer.friendOrFoeTagTranslator (connector.gameUnit, hittableTags),
			meteorBulletName = meteorBulletName,
			meteorDamage = Mathf.RoundToInt (meteorDamageFactor * enemyPower),
			meteorStun = meteorStun,
			meteorPerks = meteorPerks,
			trueDealer = this,
			onMeteorSpawned = delegate(DroppedBulletBehaviour bullet){
				bullet.onDeathLootTable = meteorFilling;
				bullet.bulletElement = element;
			},
			element = element,
			warningTime = warningTime,
			addChildToGroup = countAsChildGroup
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction,  postActionWait);
		startNpcAction (action);
	}

	//UTILIZZARE DOPO CHE SI SIA COMMUTATO TEMPORANEAMENTE UN OGGETTO
	[LogicEngineMethod(null,  "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void useHandheldItem(float warningTime, float postActionWait,LEBCallMethod.MessageCallback callback){
		// Without a handheld item handler, the current action is reset and onAborted is answered
		// at once. Otherwise the handler is cast to CharacterActionAnimated, so it must be one;
		// its warningTime is overwritten on every use.
		if (handheldItemActionHandler == null) {
			resetCurrentNpcAction ();
			callback.Invoke ("onAborted", null);
			return;
		}
		CharacterActionAnimated action = (CharacterActionAnimated)handheldItemActionHandler;
		action.warningTime = warningTime;
		setupNpcActionLogicOutcome (handheldItemActionHandler, callback, NpcStandardActionOutcomeTypes.AnimatedAction,  postActionWait);
		startNpcAction (handheldItemActionHandler);
	}

	[LogicEngineMethod(null, "onComplete")]
	public void showWarning([LEStringOptions("attack","eat","aggro")]string type, float postActionWait,  LEBCallMethod.MessageCallback callback){

		string color;
		switch (type) {
		case "attack":
			color = "Yellow";
			break;
		case "eat":
			color = "Red";
			break;
		case "aggro":
			color = "White";
			break;
		default:
			color = "White";
			break;

		}
		showWarning (color);

		postActionWaitEasing =  Easing.easeFloat (0, 1f, postActionWait, EasingType.Linear,  "NpcLogics_Pausable", RenderTimerType.UnityUpdate ).setOnEasingComplete ((es) => {
			callback.Invoke ("onComplete", null);
		});
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void spawnItem( string lootPreset, int spawnCount,  float postActionWait, string countAsChildrenGroup, LEBCallMethod.MessageCallback callback ){
		CharacterActionSpawnItems action = new CharacterActionSpawnItems () {
			addChildrenToGroup = countAsChildrenGroup,
			spawnCount = spawnCount,
			lootPreset = lootPreset
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction, postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void deployItem( string itemName, int spawnCount,  float postActionWait, string countAsChildrenGroup,  LEBCallMethod.MessageCallback callback ){
		CharacterActionDeployItem action = new CharacterActionDeployItem () {
			addChildrenToGroup = countAsChildrenGroup,
			spawnCount = spawnCount,
			itemName = itemName
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction, postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete","onAborted","onFailed", "onWarningEnd", "onAnimatedActivation")]
	public void spawnNpcPack(string lootPreset,  float postActionWait, string countAsChildrenGroup, LEBCallMethod.MessageCallback callback){
		CharacterActionSpawnNpcPack action = new CharacterActionSpawnNpcPack () {
			addChildrenToGroup = countAsChildrenGroup,
			spawnPreset = lootPreset
		};
		setupNpcActionLogicOutcome (action, callback, NpcStandardActionOutcomeTypes.AnimatedAction, postActionWait);
		startNpcAction (action);
	}

	[LogicEngineMethod(null, "onComplete")]
	public void loadThrowable(string gameunitTags, LEBCallMethod.MessageCallback callback){
		GUSet gusetElement = GameUnitCategorizer.getSetByTier (tier, gameunitTags.Split (','), setsExtractMode.AND);
		loadThrowableObject (gusetElement.extractRandomElement().id, ()=>{
			callback.Invoke("onComplete", null);
		} );
	}

	[LogicEngineMethod(null, "onComplete")]
	public void shootThrowable(LEBCallMethod.MessageCallback callback){
		throwObject ();
		onThrowStarted = () => {
			callback.Invoke("onComplete", null);
		};
	}

	/// <summary>
	/// Without a held object it returns early and any pending onThrowStarted stays set. The
	/// distance is adjusted for the direction of the throw vector before throwMe receives it.
	/// </summary>
	public override void startThrow (){
		if (pickedObject == null) {
			return;
		}

		var objectController = pickedObject.GetComponent<ObjectController> ();
		pickedObject = null;

		var throwVector = aimedSpot - transform.position;
		lastThrowDistance = ThrowGizmoBehaviour.getAnisotropicLength (lastThrowDistance, throwVector);

		objectController.throwMe (throwVector, lastThrowDistance, this); 

		if (onThrowStarted != null) {
			onThrowStarted ();
			onThrowStarted = null;
		}
	}

	/// <summary>
	/// The aim point is fixed 10 units straight ahead, so throw distance comes from that 10-unit
	/// span plus throwDistanceBonus. stopTime pauses the NPC for throwStopTime.
	/// </summary>
	public override void throwObject (){
		aimedSpot = transform.position + transform.forward*10;
		lastThrowDistance = ThrowBehaviour.getThrowDistance (
			ThrowBehaviour.getLerpedThrowDistance (Vector3.Distance (transform.position, aimedSpot ), throwDistanceBonus), throwDistanceBonus);
		EvilAudioManager.Self.PlaySFX3D ("3DSOUND", "lancio", transform, EvilAudioManager.LoopType.NoLoop);
		animatorSetTrigger ("throw");
		stopTime = throwStopTime;
	}

	/// <summary>
	/// Visibility is whether the XZ position lies inside the tile map quadtree clip area.
	/// Off-screen NPCs get their connector disabled, which makes _Update return right after
	/// base._Update, and their liquid contact effect hidden.
	/// </summary>
	protected override void _alwaysUpdate (){
		base._alwaysUpdate ();
		if (TileMap3dManager.Self == null) {
			return;
		}

		if (fogOfWar) {
			return;
		}

		if (!connector) {
			return;
		}

		Rect clipArea = TileMap3dManager.Self.quadtree.getClipArea ();

		visible = clipArea.Contains (new Vector2 (transform.position.x, transform.position.z));
			
		if (!disableVisibleCheck) {
			if (visible) {
				if(currentLiquidContactEffect != null && !currentLiquidContactEffect.activeSelf){
					currentLiquidContactEffect.SetActive(true);
				}

				if(!connector.enabled){
					connector.enabled = true;
				}
			} 
			else {
				if(currentLiquidContactEffect != null && currentLiquidContactEffect.activeSelf){
					currentLiquidContactEffect.SetActive(false);
				}

				if(connector.enabled){
					connector.enabled = false;
				}
			}
		}else{
			visible = true;
		}
	}

	/// <summary>
	/// Removal is deferred to the frame after loot and death effects, and this early return skips
	/// even base._Update on that frame.
	/// </summary>
	protected override void _Update (){
		if (flaggedForRemoval) {
			flaggedForRemoval = false;
			if (connector != null) { 
				SceneManager.Self.RemoveGameUnit (connector.gameUnit, false);
			}
			return;
		}

		base._Update ();

		// A disabled connector, for example off-screen, skips all NPC logic below.
		if (!connector.enabled) {
			return;
		}

		// Restarts the graph at AggroReset, falling back to InitState when startEngine returns
		// false.
		if (resumeLogicAsHitEnds && stopTime < 0) {
			resumeLogicAsHitEnds = false;
			if (!connector.startEngine ("AggroReset")) {
				connector.startEngine ("InitState");
			}
		}

		// On the first update after die(), pre-death effects run and preDeath is set. Later
		// updates finalize once deadReplaceDelay has elapsed: die at t=10 with a delay of 1.5
		// drops loot on the first update at t≥11.5. preDeathDenied finalizes on the first update
		// instead. deadStartTime = -1 stops this block from running again.
		if (dead && deadStartTime >=0 ) {
			if (preDeathDenied || (EvilTimer.timers [0].time - deadStartTime >= deadReplaceDelay) && preDeath) {
				deadStartTime = -1;

				// Moving the colliders to the debris layer takes the body out of character
				// collisions before removal.
				if(characterPrefab.characterCollider != null){
					characterPrefab.characterCollider.gameObject.layer = GameOptions.debrisLayer;
				}
				if (characterPrefab.wallModeCollider != null) {
					characterPrefab.wallModeCollider.gameObject.layer = GameOptions.debrisLayer;
				}

				LootSystem.rollAndDropLoot (connector);
				deathEffects(true);
				flaggedForRemoval = true;

			}else if(!preDeath){
				preDeath = true;
				preDeathEffects ();
			}
		}
		if (dead || !visible) {
			return;
		}

		// Flying NPCs skip the countdown, floor damage and bouncing. stunRecoveryDisabled freezes
		// the countdown but not floor damage or bouncing.
		if (stunned) {
			if (!flying) {
				if (!stunRecoveryDisabled) {
					// The stun amount falls by one unit per second of timer 0; once it is below
					// zero, the NPC recovers on its own through unstun(true).
					if (currentStunAmount < 0) {
						unstun (true);
						return;
					} else {
						currentStunAmount -= EvilTimer.timers [0].deltaTime;
					}
				}

				manageFloorDamage();

				// Remaining time is stun amount over recovery rate. With a 3 second estimate and
				// 1.5 remaining, the curve is evaluated at 0.5 and the interval lerps from
				// maxNpcBounceTimer toward minNpcBounceTime.
				float remainingStunTime = currentStunAmount / stunRecoveryPerSecond;
				if(remainingStunTime < GameOptions.Self.npcBounceAtRemainingTime || GameOptions.Self.npcBounceAtRemainingTime >= 0){
					bounceStunInterval = Mathf.Lerp(GameOptions.Self.maxNpcBounceTimer, GameOptions.Self.minNpcBounceTime, GameOptions.Self.npcBounceFunction.Evaluate(1 - (remainingStunTime/fullEstimatedStunTime)));
				}
				else{
					bounceStunInterval = GameOptions.Self.maxNpcBounceTimer;
				}
				// A new bounce starts only after the previous one reported completion and the
				// interval has passed since it began.
				if(canBounce && EvilTimer.timers[0].time - lastBounceTime > bounceStunInterval){
					scaleManager.bounceOnce (()=>{canBounce = true;});
					lastBounceTime = EvilTimer.timers[0].time;
					canBounce = false;
				}
			}

			// A stunned NPC skips actions, movement, drops and picked-object handling.
			return;
		}


		// Accumulated stun decays as a window: when the window runs out, the stored stun total
		// resets to zero.
		if (stunCumulativeTimeWindow > 0) {
			stunCumulativeTimeWindow -= EvilTimer.timers [0].deltaTime;
			if (stunCumulativeTimeWindow <= 0) {
				stunCumulativeAmount = 0;
			}
		}



		if (targetingBehaviour != null) {
			targetingBehaviour.updateTargeting ();
		}

		if (!overrideMovementController) {
			updateCharacterController ();
		}

		// An idle NPC with no pending wait and no dialog pause turns to face a target that has a
		// transform.
		if (currentNpcAction != null) {
			currentNpcAction.handleAction ();
		} else if (postActionWaitEasing == null && !GamePlayManager.dialogPauseActive && target.hasTargetTransform ()) {
			setDirectionToFaceTarget ();
		}

		manageSwim ( overrideMovementController  );

		// dirVector is cleared after each frame's movement, so an action must set it again every
		// frame.
		if (!overrideMovementController && objectController != null) {
			applyMovement (false);
			manageAnimations ();
			dirVector = Vector3.zero;
		}

		bulletDropUpdate ();
		decalDropUpdate ();
		managePickedObject();

		// floorTickTimeGap resets on any frame without floor damage, so floor ticks restart from
		// zero on the next contact.
		if(!managedFloorDamageThisFrame){
			floorTickTimeGap = 0;
		}
	}
		
	public void setDirectionToFaceTarget ()
	{
		setDirectionToFaceTarget (target.getTarget (0));
	}

	/// <summary>
	/// A dead NPC refuses to enter dialog. The abort handler is saved before resetCurrentNpcAction
	/// clears currentNpcAction, so the graph can be told at dialog end. dialogStopped also makes
	/// stunRecoveryPerSecond return 0.
	/// </summary>
	public override bool dialogStart (){
		if (dead) {
			return false;
		}
		base.dialogStart ();

		if (connector.logicGraph != null) {
			connector.logicGraph.pause ();
		}
		stopAllDroppings ();
		if (currentNpcAction != null) {
			dialogInterruptedActionCallback = currentNpcAction.onActionAborted;
		}
		resetCurrentNpcAction (); 
		dropObject (); 
		dialogStopped = true;
		return true;
	}

	/// <summary>
	/// The graph is resumed before the saved abort handler runs, so the "onAborted" it sends
	/// reaches a running graph. Clearing resumeLogicAsHitEnds discards any restart queued during
	/// the dialog.
	/// </summary>
	public override bool dialogEnd (){
		base.dialogEnd ();
		dialogStopped = false;

		if (connector.logicGraph != null) {
			connector.logicGraph.resume ();
		}

		if (dialogInterruptedActionCallback != null) {
			dialogInterruptedActionCallback ();
			dialogInterruptedActionCallback = null;
		}
		resumeLogicAsHitEnds = false;
		return true;
	}

	/// <summary>
	/// Refuses when dead, already stunned, or rejected by the base. The NPC becomes a pickable,
	/// non-trigger physics body with every rotation axis frozen. The stun amount is defaultStunTime
	/// ±0.5, so 3 gives 2.5 to 3.5.
	/// </summary>
	public override bool _stun (int stunPower){
		if (dead || stunned) {
			return false;
		}

		if (!base._stun (stunPower)) {
			return false;
		}

		if (targetingBehaviour != null) {
			targetingBehaviour._clearTarget (true);
		}
		recovering = false;

		if (connector.logicGraph != null) {
			connector.logicGraph.reset ();
		}

		stopAllDroppings ();
		resetCurrentNpcAction ();

		rigidbody.isKinematic =  false;


		characterPrefab.characterCollider.gameObject.layer = GameOptions.pickableLayer;
		characterPrefab.characterCollider.isTrigger = false;

		currentStunAmount = GameOptions.Self.defaultStunTime + UnityEngine.Random.Range (-0.5f, 0.5f);
		// At one unit per second, the estimate equals the stun amount itself.
		fullEstimatedStunTime =currentStunAmount/stunRecoveryPerSecond;
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
		stunned = true;
		characterPrefab.StunEffect.SetActive (true);

		animatorSetBool ("swim", false);
		_isCharacterSwimming = false;

		dropObject ();
		fall ();

		animatorSetBool ("stunned", true);

		return true;
	}

	/// <summary>
	/// Only acts on a stunned, living NPC. Self-recovery applies the "enraged" perk through a
	/// zero-damage logic hit that can land on a stunned target and cannot be dodged. If the NPC is
	/// being carried, its picker drops it first.
	/// </summary>
	public override void _unstun (bool selfRecovered){
		if (dead || !stunned) {
			return;
		}


		if (selfRecovered) {
			DamageDealer.dealGenericDamage (damageReceiver, 0, 0,"enraged", string.Empty, 
				this, DamageDealerTypes.Logic, DamageDealer.HitFlags.NoHitAnimation |  DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned );
			EvilAudioManager.Self.PlaySFX3D ("3DSOUND", "enrage", transform, EvilAudioManager.LoopType.NoLoop);
		}

		characterPrefab.StunEffect.SetActive (false);

		animatorSetBool ("stunned", false);

		if (objectController.myPicker != null) {
			objectController.myPicker.dropObject ();
		}

		transform.rotation = Quaternion.identity;
		// Replaces the stun's rotation freezes with X and Y position freezes before the body turns
		// kinematic again.
		GetComponent<Rigidbody>().constraints  = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
		animatorSetTrigger("recover");
		stunned = false;
		GetComponent<Rigidbody>().isKinematic =  true;

		characterPrefab.characterCollider.isTrigger = true;
		recovering = true;

		characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
		// -1 keeps the stun countdown negative until the next stun sets a fresh amount.
		currentStunAmount = -1;

		// Restarts the graph at UnstunState, falling back to InitState.
		if (!connector.startEngine ("UnstunState")) {
			connector.startEngine ("InitState");
		}
	}

	public override void die ( CharacterController trueDealer, bool denyPreDeath  = false) {
		// The flag is stored before the dead check, so a second call with denyPreDeath true lets
		// an NPC that is already dying skip the remaining wait.
		preDeathDenied = denyPreDeath;
		if (dead) {
			return;
		}

		if (objectController.myPicker != null) {
			objectController.myPicker.dropObject ();
		}

		if (guiBar != null) {
			GameGui.Self.clearLifeBar (guiBar);
		}

		stopAllDroppings ();
		recovering = false;
		// The base receives a null dealer and no pre-death denial; this class handles pre-death
		// itself in _Update.
		base.die (null, false);

		if (connector.logicGraph != null) {
			connector.logicGraph.reset ();
		}

		// Boss encounter and graph defeat notifications run after the graph reset and before the
		// current action is reset.
		if(bossEncounterBehaviour != null){
			bossEncounterBehaviour.onDefeat ();
		}

		if (defeatCallback != null) {
			defeatCallback.Invoke ("onDefeat", null);
		}
			
		resetCurrentNpcAction ();

		dead = true;
		deadStartTime = EvilTimer.time(0);
		if(characterPrefab.StunEffect){
			characterPrefab.StunEffect.SetActive (false);
		}
		animatorSetBool ("swim", false);
		_isCharacterSwimming = false;
		dropObject ();

		// A stunned NPC already fell in _stun, so only an unstunned one falls here.
		if(!stunned){
			fall();
		}

		animatorSetBool ("dead", true);

	}

	[LogicEngineMethod(typeof(void), "onDefeat")]
	public void defeatEvent(LEBCallMethod.MessageCallback _defeatCallback){
		defeatCallback = _defeatCallback;
	}

	void OnDisable() {
		// Clears the walk flag only when the animator is initialized and has a controller
		// assigned.
		if (anim != null && anim.isInitialized) {
			if (anim.runtimeAnimatorController != null) {
				animatorSetBool ("walk", false);	
			}
		}
	}

	/// <summary>
	/// Contacts are forwarded to the running action and ignored while idle.
	/// </summary>
	protected override void onBodyContactWithCharacter(CharacterController contact){
		if (currentNpcAction == null) {
			return;
		}
		currentNpcAction.onCharacterContact (contact);
	}
}
