/*
 * Drives the in-game HUD as a scene-wide singleton. Awake registers the instance in Self so that
 * static helpers such as addPerkIcon, toggleMinimap and toggleWholeGui can reach it, and those
 * helpers return early when no instance exists. Gameplay code calls enablePlayer to reveal a
 * player's panel. After that, Update polls GamePlayManager's active players every frame and pushes
 * their health, mana and death state into the panels, while also refreshing lives, salami, the
 * leader marker and the countdown. Arena and non-arena modes swap which widgets are visible in
 * Awake and Start, and OnDestroy destroys the tracked life bars and opening GUIs along with the
 * HUD.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/**
 * This component manages the GUI elements for the human characters, such as
 * the minimap, the life bars, the timer and the experience bar.
 */
public class GameGui : MonoBehaviour {

	public delegate void OnComplete();
	/// <summary>
	/// Inspector-wired widgets for one player panel. The array index is the player number used by
	/// every per-player method, and score holds the last target passed to setScore.
	/// </summary>
	[System.Serializable] public class Player {
		public Transform root;
		public UITexture icon;
		public UILabel scoreLabel;
		public PressButtonGui pressButton;
		public GameObject leadMarker;
		public PerkBarManager perkBarManager;
		public UISprite deadOverlay;
		public SuperchargedManeGui superchargedGui;
		public UIProgressBar healthBar;
		public UILabel healthLabel;

		public UIProgressBar manaBar;
		public UILabel manaLabel;

		[HideInInspector] public int score;
		[HideInInspector] public OpeningGui genericOpeningGui;
	}

	public NameReaderGui			nameReaderGui;
	public UILabel 		unspentPointsInfo;
	public GameGui.Player[] players;
	public UILabel 		timerLabel;
	public GameObject 	expBar; 
    
	public UITexture 	minimapTexture;
	public UITexture 	minimapAlertTexture;


	/// <summary>
	/// Life bars created by showLifeBar; entries whose objects were destroyed elsewhere are pruned
	/// in Update.
	/// </summary>
	private List<LifeBarGui> 	lifeBars 		= new List<LifeBarGui>();
	/// <summary>
	/// Fired once when the countdown reaches zero, then cleared so it is not called again.
	/// </summary>
	private OnComplete 			onComplete;

    public UILabel      livesLabel;

    public UILabel     salamiLabel;

    public GameObject livesIcon;
    public GameObject salamiIcon;

	/// <summary>
	/// Flashes the alert overlay between transparent and 30% alpha under the AlertFlash name, and
	/// only while the minimap itself is shown.
	/// </summary>
	public void activateMapAlert(){
		if( Self.minimapTexture.enabled ){
			UtilityMethods.flashToColor(minimapAlertTexture.gameObject, 
			                            new Color(1f, 1f, 1f, 0f), 
			                            new Color(1f, 1f, 1f, 0.3f), 
			                            6, 
			                            "AlertFlash",
			                            true);
		}
	}

	/// <summary>
	/// Last values pushed to each bar, so setHealth and setMana redraw only on change. Both arrays
	/// are sized for four players regardless of the players array length.
	/// </summary>
	private BarStatus[] healtBarsStatus 	= new BarStatus[4];
	private BarStatus[] manaBarsStatus 		= new BarStatus[4];



	/// <summary>
	/// Alpha is zero, so the label sits invisible in its warning hue whenever no flash is running.
	/// </summary>
	private static Color infoWarningColor 	= new Color(1, 0.9f, 0, 0);
	public  static Color fullHpColor 		= new Color (0.537f, 1, 0, 1);
	public  static Color emptyHpColor 		= new Color (1, 0, 0, 1);
	
	private struct BarStatus{
		public float value;
		public float max;
		public BarStatus(float _value, float _max){
			value 	= _value;
			max 	= _max;
		}
	}


	void toggleSuperchargedGui( int playerNumber, bool enabled ){
		players[playerNumber].superchargedGui.toggleSuperchargedMane(enabled);;
	}



	/// <summary>
	/// Entry point for perk code. Units without a PlayerController are ignored; otherwise the
	/// player number from GamePlayManager selects the perk bar that receives the icon.
	/// </summary>
	public static void addPerkIcon( RPGUnit targetCharacter , Perk perk ){
		if ( Self == null ){
			return;
		}
		if( targetCharacter.parentGameUnit.connector.GetComponent<PlayerController>() == null ){
			return;
		}
		int playerNumber = GamePlayManager.Self.getPlayerNumber( targetCharacter.parentGameUnit.connector.GetComponent<PlayerController>() );
		Self.players[ playerNumber ].perkBarManager.addedPerk( perk.perkIcons, perk );
	}
	
	/// <summary>
	/// Mirror of addPerkIcon, removing the perk's icons from the owning player's perk bar.
	/// </summary>
	public static void removePerkIcon( RPGUnit targetCharacter , Perk perk ){
        if (Self == null)
        {
            return;
        }
		if( targetCharacter.parentGameUnit.connector.GetComponent<PlayerController>() == null ){
			return;
		}
		int playerNumber = GamePlayManager.Self.getPlayerNumber( targetCharacter.parentGameUnit.connector.GetComponent<PlayerController>() );
		Self.players[ playerNumber ].perkBarManager.removedPerk( perk.perkIcons, perk );
	}

	#region t_singleton
	protected static GameGui _self;
	public static GameGui Self{
		get{
			return _self;
		}
	}
	/// <summary>
	/// Instantiates the Gui/GameGui prefab under the GUI root. startTime stays 0 here, so the
	/// countdown stays idle until startGame or setTimer is called.
	/// </summary>
	public static GameGui create( float gameTime, OnComplete onComplete){
		GameObject go = NGUITools.AddChild(GameOptions.Self.GuiRoot, (GameObject)Resources.Load("Gui/GameGui"));
		GameGui gui = go.GetComponent<GameGui>();
		gui.gameTime 	= gameTime;
		gui.onComplete 	= onComplete;
		return gui;
	}
	#endregion



	/// <summary>
	/// Opens the name reader for an active player. If the slot is not active, the callback runs
	/// immediately so the caller's flow continues without the reader.
	/// </summary>
	public void openNameReader( int playerNumber, NameReaderGui.Callback callback ){
		if( GamePlayManager.Self.activeGamePlayers.ContainsKey( playerNumber ) ){
			nameReaderGui.open( GamePlayManager.Self.activeGamePlayers[ playerNumber ].playerController, playerNumber, callback );
		}else{
			callback();
		}
	}
	private UIWidget myWidget;
	/// <summary>
	/// Registers the singleton and hides every player panel, press-button prompt and lead marker
	/// until enablePlayer reveals them. The easing arrays are sized here, so setScore depends on
	/// Awake having run.
	/// </summary>
	void Awake () {
		_self = this;	
		myWidget = GetComponent<UIWidget>();

		scoreEasigs 	= new Easing[ players.Length ];
		sliderEasings 	= new Easing[ players.Length ];
		for( int a = 0; a < players.Length; a ++ ){
			players[a].root.gameObject.SetActive( false );
			players[a].pressButton.gameObject.SetActive( false );
			players[a].leadMarker.SetActive(false);
		}
		if( ArenaGameplay.Self != null ){
			toggleMinimap( false );
		}else{
			// When the fourth player slot (key 3) is playing, the minimap anchors are pulled in to
			// 0.325 and 0.675 of the parent's height.
			if( GamePlayManager.Self.activeGamePlayers[3].playerRewiredInput.isPlaying ){
				minimapTexture.bottomAnchor.relative 	= 0.325f;
				minimapTexture.topAnchor.relative 		= 1 - 0.325f;
			}
			refreshMinimapState();
		}

	}

	/// <summary>
	/// Other systems use this to hide the minimap; refreshMinimapState and activateMapAlert only
	/// act while it is enabled.
	/// </summary>
	public static void toggleMinimap( bool enable ){
		if( Self == null ){
			return;
		}
		Self.minimapTexture.enabled = enable;
	}

	/// <summary>
	/// Hides the HUD by zeroing the root widget's alpha instead of deactivating it, so Update keeps
	/// running and the F1 toggle can bring the HUD back.
	/// </summary>
	public static void toggleWholeGui( bool enable ){
		if( Self == null ){
			return;
		}

		if( enable )
			Self.myWidget.alpha = 1;
		else
			Self.myWidget.alpha = 0;
	}
	
	/// <summary>
	/// Arena mode shows the timer and hides lives, salami and experience. Other modes do the
	/// reverse and fill the lives and salami labels at once.
	/// </summary>
	void Start () {
		unspentPointsInfo.text = CatalogManager.Self["UNSPENT_BELIEF_POINTS" + beliefInfoText.ToString()];
		timerLabel.text = string.Empty;

		if ( Minimap.Self != null ){
			Minimap.Self.linkToGameGui();
		}

		if( ArenaGameplay.Self != null ){
			livesLabel.gameObject.SetActive(false);
            salamiLabel.gameObject.SetActive(false);
            livesIcon.gameObject.SetActive(false);
            salamiIcon.gameObject.SetActive(false);
            timerLabel.gameObject.SetActive(true);
			expBar.SetActive(false);
		}else{
			timerLabel.gameObject.SetActive(false);
			livesLabel.gameObject.SetActive(true);
			salamiLabel.gameObject.SetActive(true);
			livesIcon.gameObject.SetActive(true);
			salamiIcon.gameObject.SetActive(true);
			expBar.SetActive(true);
			setLivesLabel();
            salamiLabel.text = PlayerController.globalSalami.ToString();
			
		}

		updateLevelingBar();

	}
	/// <summary>
	/// Endless lives show the [infinite] text instead of a count.
	/// </summary>
	private void setLivesLabel(){
		if( Gameplay.endlessLives ){
			livesLabel.text = "[infinite]";
		}else{
			livesLabel.text = Gameplay.lives.ToString();
		}
	}

	
	private float gameTime;
	private float startTime;
	private int sfxI;
	/// <summary>
	/// Marks the countdown's start on the first EvilTimer; Update measures elapsed time against
	/// this value.
	/// </summary>
	public void startGame(){
		startTime = EvilTimer.timers[0].time;
		sfxI = 5;
	}

	/// <summary>
	/// Restarts the countdown with a new duration and completion callback, replacing any pending
	/// callback.
	/// </summary>
	public void setTimer(float timer, OnComplete _onComplete){
		timerLabel.gameObject.SetActive(true);
		gameTime 	= timer;
		startTime	= EvilTimer.timers[0].time;
        onComplete	= _onComplete;
	}

	int beliefInfoText = 1;
	/// <summary>
	/// Alternates between the UNSPENT_BELIEF_POINTS1 and UNSPENT_BELIEF_POINTS2 catalog entries: 1
	/// becomes 2, and 2 wraps back to 1.
	/// </summary>
	void switchBeliefInfoText(){
		beliefInfoText++;
		if( beliefInfoText > 2 ) beliefInfoText = 1;
		unspentPointsInfo.text = CatalogManager.Self["UNSPENT_BELIEF_POINTS" + beliefInfoText.ToString()];
	}

	bool guiToggleState = true;
	void Update () {
		// F1 toggles the HUD, but not while the game or a dialog is paused.
		if( Input.GetKeyDown( KeyCode.F1 ) && !GamePlayManager.gamePaused && !GamePlayManager.dialogPauseActive ){
			guiToggleState = !guiToggleState;
			toggleWholeGui(guiToggleState);
		}
		if ( ChallengeGameplay.Self != null ){
			if( !unspentPointsInfo.gameObject.activeSelf ){
				unspentPointsInfo.gameObject.SetActive(true);
			}
			// While dog points are unspent, a flash is requested every frame. flashToColor may
			// return null, and only a returned easing gets the callback that swaps the text when
			// the flash ends.
			if( TorletraProfileSavegame.getUnspentDogPoints() > 0 ){
				Easing newEasing = UtilityMethods.flashToColor(unspentPointsInfo.gameObject, infoWarningColor, new Color(infoWarningColor.r, infoWarningColor.g, infoWarningColor.b, 1), 1, "GraceFlashing");
				if( newEasing != null )
					newEasing.setOnEasingComplete( (Easing es) => {
						switchBeliefInfoText();
					});
			}else{
				unspentPointsInfo.color = infoWarningColor;
			}
		}else{
			if( unspentPointsInfo.gameObject.activeSelf ){
				unspentPointsInfo.gameObject.SetActive(false);
			}
		}

		setLivesLabel();
        salamiLabel.text = PlayerController.globalSalami.ToString(); 
		// The lead markers are rewritten only when the leader changes. lastLead starts null, so a
		// null leader at start changes nothing.
		int? leadPlayer = BelsalorGameplay.Self.getLeaderPlayer();

		if( leadPlayer != lastLead ){
			lastLead = leadPlayer;
			
			for( int a = 0; a < players.Length; a ++ ){
				if( leadPlayer != null && leadPlayer.Value == a ){
					players[a].leadMarker.SetActive(true);
				}else{
					players[a].leadMarker.SetActive(false);
				}
			}
		}


		// Only slots whose input is playing are pushed to the panels, and the dictionary key
		// doubles as the index into players.
		foreach( KeyValuePair<int, GamePlayManager.PlayerEntity> kv in GamePlayManager.Self.activeGamePlayers ){
			if( !kv.Value.playerRewiredInput.isPlaying ){
				continue;
			}
			setMana( kv.Key, kv.Value.playerController.manaPoints, kv.Value.playerController.maxManaPoints );
			setHealth( kv.Key, kv.Value.playerController.healthPoints, kv.Value.playerController.maxHealthPoints );
			setDead( kv.Key, kv.Value.playerController.isDead() );
			updateDeadOverlayIcons( kv.Value.playerController, players[kv.Key].deadOverlay );

		}


		// The countdown runs only once startTime and gameTime are both positive. For example,
		// gameTime 125 with 10 seconds elapsed leaves 115, shown as 1:55. At -3 remaining, both
		// parts clamp to 0 and show 0:00, and onComplete fires once.
		if( startTime > 0 && gameTime > 0 ){
			float remainingTime = gameTime - ( EvilTimer.timers[0].time - startTime );

			int seconds = Mathf.Max(0, Mathf.FloorToInt (remainingTime % 60));
			int minutes = Mathf.Max(0, Mathf.FloorToInt (remainingTime / 60));
			timerLabel.text = minutes.ToString() + ":" + seconds.ToString("00");
			if( remainingTime <= 0 && onComplete != null){
				onComplete();
				onComplete = null;
			}
		}


		// Drops entries for destroyed life bars, stepping i back so the element shifted into slot
		// i is still checked.
		for (int i = 0; i < lifeBars.Count; i ++){
			if (lifeBars[i] == null){
				lifeBars.RemoveAt(i);
				i --;
			}
		}
	}
	
	/// <summary>
	/// Stops easings in the GameGui group before deactivating and destroying the object.
	/// </summary>
	public void destroy(){

		EasingManager.removeEasingGroup("GameGui");
		gameObject.SetActive(false);
		Destroy(gameObject);
    }

    public void toggleGui() {
        gameObject.SetActive(!gameObject.activeSelf);
    }

	/// <summary>
	/// Applies the saved minimap opacity to the material's _AlphaMUL value, but only while the
	/// minimap is enabled.
	/// </summary>
	public void refreshMinimapState(){
		if( Self.minimapTexture.enabled ){
			minimapTexture.material.SetFloat("_AlphaMUL", TorletraProfileSavegame.getMinimapOpacity() );
		}
	}

	#region t_lifebars
	/// <summary>
	/// Creates a life bar for an NPC and tracks it so OnDestroy can clean it up; clearLifeBar
	/// removes it from tracking.
	/// </summary>
	public LifeBarGui showLifeBar(NPCController controller, int initialDamage, bool smallBar = false){
		LifeBarGui newGui = LifeBarGui.create(controller, controller.characterPrefab.flyingNumbers, 20, initialDamage, smallBar);
		lifeBars.Add(newGui);
		return newGui;
	}
	#endregion

	/// <summary>
	/// With a single player, the opening bar is reset and marked as not being opened; otherwise it
	/// shows the given fill amount.
	/// </summary>
	public void updateOpeningInterface( PlayerController controller, float amount ){
		if( BelsalorGameplay.Self == null ){
			return;
		}
		
		int playerNumber = controller.playerNumber;
		if( BelsalorGameplay.Self.getPlayersNumber() == 1 ){
			players[playerNumber].genericOpeningGui.isBeingOpened 		= false;
			players[playerNumber].genericOpeningGui.fillBar.fillAmount 	= 0;
		}else{
			players[playerNumber].genericOpeningGui.fillBar.fillAmount = amount;
			players[playerNumber].genericOpeningGui.isBeingOpened 		= true;
		}
	}


    public UILabel expLevelLabel;
    public UILabel expPointsLabel;

    public UIProgressBar experienceBar;

    public Color expBaseColor;
    public Color expCappedColor;

    public UITexture levelUpFlame;
	#region t_levels
	/// <summary>
	/// Reads experience, level and the points needed for the next level from the save, then redraws
	/// without the level-up effects.
	/// </summary>
	public void updateLevelingBar(){
        updateLevelingBar(TorletraProfileSavegame.getExperiencePoints(),
        TorletraProfileSavegame.getExperienceLevel(),
        TorletraProfileSavegame.pointsForNextLevel,
        false);
	}

	/// <summary>
	/// On level-up, each living playing player gets the LevelUp effect, a negative damage hit of
	/// tier-0 maxHP plus one, and a mana refill; then the sound plays and the flame shows. Progress
	/// is currentExp over expToNextLevel, so 150 of 600 gives 0.25 and the label 150/600.
	/// </summary>
	public void updateLevelingBar( int currentExp, int currentLevel, int expToNextLevel, bool levelUp ){
		if( BelsalorGameplay.Self == null ){
			return;
		}

        if (levelUp)
        {
            foreach (GamePlayManager.PlayerEntity p in GamePlayManager.Self.playingPlayers )        
            {
                if (p.playerController.isDead() )
                {
                    continue;
                }

                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/LevelUp", p.playerController.transform.position, Quaternion.identity, null);

                DamageDealer.dealGenericDamage(p.playerController.damageReceiver, -(p.playerController.connector["StatsTier0"]["maxHP"].asInt + 1), 0, string.Empty, "true",
                p.playerController, DamageDealerTypes.Logic, DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned, 0);

                p.playerController.connector.gameUnit.refillPooledStatToMax("currentMana");
            }
            EvilAudioManager.Self.PlaySFX("GLOBAL", "LevelUp", EvilAudioManager.LoopType.NoLoop);
            levelUpFlame.gameObject.SetActive(true);
        }
        float progress = (float)currentExp / (float)expToNextLevel;

        expLevelLabel.text = currentLevel.ToString();

        // At the final level cap, the bar is forced full, shows MAX and returns before progress is
        // drawn. At the current cap, only the colour changes and progress is still shown.
        if (currentLevel == GameOptions.Self.finalMaxDogLevels)
        {
            experienceBar.value = 1f;
            expPointsLabel.text = "MAX";
             
            experienceBar.foregroundWidget.color = expCappedColor;
            return;
        }
        else
        {
            if (currentLevel == GameOptions.Self.currentMaxDogLevels)
            {
                experienceBar.foregroundWidget.color = expCappedColor;
            }
            else
            {
                experienceBar.foregroundWidget.color = expBaseColor;
            }
        }

        experienceBar.value = progress;
        expPointsLabel.text = currentExp + "/" + expToNextLevel;

	}
	#endregion


	#region t_scores
	/// <summary>
	/// Last leader index seen by Update, or null when there is no leader.
	/// </summary>
	int? lastLead;

	public void emptyLifeBar(LifeBarGui bar){
		bar.setBarEmpty();

	}
	
	/// <summary>
	/// Closes the bar's GUI and stops tracking it, unlike emptyLifeBar, which only empties it.
	/// </summary>
	public void clearLifeBar(LifeBarGui bar){
		bar.closeGui();
		lifeBars.Remove(bar);
	}

	
	/// <summary>
	/// Shows the player's panel with the character's head texture, binds the press-button prompt
	/// and creates the opening GUI that updateOpeningInterface drives. Score labels appear only in
	/// arena mode.
	/// </summary>
	public void enablePlayer(int player, PlayerController controller, Transform obj){
		players[player].root.gameObject.SetActive(true);
		players[player].icon.mainTexture 					= controller.GetComponent<CharacterPreset>().mainPreset.head;
		players[player].pressButton.player 					= controller;
		players[player].genericOpeningGui 					= OpeningGui.create( controller, controller.characterPrefab.flyingNumbers, "InventoryOpeningGui" );

		if( ArenaGameplay.Self != null ){
			players[player].scoreLabel.gameObject.SetActive(true);
		}
		
	}

	/// <summary>
	/// Respawn waits and negative lives show the time panel, positive lives show the got-lives
	/// panel, and zero lives show the no-lives panel.
	/// </summary>
	private static void updateDeadOverlayIcons( PlayerController player, UISprite sprite ){
		if( player.isInRespawnWaitRequence() ){
			sprite.spriteName = "dead_info_panel_time";
			return;
		}
		int currentGameLives = Gameplay.lives;
		if( currentGameLives < 0 ){
			sprite.spriteName = "dead_info_panel_time";
		}else if( currentGameLives > 0 ){
			sprite.spriteName = "dead_info_panel_gotLives";
		}else{
			sprite.spriteName = "dead_info_panel_noLives";
		}		
	}

	public void setPressButtonMode( int player, bool enabled ){
		players[player].pressButton.gameObject.SetActive(enabled);
	}

	public void triggerPressButton( int player ){
		players[player].pressButton.pressButton();
	}

	/// <summary>
	/// Lerps the red and green channels between the empty and full colours, then normalises the
	/// pair and scales it to length 1.2. At 0 this gives (1.2, 0); at 0.5 the lerp (0.77, 0.5)
	/// becomes about (1.01, 0.65).
	/// </summary>
	public static Color getHpBarColor( float healthValuePercentage ){
		
		Vector2 colorVec2 = Vector2.Lerp(new Vector2( emptyHpColor.r, emptyHpColor.g ), new Vector2( fullHpColor.r, fullHpColor.g), healthValuePercentage );
		colorVec2 = colorVec2.normalized*1.2f;

		return new Color( colorVec2.x, colorVec2.y, 0, 1 );
	}
	

	/// <summary>
	/// Redraws only when value or max differ from the cached status. For example, 30 of 120 sets
	/// the bar to 0.25, the colour from getHpBarColor(0.25) and the label 30/120.
	/// </summary>
	public void setHealth( int player, int value, int max ){
		if (healtBarsStatus[player].value != value || healtBarsStatus[player].max != max){
			healtBarsStatus[player].value 	= value;
			healtBarsStatus[player].max 	= max;
			float newValue = (float)value / (float)max;
			players[player].healthBar.value = newValue;
			
			players[player].healthBar.foregroundWidget.color = getHpBarColor( newValue );
			
			players[player].healthLabel.text = value + "/" + max;
		}

	}

	/// <summary>
	/// Uses the same change check as setHealth, but without a colour update.
	/// </summary>
	public void setMana( int player, int value, int max ){
		if (manaBarsStatus[player].value != value || manaBarsStatus[player].max != max){
			manaBarsStatus[player].value = value;
			manaBarsStatus[player].max = max;
			players[player].manaBar.value = (float)value / (float)max;
			players[player].manaLabel.text = value + "/" + max;

		}
	}

	public void setDead(int player, bool isDead){
		players[player].deadOverlay.enabled = isDead;
	}
	
	Easing[] scoreEasigs;
	Easing[] sliderEasings;
	/// <summary>
	/// Counts the label up from the stored score to the new one over one time unit, cancelling any
	/// running count first. The player and target travel in the easing's param so the callbacks
	/// write to the right label, and completion sets the exact target. score is updated at once, so
	/// a later call starts from this target.
	/// </summary>
	public void setScore(int player, int score){
		if (scoreEasigs[player] != null){
			scoreEasigs[player].clear();
		}
		scoreEasigs[player] = Easing.easeFloat((float)players[player].score, (float)score, 1, EasingType.Linear, RenderTimerType.UnityUpdate);
		scoreEasigs[player].param = new int[]{player, score};
		scoreEasigs[player].setOnEasingProgressFloat(	(Easing es, float val) => {
				if( players[((int[])es.param)[0]].scoreLabel != null ){
					players[((int[])es.param)[0]].scoreLabel.text = Mathf.RoundToInt( val ).ToString();
				}
		});
		scoreEasigs[player].setOnEasingComplete( 	(Easing es) =>
        {
			if( players[((int[])es.param)[0]].scoreLabel != null ){
				players[((int[])es.param)[0]].scoreLabel.text = ((int[])es.param)[1].ToString();
			}
		});
		players[player].score = score;

	}
	#endregion

	/// <summary>
	/// Destroys every opening GUI and tracked life bar along with the HUD.
	/// </summary>
	void OnDestroy(){
		for( int a = 0; a < players.Length; a ++ ){
			if (players[a].genericOpeningGui != null){
				Destroy(players[a].genericOpeningGui.gameObject);
			}
		}
		for (int i = 0; i < lifeBars.Count; i++){
			if (lifeBars[i] != null){
				Destroy(lifeBars[i].gameObject);
			}
		}
		lifeBars.Clear();
	}
}
