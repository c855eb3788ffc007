/*
 * Drops the named bullet at random visible points at random intervals. checkFireMeteor does
 * nothing until lastFireTime + currentDelay has passed. It then fires and draws a new delay
 * between min and max, or retries after 1 if no target was found. fireMeteor tries up to 20 sample
 * points, spawns the bullet above the chosen point and attaches the loot payload.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

public class MeteorRainSystem
{
  public float minDelayBetweenDrops;
  public float maxDelayBetweenDrops;
  public float currentDelay;
  public float lastFireTime;
  public string vectorBulletName;
  public string dropPresetPayload;

  public MeteorRainSystem(
    float _minDelayBetweenDrops,
    float _maxDelayBetweenDrops,
    string _vectorBulletName,
    string _dropPresetPayload)
  {
    this.minDelayBetweenDrops = _minDelayBetweenDrops;
    this.maxDelayBetweenDrops = _maxDelayBetweenDrops;
    this.vectorBulletName = _vectorBulletName;
    this.dropPresetPayload = _dropPresetPayload;
    // With lastFireTime at 0, the first drop comes once the clock passes the initial random delay.
    this.lastFireTime = 0.0f;
    this.currentDelay = UnityEngine.Random.Range(this.minDelayBetweenDrops, this.maxDelayBetweenDrops);
  }

  public void checkFireMeteor()
  {
    if (EvilTimer.time() <= this.lastFireTime + this.currentDelay)
      return;
    if (this.fireMeteor())
    {
      this.currentDelay = UnityEngine.Random.Range(this.minDelayBetweenDrops, this.maxDelayBetweenDrops);
      this.lastFireTime = EvilTimer.time();
    }
    else
    {
      this.currentDelay = 1f;
      this.lastFireTime = EvilTimer.time();
    }
  }

  private bool fireMeteor()
  {
    int attempts = 1;
    Vector3 target;
    do
    {
      // attempts runs from 1, so 20 points are sampled before the 21st check gives up.
      if (attempts > 20)
        return false;
      target = CameraController.getRandomVisiblePoint(0.05f, 0.1f);
      ++attempts;
    }
    while (!CameraController.isTargetOnCamera(target));
    int impactPower = 0;
    // Impact power scales with the level tier; for example, rainPerTierDamage 5 at tier 3 gives
    // 15. The rainbow bullet always uses 0.
    if (this.vectorBulletName != "FallingRainbowMeteorBullet")
      impactPower = GameOptions.Self.rainPerTierDamage * BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier;
    BulletBehaviour bulletBehaviour = DroppedBulletBehaviour.create(this.vectorBulletName, null, target + Vector3.up * GameOptions.Self.rainStartHeight, impactPower);
    bulletBehaviour.onDeathLootTable = this.dropPresetPayload;
    return true;
  }
}
