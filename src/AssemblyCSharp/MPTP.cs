/*
 * Holds minimum and maximum bounds for monster and treasure points. The two-argument constructor
 * copies the monster range into the treasure range, so (20, 80) gives both ranges 20–80.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using UnityEngine;

public class MPTP
{
  public int minMP = 10;
  public int minTP = 10;
  public int maxMP = 100;
  public int maxTP = 100;

  public MPTP(int minMonsterPoint, int maxMonsterPoint, int minTreasurePoint, int maxTreasurePoint)
  {
    this.minMP = minMonsterPoint;
    this.maxMP = maxMonsterPoint;
    this.minTP = minTreasurePoint;
    this.maxTP = maxTreasurePoint;
  }

  public MPTP(int minMonsterPoint, int maxMonsterPoint)
  {
    this.minMP = minMonsterPoint;
    this.maxMP = maxMonsterPoint;
    this.minTP = minMonsterPoint;
    this.maxTP = maxMonsterPoint;
  }
}
