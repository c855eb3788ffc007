/*
 * Tracks which player slots are playing and which device each one owns, moving input devices
 * between those slots and the system player. It also runs a reference-counted global pause and
 * keeps the current gameplay's scene loaded and updated. Device joins go through
 * assignControllerToPlayer and leaves through deassignPlayerController; both only queue changes,
 * which manageControlsAssignments applies at the start of the next Update. Pausing freezes
 * registered rigidbodies and animators, the first timer, looping sounds and the pausable logic
 * groups, and dialog pauses share those logic groups. Start must run initPlayersEntities before
 * resetAllControllersToSystem, and initializeGamePlay sets the Gameplay that Update drives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Rewired;

public class GamePlayManager : MonoBehaviour {
	/// <summary>
	/// Counts devices that were paired to a player when they disconnected and have not come back
	/// yet; the reconnect screen stays up while this is above zero.
	/// </summary>
	private int disconnectedControllers=0;
	/// <summary>
	/// Number of outstanding manageExternalPauses(true) calls; the game unpauses only when it
	/// returns to zero.
	/// </summary>
	private int externalPausesCounter=0;
	public static bool dialogPauseActive=false;
	public static bool loading=false;
	private static bool _gamePaused=false;
	public static bool playerListIsDirty=true;
	
	[HideInInspector]
	public Dictionary<int, PlayerEntity> activeGamePlayers = new Dictionary<int, PlayerEntity>();
	[HideInInspector]
	private List<PlayerEntity> _playingPlayers;
	
	/// <summary>
	/// Cached list of slots whose input player is playing. It is rebuilt only when
	/// playerListIsDirty is true, so a change to isPlaying shows up here only after that flag is
	/// set again.
	/// </summary>
	public List<PlayerEntity> playingPlayers {
		get{
			if(playerListIsDirty){
				playerListIsDirty=false;
				_playingPlayers=new List<PlayerEntity>();
				foreach(PlayerEntity pe in activeGamePlayers.Values){
					if(pe.playerRewiredInput.isPlaying){
						_playingPlayers.Add(pe);
					}
				}
			}
			return _playingPlayers;
		}
	}
	public class PlayerEntity{
		public PlayerController playerController;		
		public Player playerRewiredInput;
		public string selectedCharacter;
		public ControllerType controllerType;
		public int controllerId;
		public int vibrationMotorsCount;
		
		/// <summary>
		/// Per-player layout name; when nothing is stored, the getter returns the shared default
		/// layout kept in PlayerPrefs.
		/// </summary>
		private string _currentControllerLayout;
		public string currentControllerLayout{
			get{
				if(_currentControllerLayout.IsNullOrEmpty()){
					return GamePlayManager.Self.defaultControllerLayout;
				}else{
					return _currentControllerLayout;
				}
			}
			// Assigning a layout applies it at once by swapping this player's "Default" maps for
			// the named layout of its current controller type.
			set{				
				_currentControllerLayout=value;
				GamePlayManager.Self.switchControllerLayout(this,_currentControllerLayout);
			}
		}
	}
	/// <summary>
	/// Maps the enabled state each controller map had before the console disabled input, so turning
	/// input back on restores it exactly.
	/// </summary>
	private Dictionary<ControllerMap,bool> savedControllerMaps = new Dictionary<ControllerMap,bool>();
	public static List<CharacterController> charsToStopInDialogs=new List<CharacterController>();
	

	// Turn on or off the rewired controls when we turn on/off the editor console
	public void toggleRewiredControls(bool disabled) {		
		if(disabled) {
			// Emptied first because Dictionary.Add would throw on a map already recorded by an
			// earlier disable.
			savedControllerMaps.Clear();

			// Turn off all the rewired controls
			foreach (Player player in ReInput.players.AllPlayers) {
				foreach(ControllerMap controllerMap in player.controllers.maps.GetAllMaps()) {
					savedControllerMaps.Add(controllerMap, controllerMap.enabled);
					controllerMap.enabled = false;
				}
			}

		} else { // turn on the rewired controls
			foreach( KeyValuePair<ControllerMap, bool> controllerAndState in savedControllerMaps ) {
				controllerAndState.Key.enabled = controllerAndState.Value;
			}
		}
	}

	public Player systemPlayer;
	
	public int levelEarnedBiscuits;

	/// <summary>
	/// Pending device hand-overs keyed by player slot. They are applied by
	/// manageControlsAssignments on the next Update, and a second assignment queued for the same
	/// slot before then would throw on the duplicate key.
	/// </summary>
	Dictionary<int, List<Controller>> controllersToAssignThisFrame = new Dictionary<int, List<Controller>>();
	List<Controller> controllersToDeassignThisFrame = new List<Controller>();

	// called first
	void Awake() {
		// Subscribe to these events
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnect;
		ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

		// Subscribe for when the rewired controls are turned on/off with the editor console
		Console.onConsoleToggled += toggleRewiredControls;
	}

	private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
		CatalogManager.conversionTablesAreDirty=true;
		// Conversion tables are flagged dirty for any device change, even for device types that
		// are ignored below.
		Controller c = ReInput.controllers.GetController(args.controllerType, args.controllerId);
		Debug.Log("Connected controller "+c.type.ToString()+" with ID: " + c.id+" and hardware name: "+c.hardwareName);
		if(c.type!=ControllerType.Joystick && c.type!=ControllerType.Keyboard){//not an expected device
			return;
		}
		// Returns true only when the device was still paired to a slot; in every other case the
		// device goes to the system player and the pause counters are left alone.
		if(Self.controllerIsReConnected(c)){
			disconnectedControllers--;			
			// Only when the last missing device is back do the screen and the external pause go
			// away; for example, two devices lost give a count of 2, and the first reconnect
			// leaves it at 1 and the game still paused.
			if(disconnectedControllers==0){
				GameOptions.Self.reconnectControllerScreen.SetActive(false);
				manageExternalPauses(false);
			}
		}
	}

	public void manageExternalPauses(bool addPause){ // Manage pausing to reconnect the controllers
		// Read before the counter changes, so the pause side effects run only on the 0 to 1 and 1
		// to 0 transitions.
		bool wasPaused=externalPausesCounter!=0;
		if(addPause){
			// Vibration is cut on each external pause request, even one nested inside an existing
			// pause; keyboard users are skipped because they have no joystick to stop.
			foreach( GamePlayManager.PlayerEntity pe in playingPlayers){
				if(pe.playerController.isUsingKeyboard) continue;
				pe.playerController.currentVibration=0f;
				for(int i=0;i<pe.vibrationMotorsCount;i++){   	        	
					pe.playerRewiredInput.controllers.Joysticks[0].SetVibration(i, 0f, false);
				}
			}
			externalPausesCounter++;
			if(!wasPaused){
				gamePaused=true;
				toggleRewiredControls(true);
				EvilAudioManager.Self.masterMixer.SetFloat("GlobalVolume", -80f);//Mute master channel
			}
		}else{
			externalPausesCounter--;
			// Extra releases are clamped to zero so one unmatched call cannot leave the counter
			// negative and block later pauses.
			if(externalPausesCounter<0){
				Debug.LogError("Pause coutner below zero");
				externalPausesCounter=0;
			}
			if(externalPausesCounter==0 && wasPaused){
				gamePaused=false;
				toggleRewiredControls(false);
				EvilAudioManager.Self.masterMixer.SetFloat("GlobalVolume", 0f);
			}
		}
	}

	private void OnControllerDisconnect(ControllerStatusChangedEventArgs args) {
		CatalogManager.conversionTablesAreDirty=true;
		
	}
	private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
		// Handled before the disconnect so the controller can still be looked up and matched to
		// its player slot.
		Controller controller = ReInput.controllers.GetController(args.controllerType, args.controllerId);
		Debug.Log("Disconnected controller with ID " + controller.id+" and "+controller.type+" type");
		int playerID=getControllerPairID(controller);
		if(playerID!=-1){
			// The screen and the single external pause are added only for the first paired device
			// lost; further losses just raise the count.
			if(disconnectedControllers==0){
				GameOptions.Self.reconnectControllerScreen.SetActive(true);
				manageExternalPauses(true);
			}
			disconnectedControllers++;
		}
	}

	public static void resetPauses(){
		GamePlayManager.dialogPause(false);
	}

	public static bool gamePaused{
		get{
			return _gamePaused;
		}
		set{
			// Setting the current value again does nothing, so the pause and resume passes never
			// run twice in a row and saved velocities or speeds are not overwritten by frozen
			// values.
			if(value==_gamePaused) return;
			_gamePaused=value;
			EvilAudioManager.Self.loopingSoundsPaused=value;
			if(_gamePaused){
				if(BelsalorGameplay.Self!=null){
					BelsalorGameplay.Self.saveAndCollect(false);
				}
				EvilTimer.timers[0].scale=0f;
				// Registered objects destroyed by Unity compare equal to null and are skipped, but
				// their entries stay in the dictionaries.
				foreach(Rigidbody rig in rigidbodies.Keys){
					if(rig!=null) rigidbodies[rig].pause();
				}
				foreach(Animator anim in animators.Keys){
					if(anim!=null) animators[anim].pause();
				}				
			}else{
				EvilTimer.timers[0].scale=1f;
				foreach(Rigidbody rig in rigidbodies.Keys){
					if(rig!=null) rigidbodies[rig].resume();
				}
				foreach(Animator anim in animators.Keys){
					if(anim!=null) animators[anim].resume();
				}
			}
			manageLogicPausing();
		}
	}

	/// <summary>
	/// Freezes a rigidbody by making it kinematic and gives back its velocities on resume.
	/// </summary>
	private class RigidbodyManager{
		private Rigidbody rigidbody;
		private bool kinematic;
		private Vector3 velocity;
		private Vector3 angularVelocity; 

		public RigidbodyManager(Rigidbody rig){
			rigidbody=rig;
		}

		public void pause(){
			if(rigidbody==null) return;
			// A body that was already kinematic is flagged so resume leaves it kinematic instead
			// of releasing it.
			if(rigidbody.isKinematic){
				kinematic=true;
				return;
			}
			kinematic=false;
			velocity=rigidbody.velocity;
			angularVelocity=rigidbody.angularVelocity;
			rigidbody.isKinematic=true;
		}
		public void resume(){
			if(rigidbody==null) return;
			if(kinematic){
				return;
			}
			rigidbody.isKinematic=false;
			rigidbody.velocity=velocity;
			rigidbody.angularVelocity=angularVelocity;
		}
	}
	/// <summary>
	/// Freezes an animator by setting its speed to zero and restores the speed it had before on
	/// resume.
	/// </summary>
	private class AnimatorManager{
		private Animator animator;
		private float speed;

		public AnimatorManager(Animator anim){
			animator=anim;
		}
		
		public void pause(){
			if(animator==null) return;
			speed=animator.speed;
			animator.speed=0f;
		}
		public void resume(){
			if(animator==null) return;
			animator.speed=speed;
		}
	}
	private static Dictionary<Rigidbody,RigidbodyManager> rigidbodies=new Dictionary<Rigidbody, RigidbodyManager>();
	private static Dictionary<Animator,AnimatorManager> animators=new Dictionary<Animator,AnimatorManager>();

	/// <summary>
	/// Dialog pause stops only the listed characters and the pausable logic groups, and hides the
	/// whole GUI; the global game pause is left untouched.
	/// </summary>
	public static void dialogPause(bool enable){
		if(dialogPauseActive==enable) return;
		GameGui.toggleWholeGui(!enable);
		dialogPauseActive=enable;
		if(enable){
			foreach(CharacterController charController in charsToStopInDialogs){
				charController.dialogStart();
			}
			manageLogicPausing();
		}else{
			foreach(CharacterController charController in charsToStopInDialogs){
				charController.dialogEnd();
			}
			manageLogicPausing();
		}	
	}
	/// <summary>
	/// Logic groups stop under either kind of pause, but the "dialogs" group stops only under the
	/// game pause, so a running dialog keeps animating while everything else waits on it.
	/// </summary>
	private static void manageLogicPausing(){
		if(dialogPauseActive || _gamePaused){
			EasingManager.pauseGroup("LEBLogics_Pausable");
			EasingManager.pauseGroup("NpcLogics_Pausable");
		}else{
			EasingManager.playGroup("LEBLogics_Pausable");
			EasingManager.playGroup("NpcLogics_Pausable");
		}
		if(_gamePaused){
			EasingManager.pauseGroup("dialogs");
		}else{
			EasingManager.playGroup("dialogs");
		}
	}
	/// <summary>
	/// A body registered while the game is paused is frozen at once unless ignorePause is set, so
	/// it matches objects that were already registered.
	/// </summary>
	public static void registerRigidbody(Rigidbody rig, bool ignorePause){
		if(rig==null) return;
		if(!rigidbodies.ContainsKey(rig)){
			RigidbodyManager manager=new RigidbodyManager(rig);
			if(gamePaused && !ignorePause){
				manager.pause();
			}
			rigidbodies.Add(rig,manager);
		}
	}
	public static void unregisterRigidbody(Rigidbody rig){
		if(rig==null) return;
		if(rigidbodies.ContainsKey(rig)){
			rigidbodies.Remove(rig);			
		}
	}
	/// <summary>
	/// Same as registerRigidbody but with no opt-out: animators registered during a pause are
	/// always frozen straight away.
	/// </summary>
	public static void registerAnimator(Animator anim){
		if(anim==null) return;
		if(!animators.ContainsKey(anim)){
			AnimatorManager manager=new AnimatorManager(anim);
			if(gamePaused){
				manager.pause();
			}
			animators.Add(anim,manager);
		}
	}
	public static void unregisterAnimator(Animator anim){
		if(anim==null) return;
		if(animators.ContainsKey(anim)){
			animators.Remove(anim);			
		}
	}
	/// <summary>
	/// Creates one entity per configured slot, keyed 0 to numberOfPlayers-1, with controllerType
	/// Custom and controllerId -1 marking "no device". A second call would throw on the duplicate
	/// keys.
	/// </summary>
	public void initPlayersEntities() {
		systemPlayer = ReInput.players.SystemPlayer;
		for(int i=0;i<GameOptions.Self.numberOfPlayers;i++){
			PlayerEntity thePlayer=new PlayerEntity();
			thePlayer.playerRewiredInput=ReInput.players.GetPlayer(i);
			thePlayer.playerRewiredInput.isPlaying=false;
			thePlayer.controllerType=ControllerType.Custom;
			thePlayer.controllerId=-1;
			thePlayer.vibrationMotorsCount=0;
			activeGamePlayers.Add(i,thePlayer);
		}
	}
	/// <summary>
	/// Returns to the state where no slot plays: every player's maps are disabled, and all
	/// joysticks, the mouse and the keyboard "Default" maps belong to the system player.
	/// </summary>
	public void resetAllControllersToSystem() {		
		foreach(PlayerEntity pe in activeGamePlayers.Values){
			pe.playerRewiredInput.controllers.maps.SetAllMapsEnabled(false);
			pe.playerRewiredInput.controllers.hasMouse=false;
			pe.playerRewiredInput.isPlaying=false;
			pe.controllerType=ControllerType.Custom;
			pe.vibrationMotorsCount=0;
			pe.controllerId=-1;
		}

		foreach(Joystick j in ReInput.controllers.Joysticks){
			systemPlayer.controllers.AddController(j,true);	   
		}
		systemPlayer.controllers.hasMouse=true;
		systemPlayer.controllers.maps.SetMapsEnabled(true,ControllerType.Keyboard,"Default");
	}

	/// <summary>
	/// Lowest slot index that is not playing, or -1 when every slot is taken.
	/// </summary>
	public int getFirstFreePlayer(){
		for(int i=0;i<GameOptions.Self.numberOfPlayers;i++){
			if(!activeGamePlayers[i].playerRewiredInput.isPlaying){
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Matches on both type and id, because a keyboard and a joystick can share an id number.
	/// Pre-disconnect does not clear a slot's id, so a device that was unplugged still matches its
	/// old slot and can be handed back on reconnect.
	/// </summary>
	public int getControllerPairID(Controller _controller){
		for(int i=0;i<GameOptions.Self.numberOfPlayers;i++){
			if(activeGamePlayers[i].controllerId!=-1){
				if(activeGamePlayers[i].controllerType==_controller.type && activeGamePlayers[i].controllerId==_controller.id){
					return i;
				}
			}
		}
		return -1;
	}

	public int tryToAddNewPlayer(Controller _controller){
		int playerID=getFirstFreePlayer();
		if(playerID==-1){
			Debug.Log("Player join failed: no free player slot found");
			return -1;
		}
		activeGamePlayers[playerID].playerRewiredInput.isPlaying=true;
		activeGamePlayers[playerID].controllerType=_controller.type;
		activeGamePlayers[playerID].controllerId=_controller.id;
		// Motor count is stored only for joysticks that report vibration support;
		// manageExternalPauses loops up to this count.
		if(_controller.type==ControllerType.Joystick && ((Joystick)_controller).supportsVibration){
			activeGamePlayers[playerID].vibrationMotorsCount=((Joystick)_controller).vibrationMotorCount;
		}else{
			activeGamePlayers[playerID].vibrationMotorsCount=0;
		}
		assignControllerToPlayer(_controller,playerID);
		return playerID;
	}

	public void assignControllerToPlayer(Controller _c, int _playerid){
        switch (_c.type) {
            case ControllerType.Joystick:
				// The joystick leaves the system player at once, but it only joins the player when
				// the queue is processed on the next Update.
				systemPlayer.controllers.RemoveController(_c);
            	Debug.Log("Linked player with ID "+_playerid+" to joystick with ID" + _c.id+". Frame "+Time.frameCount);
				controllersToAssignThisFrame.Add(_playerid,new List<Controller>{_c});
				break;

			case ControllerType.Keyboard:
				// The system player's keyboard maps and mouse are switched off now, and both
				// devices are queued for the player, so the keyboard and the mouse always move
				// together.
				systemPlayer.controllers.maps.SetMapsEnabled(false,ControllerType.Keyboard,"Default");
				Debug.Log("Linked player with ID "+_playerid+" to keyboard. Frame "+Time.frameCount);
				systemPlayer.controllers.hasMouse=false;
				controllersToAssignThisFrame.Add(_playerid,new List<Controller>{_c,ReInput.controllers.Mouse});
				break;
		}
	}

	public void deassignPlayerController(int _playerToDeassignId){
		// Only the player's most recently used device is released; with no input yet it is null
		// and the slot stays assigned.
		Controller lastController=activeGamePlayers[_playerToDeassignId].playerRewiredInput.controllers.GetLastActiveController();
		if(lastController!=null){
	        switch (lastController.type) {
	            case ControllerType.Joystick:
	            	activeGamePlayers[_playerToDeassignId].playerRewiredInput.controllers.RemoveController(lastController);
	            	Debug.Log("Unlinked player with ID "+_playerToDeassignId+" and returned controller with ID "+ lastController.id+" to system. Frame "+Time.frameCount);
					break;
	            
				case ControllerType.Keyboard:
				case ControllerType.Mouse:
					activeGamePlayers[_playerToDeassignId].playerRewiredInput.controllers.maps.SetAllMapsEnabled(false);
					Debug.Log("Unlinked player with ID "+_playerToDeassignId+" and returned keyboard to system. Frame "+Time.frameCount);
					activeGamePlayers[_playerToDeassignId].playerRewiredInput.controllers.hasMouse=false;
					// The partner of a keyboard or mouse is queued too (mouse for keyboard,
					// keyboard for mouse) so that both return to the system player together.
					controllersToDeassignThisFrame.Add(lastController.type == ControllerType.Mouse ? (Controller)ReInput.controllers.Keyboard : ReInput.controllers.Mouse);
					break;
	            
				default:
					Debug.Log("Unable to unlink player number "+_playerToDeassignId+": custom controller detected. Frame "+Time.frameCount);
					break;
		    }
	    	// The released device is queued even in the custom case, and the slot is reset to the
	    	// same "no device" markers that initPlayersEntities uses.
	    	controllersToDeassignThisFrame.Add(lastController);
			activeGamePlayers[_playerToDeassignId].playerController=null;
			activeGamePlayers[_playerToDeassignId].playerRewiredInput.isPlaying=false;
			activeGamePlayers[_playerToDeassignId].controllerType=ControllerType.Custom;
			activeGamePlayers[_playerToDeassignId].controllerId=-1;
			activeGamePlayers[_playerToDeassignId].vibrationMotorsCount=0;
			activeGamePlayers[_playerToDeassignId].playerRewiredInput.controllers.ClearAllControllers();
		}else{
			Debug.Log("Unable to unlink player number "+_playerToDeassignId+": last controller is null");
		}
	}

	public int getFreePlayerSlotsNumber(){
		// Uses the cached playingPlayers list, so it is only as current as the last rebuild of
		// that list.
		return GameOptions.Self.numberOfPlayers-playingPlayers.Count;
	}

	public int getPlayerNumber(PlayerController pc){
		foreach(KeyValuePair<int,PlayerEntity> kvp in activeGamePlayers){
			if(kvp.Value.playerController==pc){
				return kvp.Key;
			}
		}
		return -1;
	}

	/// <summary>
	/// On a match the slot is filled again exactly as tryToAddNewPlayer does, but the slot index
	/// comes from the old pairing instead of the first free slot.
	/// </summary>
	public bool controllerIsReConnected(Controller _c){
		int playerID=getControllerPairID(_c);
	   	if(playerID!=-1){
    		Debug.Log("Found player number "+playerID+" to whom reconnect controller with ID "+_c.id+" and type "+_c.type);
        	activeGamePlayers[playerID].playerRewiredInput.isPlaying=true;
			activeGamePlayers[playerID].controllerType=_c.type;
			activeGamePlayers[playerID].controllerId=_c.id;
			if(_c.type==ControllerType.Joystick && ((Joystick)_c).supportsVibration){
				activeGamePlayers[playerID].vibrationMotorsCount=((Joystick)_c).vibrationMotorCount;
			}else{
				activeGamePlayers[playerID].vibrationMotorsCount=0;
			}
    		assignControllerToPlayer(_c,playerID);
    		return true;
		}else{
		   	Debug.Log("Connected controller with ID "+_c.id+" and type "+_c.type+" did not belong to any player, adding to system");
   			systemPlayer.controllers.AddController(_c,true);
		   	return false;
	   	}
	}
	
	// called second
	void Start(){
		initPlayersEntities();
		resetAllControllersToSystem();
	}
	/// <summary>
	/// Each queued slot has all of its maps disabled before the new devices are added, so maps from
	/// an earlier device do not stay active.
	/// </summary>
	private void manageControlsAssignments(){
		foreach(KeyValuePair<int,List<Controller>> controllerEntry in controllersToAssignThisFrame){
			activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.maps.SetAllMapsEnabled(false);
			foreach(Controller c in controllerEntry.Value){
				switch(c.type){
					case ControllerType.Joystick : 
						activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.AddController(c,true);
						// Joysticks are enabled with the shared default layout, not the per-player
						// layout held in the entity.
						activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.maps.SetMapsEnabled(true,c.type,"Default",defaultControllerLayout);
						break;
					case ControllerType.Mouse :
						activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.hasMouse=true;
						activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.maps.SetMapsEnabled(true,c.type,"Default");
						break;
					case ControllerType.Keyboard : 
						activeGamePlayers[controllerEntry.Key].playerRewiredInput.controllers.maps.SetMapsEnabled(true,c.type,"Default");
						break;
				}
				Debug.Log("Link executed. Frame "+Time.frameCount+" Controller: "+c.type);
			}
		}
		controllersToAssignThisFrame.Clear();

    	foreach(Controller c in controllersToDeassignThisFrame){
			Debug.Log("Unlink executed. Frame "+Time.frameCount+" Controller: "+c.type);
			switch(c.type){
				case ControllerType.Joystick : 
					systemPlayer.controllers.AddController(c,true);
					break;
				case ControllerType.Mouse :
					systemPlayer.controllers.hasMouse=true;
					break;
			}
		// Runs for every returned device type, re-enabling the system player's "Default" maps for
		// that type; for the keyboard this is the only step needed.
		systemPlayer.controllers.maps.SetMapsEnabled(true,c.type,"Default");			
		}
		controllersToDeassignThisFrame.Clear();		
	}

	public void Update () {
		// Runs before the pause check so device hand-overs still complete while the game is
		// paused, for example on the reconnect screen.
		manageControlsAssignments();
		// A focus loss reported during loading is replayed here once loading has ended.
		if(manageDelayedFocusLoss && !loading){
			onFocus(false);
			manageDelayedFocusLoss=false;
		}
		if(gamePaused){
			return;
		}
		if(gameplay!=null){
			gameplay.update();
		}
	}
	
	void OnApplicationFocus(bool focusStatus){
		if(loading){
			// During loading only the last focus event counts: losing focus sets the flag and
			// regaining it clears it.
			manageDelayedFocusLoss=!focusStatus;
		}else{
			onFocus(focusStatus);
		}
	}
	

	public void onFocus(bool focus){
		if(Application.isEditor){
			return;
		}
	}

	public string defaultControllerLayout{
		get{
			// Stored in PlayerPrefs with "Default" as the fallback, and saved at once on every
			// change.
			return PlayerPrefs.GetString("DefaultControllerLayout","Default");
		}
		set{
			PlayerPrefs.SetString("DefaultControllerLayout",value);
			PlayerPrefs.Save();
		}
	}

	public void switchControllerLayout(PlayerEntity playerEntity, string layoutName){
		// The "Default" maps of the player's controller type are disabled first, so the named
		// layout is the only one left active.
		playerEntity.playerRewiredInput.controllers.maps.SetMapsEnabled(false,playerEntity.controllerType,"Default");
		playerEntity.playerRewiredInput.controllers.maps.SetMapsEnabled(true,playerEntity.controllerType,"Default",layoutName);
	}

	public Gameplay getGameplay(){ 
		return gameplay;
	}
	
	public string[] playerSpawns=new string[4];
	public string nextSpawnPointCode=string.Empty;
	
	protected static GamePlayManager _self;
	
	public static GamePlayManager Self
    {
        get
        {
            // Found in the scene on first access and cached from then on.
            if (_self == null)
            {
                _self = FindObjectOfType(typeof(GamePlayManager)) as GamePlayManager;
            }
            return _self;
        }
    }
	public delegate void OnInitComplete();//kind of callback definition

	public void initializeGamePlay(Gameplay _gameplay, OnInitComplete onInitComplete=null){
		gameplay=_gameplay;
		initGame(onInitComplete);
	}
	public void initGame(OnInitComplete onInitComplete = null) {
		// Any pause left from an earlier session is released before the new scene starts loading.
		gamePaused=false;
		
		for(int i=0;i<playerSpawns.Length;i++){
			// Spawn codes are built from the pending prefix; with a prefix "A", the four slots
			// become "APlayerStart1" to "APlayerStart4".
			playerSpawns[i]=nextSpawnPointCode+"PlayerStart"+(i+1).ToString();
		}

		levelEarnedBiscuits=0;
		
		loading=true;
		SceneManager.Create();
		// The network session is created only when none exists yet; a server starts listening and
		// any other mode connects to one.
		if(gameplay!=null && gameplay.networkMode!=NetworkGame.Mode.none && NetworkGame.Self==null){
			NetworkGame.create();
			if(gameplay.networkMode==NetworkGame.Mode.server) NetworkGame.Self.startServer(); else NetworkGame.Self.connectToServer();
		}
		onPreInitGame();
		string scene=string.Empty;
		if(gameplay!=null){
			scene=gameplay.getScene();
		}
		// A null gameplay leaves the scene empty, which takes the error branch before networkMode
		// is read.
		if(!string.IsNullOrEmpty(scene)){
			// Clients skip loading the scene and only run the callback and prepooling.
			if(gameplay.networkMode != NetworkGame.Mode.client) {
				SceneManager.Self.LoadAdditive("Scenes/"+scene+".scene",null,null, 0.01f, delegate(float progress){//Load Level/Menu scene
					LoadingGui.Self.setProgress(progress);
				},delegate{			
					// IF, we are in the editor, then grab the name of the level we are in for the filename
					if (EditorGui.Self != null) {
						EditorGui.filename = Path.GetFileName(scene);
					} else { // Otherwise, game scene setup: need to execute on lateupdate for every object to be initialized so we delay these operations to next frame
						// Two nested next-frame waits give every loaded object time to initialise
						// before onInitGame runs, logic resumes and the callback fires.
						Easing.easeNextFrame("GameplayManager",delegate(Easing es){
							Easing.easeNextFrame("GameplayManager",delegate(Easing _es){						
								Self.onInitGame();
								SceneManager.Self.resumeLogic();
								if(onInitComplete!=null){
									onInitComplete();
								}
								PrepoolManager.Self.prepool();
							},RenderTimerType.UnityUpdate);
						},RenderTimerType.UnityUpdate);
					}
				});
			}else{
				if(onInitComplete!=null){
					onInitComplete();
				}
				PrepoolManager.Self.prepool();
			}
		}else{
			Debug.LogError("Unable to find level or level scene, check level names for consistency with level group");
		}
		GameOptions.Self.menuCamera.gameObject.SetActive(false);
		MouseManager.Self.HideCursor();
	}
	
	public void onPreInitGame(){
		// Cleared before gameplay pre-initialisation so characters from the previous scene are not
		// told about dialogs in the new one.
		charsToStopInDialogs.Clear();
		if(gameplay!=null){
			gameplay.onPreInitGame();
		}
	}
	public void onInitGame(){
		if(gameplay!=null){
			gameplay.onInitGame();
		}
	}

	public void endGame(){
		if(GameDialog.currentDialog!=null){
			GameDialog.currentDialog.destroy();
		}
	}
	public GUISkin editorSkin;
	
	public void enableEditor(){		
		EditorGui egi=gameObject.AddComponent<EditorGui>();
		egi.editorGuiSkin=editorSkin;	
	}
	
	/// <summary>
	/// Ends any open dialog, shows the cursor, frees the scene and drops the gameplay, so Update
	/// stops driving it.
	/// </summary>
	public void tearDownGame() {
        endGame();		
		MouseManager.Self.ShowCursor();
		SceneManager.Self.freeScene();
		gameplay=null;
	}

	private Gameplay gameplay;
	
	private bool manageDelayedFocusLoss;

	private static SceneManager.OnLoadProgress rq;
}

/// <summary>
/// Base for game modes: GamePlayManager calls update once per unpaused frame, onPreInitGame before
/// the scene loads and onInitGame after it has settled.
/// </summary>
public abstract class Gameplay{
	public NetworkGame.Mode networkMode;
	public bool gameStarted;	
	protected static int _lives=-1;
	public static bool endlessLives;
	
	/// <summary>
	/// Lives are held between 0 and 99, for example 120 becomes 99 and -3 becomes 0. With
	/// endlessLives set, any assignment stores 99, and the initial -1 stays until the first
	/// assignment.
	/// </summary>
	public static int lives{
		get{
			return _lives;
		}
		set{
			if(endlessLives){
				_lives=99;
			}else{
				_lives=Mathf.Clamp(value,0,99);
			}
		}
	}
	public abstract void update();
	public abstract void onPreInitGame();
	public abstract void onInitGame();
	public virtual void onEndGame(){}
	public abstract string getScene();
	public abstract void playerDead(PlayerController player, CharacterController trueDealer);
	public abstract string[] getLevelList();
	public abstract int minPlayerNumber();
	public virtual void onFocus(bool focus){}
	public abstract void instantiatePlayerPrefabs(bool arenaMode=false);
}
