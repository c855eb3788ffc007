/*
 * Spawn block. Activation asks SceneManager to add the prefab named PrefabName at the engine
 * object's position and rotation.
 */
using UnityEngine;

[System.Serializable]
public class LEBSpawnPrefab : LEBlock 
{
    public LEBSpawnPrefab() : base()  
    {
    }

	public override void setup()
	{
		addProperty("PrefabName", LEBlockPropertyType.PTString);
	}
	
	public override bool onActivate()
	{
		Transform parentTransform = parentState.parentGraph.myEngine.gameObject.transform;
		SceneManager.Self.AddGamePrefab (getPropertyString("PrefabName"), parentTransform.position, parentTransform.rotation, null);
		return false;
	}
	
	public override string stringInfo()
	{
		return "SpawnPrefab: " + getPropertyString("PrefabName");
	}
	
	public override void  reset()
	{

	}

}
