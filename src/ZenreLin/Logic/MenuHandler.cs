using UnityEngine;

public class MenuHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		LogicEngine logicController = GetComponent<LogicEngine>();
		// initEngine appends ".logic" and the AI folder, so this loads "binFile.bin.logic".
		logicController.initEngine("binFile.bin");
		logicController.startEngine();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
