/*
 * Describes one named damaging area: a DamageReceiver calls onTick every tickPeriod seconds for as
 * long as the area is re-registered with it each frame.
 */
using UnityEngine;

public class AreaDamage
{
    public bool active;
    public string areaName;
    public OnTick onTick;
    public float tickPeriod;
    public float currentTickTime;

    public AreaDamage(string _areaName, float _tickPeriod, OnTick _onTick)
    {
        active = true;
        currentTickTime = 0;
        areaName = _areaName;
        tickPeriod = _tickPeriod;
        onTick = _onTick;
    }

    public delegate void OnTick(DamageReceiver dr);
}
