/*
 * A PlayerProfileManager subclass that registers three integer counters and offers methods to
 * raise them by one for arena matches, challenge campaigns started and challenge campaigns won. A
 * static _Self accessor exposes the instance set in Awake.
 */
using UnityEngine;

public class SCMAchievementsManager : PlayerProfileManager
{
	public static SCMAchievementsManager _Self
	{
		get{ return _self; }
	}
	
	private static SCMAchievementsManager _self;
	
	private bool _init = false;
	
	protected override void Awake()
	{
		// Set before base.Awake, so _Self is already available while the base setup runs.
		_self = this;
		
		base.Awake();
		
		stats.Add("arenaCount", new PlayerProfileManager.Stat(PlayerProfileManager.Stat.Type.Int));
        stats.Add("challengeCount", new PlayerProfileManager.Stat(PlayerProfileManager.Stat.Type.Int));
        stats.Add("challengeWinCount", new PlayerProfileManager.Stat(PlayerProfileManager.Stat.Type.Int));
	}

    // Update is called once per frame
    void Update()
    {
		// init runs on the first Update only; it does nothing except set the flag.
		if(!_init)
		{
			init();
		}
	}
	
	private void init()
	{
		_init = true;
	}

    public void registerArenaMatch()
    {
        incrementStat("arenaCount", 1);
    }
    
    public void registerChallengeCampaign()
    {
        incrementStat("challengeCount", 1);
    }
    
    /// <summary>
    /// Only a true status is counted; false leaves challengeWinCount unchanged.
    /// </summary>
    public void registerChallengeCampaignCompleted(bool status)
    {
        if(status)
        {
            incrementStat("challengeWinCount", 1);
        }
    }
		
}
