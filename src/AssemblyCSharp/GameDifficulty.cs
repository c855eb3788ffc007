/*
 * Defines four fixed difficulty presets and exposes the one chosen in the player profile. Each
 * preset holds lives per player, a damage multiplier, a loot weight modifier and a catalog key.
 * The name, description and details texts are looked up by that key, the latter two with "_DESC"
 * and "_DETAILS" appended, for example "DIFFICULTY_HARD_DESC". currentDifficulty indexes the table
 * with the saved index on every read, so a change to the profile takes effect right away.
 */
using UnityEngine;

public class GameDifficulty
{
  private int _difficultyIndex;
  private int _livesPerPlayer;
  private float _damageToPlayerMultiplier;
  private string _identifierString;
  private float _lootWeightModifier;
  /// <summary>
  /// Each _difficultyIndex equals its array position. CampaignGameplay treats livesPerPlayer -1 as
  /// endless lives, while 0 leaves only the default lives, with no extra lives per player.
  /// </summary>
  public static GameDifficulty[] difficulties = new GameDifficulty[4]
  {
    new GameDifficulty()
    {
      _difficultyIndex = 0,
      _livesPerPlayer = -1,
      _damageToPlayerMultiplier = 0.8f,
      _identifierString = "DIFFICULTY_EASY",
      _lootWeightModifier = -0.3f
    },
    new GameDifficulty()
    {
      _difficultyIndex = 1,
      _livesPerPlayer = 2,
      _damageToPlayerMultiplier = 1f,
      _identifierString = "DIFFICULTY_MEDIUM",
      _lootWeightModifier = 0.0f
    },
    new GameDifficulty()
    {
      _difficultyIndex = 2,
      _livesPerPlayer = 2,
      _damageToPlayerMultiplier = 1.1f,
      _identifierString = "DIFFICULTY_HARD",
      _lootWeightModifier = 0.1f
    },
    new GameDifficulty()
    {
      _difficultyIndex = 3,
      _livesPerPlayer = 0,
      _damageToPlayerMultiplier = 1.2f,
      _identifierString = "DIFFICULTY_SUPERHARD",
      _lootWeightModifier = 0.3f
    }
  };

  public int difficultyIndex
  {
    get
    {
      return this._difficultyIndex;
    }
  }

  public int livesPerPlayer
  {
    get
    {
      return this._livesPerPlayer;
    }
  }

  public float damageToPlayerMultiplier
  {
    get
    {
      return this._damageToPlayerMultiplier;
    }
  }

  public string identifierString
  {
    get
    {
      return this._identifierString;
    }
  }

  public float lootWeightModifier
  {
    get
    {
      return this._lootWeightModifier;
    }
  }

  public static string getDifficultyName(GameDifficulty difficulty)
  {
    return CatalogManager.Self[difficulty.identifierString];
  }

  public static string getDifficultyDescription(GameDifficulty difficulty)
  {
    return CatalogManager.Self[difficulty.identifierString + "_DESC"];
  }

  public static string getDifficultyDetails(GameDifficulty difficulty)
  {
    return CatalogManager.Self[difficulty.identifierString + "_DETAILS"];
  }

  public static GameDifficulty currentDifficulty
  {
    get
    {
      // There is no range check: a saved index outside 0–3 throws IndexOutOfRangeException.
      return GameDifficulty.difficulties[TorletraProfileSavegame.getCurrentDifficultyIndex()];
    }
  }

  public static string getCurrentDifficultyName()
  {
    return GameDifficulty.getDifficultyName(GameDifficulty.currentDifficulty);
  }

  public static string getCurrentDifficultyDescription()
  {
    return GameDifficulty.getDifficultyDescription(GameDifficulty.currentDifficulty);
  }
}
