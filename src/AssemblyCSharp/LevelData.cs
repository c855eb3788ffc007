/*
 * Pairs a level number and player save data with that level's generation settings.
 */
using System;

[Serializable]
public class LevelData
{
  public int levelNumber;
  public GameUnitEditorSavedata[] players;
  public LevelConfData levelConfiguration = new LevelConfData();
}
