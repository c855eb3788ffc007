using UnityEngine;

// Makes a picked object edible: what eating it gives (feedingPoints: healing, negative hurts), its element
// (checked against the eater's diet) and the perks it passes on. The values come from the unit's "Eat" stats
// unless a script overrides them (a super action that makes an enemy edible).
public class EatableBehaviour : GenericController
{
    private bool overridden;
    private float _feedingPoints;
    private string _perks;
    private string _element;

    public float feedingPoints
    {
        get
        {
            if (overridden)
                return _feedingPoints;
            return eatStat("feedingPoints") ? connector["Eat"]["feedingPoints"].asFloat : 0f;
        }
    }

    public string perks
    {
        get
        {
            if (overridden)
                return _perks;
            return eatStat("perks") ? connector["Eat"]["perks"].asString : null;
        }
    }

    public string element
    {
        get
        {
            if (overridden)
                return _element;
            return eatStat("element") ? connector["Eat"]["element"].asString : null;
        }
    }

    private bool eatStat(string id)
    {
        return connector != null && connector.checkStat("Eat", id);
    }

    public void overrideEatableValues(float newFeedingPoints, string newPerks, string newElement)
    {
        overridden = true;
        _feedingPoints = newFeedingPoints;
        _perks = newPerks;
        _element = newElement;
    }
}
