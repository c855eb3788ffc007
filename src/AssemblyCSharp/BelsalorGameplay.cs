/*
 * Holds the generation settings for one level: room and level counts, monster points, tileset,
 * room-type lists, starting and ending sequences, a preferred direction and named meteor rain
 * systems. The constructors fix the type, group and tier, and levelTier can be changed afterwards
 * only through setLevelTierForDebug. Each preferred-direction setter stores a direction together
 * with a coefficient.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

[Serializable]
public class LevelConfData
{
  public int roomsCount = 5;
  public int levelsCount = 1;
  public float monstersPoints = 200f;
  public float secondaryComplexity = 1f;
  public float secondaryLength = 2f;
  public string tileset = "volcano";
  public string signatureTagset = string.Empty;
  public string ambientSettings;
  public string scene;
  public string levelId;
  public string levelType;
  public string levelGroup;
  public Vector3 preferredDirection = Vector3.right;
  public string endingSequence = "boss,exit";
  public string startingSequence = "spawn";
  /// <summary>
  /// In each default room-type list the numbers after the colons add up to 1, for example
  /// 0.45+0.20+0.05+0.20+0.1.
  /// </summary>
  public string mainCourseRoomTypes = "normal:0.45,rest:0.20,shop:0.05,challenge:0.20,treasury:0.1";
  public string secondaryCourseRoomTypes = "normal:0.50,rest:0.10,challenge:0.40";
  public string secondaryCourseLastRoom = "treasury:0.5,shop:0.5";
  public Dictionary<string, MeteorRainSystem> startingMeteorSystems = new Dictionary<string, MeteorRainSystem>();
  public int preferredCoeficient;
  /// <summary>
  /// Left at 0 by the parameterless constructor.
  /// </summary>
  private int _levelTier;
  public int difficultyShift;
  public bool editorOnly;
  public RVI mainCourseLen;
  public RVI secondaryLen;
  public RVI secondaryNumber;
  public List<string> mainEndingSequence;
  public List<string> mainStartingSequence;

  public int levelTier
  {
    get
    {
      return this._levelTier;
    }
  }

  public void setLevelTierForDebug(int tier)
  {
    this._levelTier = tier;
  }

  public void registerMeteorSystem(
    string id,
    float minDelayBetweenDrops,
    float maxDelayBetweenDrops,
    string vectorBulletName,
    string dropPresetPayload)
  {
    // Dictionary.Add throws ArgumentException if a system with the same id is already registered.
    this.startingMeteorSystems.Add(id, new MeteorRainSystem(minDelayBetweenDrops, maxDelayBetweenDrops, vectorBulletName, dropPresetPayload));
  }

  public LevelConfData(string type, string group, int groupTier)
  {
    this.levelType = type;
    this.levelGroup = group;
    this._levelTier = groupTier;
  }

  /// <summary>
  /// Produces a "Generic" level with an empty group and tier 0.
  /// </summary>
  public LevelConfData()
  {
    this.levelType = "Generic";
    this.levelGroup = string.Empty;
  }

  public void setPreferredDirection_Up(int coef)
  {
    // Up and down are mapped onto the z axis (Vector3.forward), not Vector3.up, while left and
    // right use the x axis.
    this.preferredDirection = Vector3.forward;
    this.preferredCoeficient = coef;
  }

  public void setPreferredDirection_Down(int coef)
  {
    this.preferredDirection = -Vector3.forward;
    this.preferredCoeficient = coef;
  }

  public void setPreferredDirection_Left(int coef)
  {
    this.preferredDirection = Vector3.left;
    this.preferredCoeficient = coef;
  }

  public void setPreferredDirection_Right(int coef)
  {
    this.preferredDirection = Vector3.right;
    this.preferredCoeficient = coef;
  }
}
