/*
 * Runs a timed versus match in which players score by killing each other and are respawned after a
 * delay. The constructor makes this instance the shared gameplay and registers a console command
 * that forces the timeout. onInitGame zeroes the scores of playing players and starts a timer
 * whose callback only sets timeout. Each update respawns dead players and, once timed out, ends
 * the match as soon as one player strictly leads; until then it stays in sudden death.
 * addPlayerScore keeps leadingPlayer and the podio ranking in step with the scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;

public class ArenaGameplay : BelsalorGameplay
{
  /// <summary>
  /// Set once when time runs out on a tie and read only to log the change; play goes on until a
  /// score change gives leadingPlayer a value.
  /// </summary>
  private bool suddenDeath = false;
  private GameGui timerGui = null;
  private bool timeout = false;
  /// <summary>
  /// Set by arenaComplete; from then on update returns before base.update runs.
  /// </summary>
  private bool completed = false;

  /// <summary>
  /// Keyed by player number and rebuilt in onInitGame, so scores never carry over to a new match.
  /// </summary>
  public static Dictionary<int, int> scores;

  public ArenaGameplay()
  {
    BelsalorGameplay._self = this;
    Gameplay._lives = -1;
    this.onQuitState = "PlayMenu";
    // The command only flags the timeout; update then treats it like an expired timer.
    Console.registerCommand("suddendeath", (command, param, parArray) =>
    {
      if (ArenaGameplay.Self == null)
        return;
      this.timeout = true;
      Console.log("[00ff00]Done[-]");
    }, "Instantly sets arena to sudden death");
  }

  public static ArenaGameplay Self
  {
    get
    {
      return BelsalorGameplay._self as ArenaGameplay;
    }
  }

  public override int minPlayerNumber()
  {
    return 2;
  }

  public override string[] getLevelList()
  {
    List<string> stringList = new List<string>();
    foreach (string key in TORLETRALevels.levelGroupsByType["Arena"])
    {
      // A group is hidden outside the editor when the first level in it is marked editorOnly.
      if (!TORLETRALevels.levelGroups[key][0].editorOnly || Application.isEditor)
        stringList.Add(key);
    }
    return stringList.ToArray();
  }

  public override void update()
  {
    if (this.completed)
      return;
    base.update();
    if (this.gameStarted)
    {
      bool noneRespawned = false;
      // After each removal the scan restarts from index 0, because RemoveAt shifts later entries;
      // it stops after a full pass in which nobody respawns.
      while (!noneRespawned)
      {
        noneRespawned = true;
        int index = 0;
        while (index < this.deadPlayers.Count)
        {
          BelsalorGameplay.DeadPlayer deadPlayer = this.deadPlayers[index];
          // Short-circuiting means respawn is not called until the delay has passed; if respawn
          // returns false, the player stays queued and is retried on the next frame.
          if (EvilTimer.time() > deadPlayer.deathTime + respawnTimeDelay && deadPlayer.playerController.respawn(false, true))
          {
            this.deadPlayers.RemoveAt(index);
            noneRespawned = false;
            break;
          }
          ++index;
        }
      }
      if (this.timeout)
      {
        if (!this.leadingPlayer.HasValue)
        {
          if (!this.suddenDeath)
          {
            this.suddenDeath = true;
            Debug.Log("SUDDEN DEATH!");
          }
        }
        else
        {
          // Clearing the queue stops any further respawns once the results screen is up.
          this.arenaComplete();
          this.deadPlayers.Clear();
        }
      }
    }
  }

  public override void playerDead(
    PlayerController player,
    CharacterController trueDealer)
  {
    // A death with no dealer, and a self-kill, cost the victim one point. A kill by another player
    // gives the killer one point, and a dealer that is not a PlayerController changes no score.
    if (trueDealer == null)
    {
      this.addPlayerScore(player.playerNumber, -1);
    }
    else
    {
      PlayerController playerController = trueDealer as PlayerController;
      if (playerController != null)
      {
        if (player == playerController)
          this.addPlayerScore(playerController.playerNumber, -1);
        else
          this.addPlayerScore(playerController.playerNumber, 1);
      }
    }
    // Every death is queued for respawn, whether or not it changed a score.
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
    this.suddenDeath = false;
    SCMAchievementsManager._Self.registerArenaMatch();
    // gameStarted stays false during setup so that update skips respawns and timeout handling
    // until the flag is set again near the end of this method.
    this.gameStarted = false;
    this.timerGui = GameGui.create(120f, () => this.timeout = true);
    this.instantiatePlayerPrefabs(true);
    EvilAudioManager.Self.PlayMusic("ArenaMusic", true);
    // Only players whose input is playing get an entry, so calling addPlayerScore with any other
    // number throws KeyNotFoundException.
    ArenaGameplay.scores = new Dictionary<int, int>();
    foreach (KeyValuePair<int, GamePlayManager.PlayerEntity> activeGamePlayer in GamePlayManager.Self.activeGamePlayers)
    {
      if (activeGamePlayer.Value.playerRewiredInput.isPlaying)
        ArenaGameplay.scores.Add(activeGamePlayer.Key, 0);
    }
    this.leadingPlayer = new int?();
    // Sized to the number of playing players; addPlayerScore fills it in descending score order.
    this.podio = new string[GamePlayManager.Self.playingPlayers.Count];
    Easing.easeNextFrame("GameCamera", es => CameraController.Self.SetImmediatePosToTarget());
    GameGui.Self.startGame();
    this.gameStarted = true;
    base.onInitGame();
  }

  private string[] podio { get; set; }

  private void arenaComplete()
  {
    // Since gameStarted is cleared below, the results screen is created at most once.
    if (!this.gameStarted)
      return;
    this.completed = true;
    if (this.timerGui != null)
      this.timerGui.destroy();
    this.gameStarted = false;
    GamePlayManager.gamePaused = true;
    // The first callback returns to the main menu. The second builds a fresh ArenaGameplay on the
    // same level id and routes through character selection back to Game.
    ArenaCompleteGui.create(this.podio, () =>
    {
      this.nextState = "MainMenu";
      this.onEndGame();
    }, () =>
    {
      State_Game.gameplay = new ArenaGameplay();
      State_Game.gameplay.level = this.activeLevel.levelConfiguration.levelId;
      State_SelectCharacter.minimumPlayersInMode = State_Game.gameplay.minPlayerNumber();
      State_SelectCharacter.nextState = "Game";
      this.nextState = "SelectCharacter";
      this.onEndGame();
    });
  }

  public override void onEndGame()
  {
    GamePlayManager.Self.resetAllControllersToSystem();
    base.onEndGame();
  }

  public int getPlayerScore(int player)
  {
    return ArenaGameplay.scores[player];
  }

  public void addPlayerScore(int player, int score)
  {
    ArenaGameplay.scores[player] = ArenaGameplay.scores[player] + score;
    List<KeyValuePair<int, int>> list = Enumerable.ToList<KeyValuePair<int, int>>(ArenaGameplay.scores);
    // Sorts in descending order, so list[0] holds the top score. For example, {1:4, 2:3} makes
    // player 1 the leader, while {1:3, 2:3, 3:1} is a tie and clears leadingPlayer.
    list.Sort((x, y) => y.Value.CompareTo(x.Value));
    if (list[0].Value > list[1].Value)
    {
      Debug.Log("PLAYER " + list[0].Key + " HAS TAKEN THE LEAD!");
      this.leadingPlayer = new int?(list[0].Key);
    }
    else
    {
      Debug.Log("TIE!");
      this.leadingPlayer = new int?();
    }
    // Rewrites the podio in ranking order, using each player's selected character.
    for (int index = 0; index < list.Count; ++index)
      this.podio[index] = GamePlayManager.Self.activeGamePlayers[list[index].Key].selectedCharacter;
    // The score display is updated only when a GameGui exists.
    if (GameGui.Self != null)
      GameGui.Self.setScore(player, ArenaGameplay.scores[player]);
  }
}
