using UnityEngine;

public class OneUpScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        // Adds one life on start, and removal doesn't take it back.
        Gameplay.lives += 1;
    }
    
}
