/*
 * Profile operations for achievements and stats; the stat setters take int or float and return a
 * bool.
 */
using UnityEngine;

public interface IPlayerProfileWrapper
{
    void unlockAchievement(string name);
    void resetStatsAndAchievemets();

    bool setStat(string stat, int value);
    bool setStat(string stat, float value);
    bool updateAverageStat(string stat, float sessionValue, float sessionLength);
}
