/*
 * Drives the world map menu state. On entry it either builds the map GUI and plays the theme
 * music, or, when openLevel is set, goes straight into that level. Each frame, any playing player
 * can open the in-game menu or jump to team selection. startGame picks a gameplay class from the
 * level's type and switches to Game. The changingState flag blocks overlapping transitions: it is
 * set when a transition starts and cleared when the entry fade-in completes.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Rewired;

public class State_WorldMap : MenuState
{

  private WorldMapGui mapPrefab;
  /// <summary>
  /// openLevel, openLevelSpawnPoint and openLevelDepth are used once by onStateEnter and then
  /// reset.
  /// </summary>
  public static string openLevel = null;
  public static string openLevelSpawnPoint = string.Empty;
  public static int openLevelDepth = 0;
  /// <summary>
  /// Used once by createGUI and cleared afterwards, so the next entry falls back to the saved map
  /// position.
  /// </summary>
  public static string startingNode = string.Empty;
  public static string prefab = string.Empty;

  public override void update()
  {
    foreach (GamePlayManager.PlayerEntity activePlayer in GamePlayManager.Self.playingPlayers)
    {
      if (!changingState && activePlayer.playerRewiredInput.GetButtonDown("Open Menu"))
      {
        IngameMenuGui.create(delegate
        {
          if (GameGui.Self != null)
            GameGui.Self.destroy();
          back();
        }, delegate
        {
          if (GameGui.Self != null)
            GameGui.Self.destroy();
        }, activePlayer);
        // Stopping after the first press keeps two menus from opening in the same frame.
        break;
      }
      // Team selection is ignored while the in-game menu is open.
      if (IngameMenuGui.Self == null && activePlayer.playerRewiredInput.GetButtonDown("Menu Auxiliary"))
      {
        selectTeam();
      }
    }
  }

  private void selectTeam()
  {
    if (changingState)
      return;
    changingState = true;
    EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
    // After character selection the game returns to this map; backing out goes to PlayMenu.
    State_SelectCharacter.minimumPlayersInMode = State_Game.gameplay.minPlayerNumber();
    State_SelectCharacter.nextState = "WorldMap";
    State_SelectCharacter.onBackState = "PlayMenu";

    GamePlayManager.Self.resetAllControllersToSystem();
    goToState("SelectCharacter");
  }

  public void back()
  {
    if (changingState)
      return;
    changingState = true;
    GamePlayManager.Self.resetAllControllersToSystem();
    goToState("PlayMenu");
  }

  public void startGame(string level, string spawnPoint = "")
  {
    if (changingState)
      return;
    EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
    string levelType = TORLETRALevels.getLevelConfiguration(level, 0).levelType;
    GamePlayManager.Self.nextSpawnPointCode = spawnPoint;
    // A level type other than these three keeps whatever gameplay object State_Game.gameplay
    // already holds, and the level is then set on that object.
    switch (levelType)
    {
      case "Challenge":
        State_Game.gameplay = new ChallengeGameplay();
        break;
      case "Arena":
        State_Game.gameplay = new ArenaGameplay();
        break;
      case "Campaign":
        State_Game.gameplay = new CampaignGameplay();
        break;
    }
    this.changingState = true;
    State_Game.gameplay.level = level;
    this.goToState("Game");
  }

  public override void resetState()
  {
    // Input stays blocked from here until the fade-in in onStateEnter completes.
    this.changingState = true;
  }

  public override void onStateEnter()
  {
    EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime).setOnEasingComplete(es =>
    {
      this.changingState = false;
    });
    if (string.IsNullOrEmpty(State_WorldMap.openLevel))
    {
      this.createGUI();
      BlackCurtainManager.Self.reset();
      EvilAudioManager.Self.setListeningCamera(Camera.main);
      State_MainMenu.playThemeMusic();
    }
    else
    {
      // Cleared early so that startGame's changingState guard does not block the forced level
      // start.
      this.changingState = false;
      this.startGame(State_WorldMap.openLevel, State_WorldMap.openLevelSpawnPoint);
      if (State_Game.gameplay != null)
        State_Game.gameplay.activeLevel.levelNumber = State_WorldMap.openLevelDepth;
      State_WorldMap.openLevel = null;
      State_WorldMap.openLevelSpawnPoint = string.Empty;
      State_WorldMap.openLevelDepth = 0;
    }
  }

  public override void onStateExit()
  {
  }

  public override void onStateAdded()
  {
  }

  public void createGUI()
  {
    this.mapPrefab = WorldMapGui.create(level => this.startGame(level, string.Empty), () => this.selectTeam(), State_WorldMap.prefab);
    // Only when no starting node was given is the saved map position used, and it is dropped if no
    // WorldMapNode under the map has that id.
    if (State_WorldMap.startingNode == string.Empty)
    {
      State_WorldMap.startingNode = State_Game.gameplay.getMapPosition();
      bool nodeFound = false;
      foreach (WorldMapNode node in this.mapPrefab.transform.GetComponentsInChildren<WorldMapNode>())
      {
        if (node.id == State_WorldMap.startingNode)
        {
          nodeFound = true;
          break;
        }
      }
      if (!nodeFound)
        State_WorldMap.startingNode = string.Empty;
    }
    if (State_WorldMap.startingNode.IsNullOrEmpty())
      return;
    // If getNode finds nothing, the node with id "*" becomes current without being marked
    // selected.
    this.mapPrefab.currentNode = this.mapPrefab.getNode(State_WorldMap.startingNode);
    if (this.mapPrefab.currentNode != null)
      this.mapPrefab.currentNode.selected = true;
    else
      this.mapPrefab.currentNode = this.mapPrefab.getNode("*");
    // The chosen node is saved as the map position even when the "*" fallback was used.
    State_Game.gameplay.setMapPosition(State_WorldMap.startingNode);
    State_WorldMap.startingNode = string.Empty;
  }

  protected override void changeStateEnd()
  {
    // mapPrefab is null when entry went straight into a level without building the map.
    if (this.mapPrefab == null)
      return;
    this.mapPrefab.destroy();
  }
}
