/*
 * Builds this object's game unit from the factory blueprint named by GameUnitID on its first
 * Update, then never again.
 */
using UnityEngine;

public class GameUnitAutoInit : MonoBehaviour {

	public string GameUnitID;
    private bool started = false;

    void Awake () {

	}

	void Start () {
		
	}
			
	void Update () {
        init();
    }

    public void init() {
        if (!started && GameUnitID != string.Empty)
            GameUnitFactory._instantiateGameUnit(gameObject, GameUnitID, Vector3.zero, Quaternion.identity);
        // started is set even when GameUnitID is empty, so later calls do nothing.
        started = true;
    }


}
