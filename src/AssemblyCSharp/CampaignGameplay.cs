/*
 * Runs a campaign level in which all players share one pool of lives. The constructor sizes the
 * pool from the current difficulty, or makes it endless when livesPerPlayer is -1. Each update
 * picks the first living playing player as leader, respawns dead players after a delay at the cost
 * of one life each, and returns to the world map once every active player is dead and no lives
 * remain. Map position and per-character save data are read and written through the profile
 * savegame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using System.Linq;

public class CampaignGameplay : BelsalorGameplay
{
  private GameGui gui = null;

  public CampaignGameplay()
  {
    BelsalorGameplay._self = this;
    // -1 is the easy preset's livesPerPlayer; with endlessLives set, the game-over check in update
    // can never pass.
    if (GameDifficulty.currentDifficulty.livesPerPlayer == -1)
    {
      Gameplay.endlessLives = true;
      Gameplay._lives = 99;
    }
    else
      Gameplay._lives = this.startingCampaignLives;
  }

  public static CampaignGameplay Self
  {
    get
    {
      return BelsalorGameplay._self as CampaignGameplay;
    }
  }

  public int startingCampaignLives
  {
    get
    {
      // For example, with defaultChallengeLives at 3, two players and livesPerPlayer at 2, the
      // pool starts at 3 + 2*2 = 7.
      return GameOptions.Self.defaultChallengeLives + this.getPlayersNumber() * GameDifficulty.currentDifficulty.livesPerPlayer;
    }
  }

  public override int minPlayerNumber()
  {
    return 1;
  }

  public override string[] getLevelList()
  {
    return null;
  }

  public override void update()
  {
    base.update();
    if (!this.gameStarted)
      return;
    // The leader is recomputed every frame as the first living playing player in enumeration
    // order. If all are dead, leadingPlayer stays null and lastLeaderPosition keeps its last
    // value.
    this.leadingPlayer = new int?();
    foreach (KeyValuePair<int, GamePlayManager.PlayerEntity> activeGamePlayer in GamePlayManager.Self.activeGamePlayers)
    {
      if (activeGamePlayer.Value.playerRewiredInput.isPlaying)
      {
        if (!this.leadingPlayer.HasValue && !activeGamePlayer.Value.playerController.isDead())
        {
          this.leadingPlayer = new int?(activeGamePlayer.Key);
          this.lastLeaderPosition = activeGamePlayer.Value.playerController.transform.position;
        }
      }
    }
    // The count is compared with every active player, not only the playing ones; lives is then
    // clamped to 0.
    if (this.deadPlayers.Count == GamePlayManager.Self.activeGamePlayers.Count && Gameplay.lives <= 0 && !Gameplay.endlessLives)
    {
      this.gameOver();
      this.deadPlayers.Clear();
      Gameplay.lives = 0;
    }
    else
    {
      bool noneRespawned = false;
      while (!noneRespawned)
      {
        noneRespawned = true;
        int index = 0;
        while (index < this.deadPlayers.Count)
        {
          BelsalorGameplay.DeadPlayer deadPlayer = this.deadPlayers[index];
          // Each successful respawn spends one life. With 1 life left and two players past their
          // delay, only the first queued player comes back.
          if (Gameplay.lives > 0 && EvilTimer.time() > deadPlayer.deathTime + respawnTimeDelay && deadPlayer.playerController.respawn(true, false))
          {
            this.deadPlayers.RemoveAt(index);
            --Gameplay.lives;
            noneRespawned = false;
            break;
          }
          ++index;
        }
      }
    }
  }

  private void gameOver()
  {
    EvilGameManager.Self.gameStates.changeToState("WorldMap");
  }

  /// <summary>
  /// Campaign deaths change no score; the player is only queued for respawn.
  /// </summary>
  public override void playerDead(
    PlayerController player,
    CharacterController trueDealer)
  {
    this.deadPlayers.Add(new BelsalorGameplay.DeadPlayer()
    {
      playerController = player,
      deathTime = EvilTimer.time()
    });
  }

  public override void onPreInitGame()
  {
    base.onPreInitGame();
  }

  public override void onInitGame()
  {
    EvilAudioManager.Self.currentMusicName = string.Empty;
    this.gui = GameGui.create(0.0f, () => {});
    this.instantiatePlayerPrefabs(false);
    Easing.easeNextFrame("GameCamera", es => CameraController.Self.SetImmediatePosToTarget());
    this.gameStarted = true;
    base.onInitGame();
  }

  public override void onEndGame()
  {
    base.onEndGame();
    // The GUI is destroyed after the base end logic has run, and only if onInitGame created it.
    if (this.gui == null)
      return;
    this.gui.destroy();
  }

  public override string getMapPosition()
  {
    return TorletraProfileSavegame.getCampaignPosition();
  }

  public override void setMapPosition(string position)
  {
    TorletraProfileSavegame.setCampaignPosition(position);
  }

  public override GameUnitEditorSavedata getPlayerFromSavegame(string character)
  {
    return TorletraProfileSavegame.getCampaignPlayersSavedata(character);
  }
}
