/*
 * Holds a whole editor scene for binary serialization: the scene name, saved game units, prefabs
 * and parent links, the editor camera pose, and ambient light and fog settings. Serialization is
 * custom through ISerializable: GetObjectData writes each field under a string key, and the
 * deserialization constructor reads the same keys back. Only scene, gameUnits and gamePrefabs are
 * read without a fallback. Every other key is read inside try/catch so data lacking it still
 * loads, with lighting and fog falling back to the current RenderSettings.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using GenericUtilities;

[Serializable]
public class SceneData : ISerializable {

	public string scene;
	public GameUnitEditorSavedata[] gameUnits;
	public GamePrefabEditorSavedata[] gamePrefabs;
	public GameObjectParentEditorSavedata[] gameObjectsParents;
	public SerializableVector3 editorCameraPosition;
	public SerializableVector3 editorCameraRotation;

	public SerializableColor ambientLightColor = new SerializableColor();

	public bool fog;
	public SerializableColor fogColor;
	public FogMode fogMode;
	public float fogDensity;
	public float linearFogStart;
	public float linearFogEnd;

	public SceneData():base(){}
	
	/// <summary>
	/// Called by the formatter on deserialization; a missing key makes GetValue throw, which the
	/// catch blocks below turn into a default value.
	/// </summary>
	public SceneData(SerializationInfo info, StreamingContext ctxt) : base(){
		scene = (String)info.GetValue("scene", typeof(String));

		gameUnits = (GameUnitEditorSavedata[])info.GetValue("gameUnits", typeof(GameUnitEditorSavedata[]));
		gamePrefabs = (GamePrefabEditorSavedata[])info.GetValue("gamePrefabs", typeof(GamePrefabEditorSavedata[]));

		try {
			gameObjectsParents = (GameObjectParentEditorSavedata[])info.GetValue("gameObjectsParents", typeof(GameObjectParentEditorSavedata[]));
		} catch {
			// Missing parents leave the array null and are logged as an error, unlike the other
			// optional keys, which fall back silently.
			gameObjectsParents = null;
			Debug.LogError("parents not found");
		}

		try {
			editorCameraPosition = (SerializableVector3)info.GetValue("editorCameraPosition", typeof(SerializableVector3));
		} catch {
			editorCameraPosition = new SerializableVector3();
		}

		try {
			editorCameraRotation = (SerializableVector3)info.GetValue("editorCameraRotation", typeof(SerializableVector3));
		} catch {
			editorCameraRotation = new SerializableVector3();
		}

		try {
			ambientLightColor = (SerializableColor)info.GetValue("ambientLightColor", typeof(SerializableColor));
		} catch {
			ambientLightColor = new SerializableColor();
			ambientLightColor.Set( RenderSettings.ambientLight );
		}

		try {
			fog = (bool)info.GetValue ("fog", typeof(bool));
		} catch {
			fog = RenderSettings.fog;
		}

		try {
			fogColor = (SerializableColor)info.GetValue("fogColor", typeof(SerializableColor));
		} catch {
			fogColor = new SerializableColor();
			fogColor.Set( RenderSettings.fogColor );
		}

		try {
			// Fog mode is stored as an Int32 and cast back to the FogMode enum, matching the (int)
			// cast in GetObjectData.
			fogMode = (FogMode)(Int32) info.GetValue ("fogMode", typeof(Int32));
		} catch {
			fogMode = RenderSettings.fogMode;
		}

		try {
			fogDensity = (float)info.GetValue ("fogDensity", typeof(float));
		} catch {
			fogDensity = RenderSettings.fogDensity;
		}

		try {
			linearFogStart = (float)info.GetValue ("linearFogStart", typeof(float));
		} catch {
			linearFogStart = RenderSettings.fogStartDistance;
		}


		try {
			linearFogEnd = (float)info.GetValue ("linearFogEnd", typeof(float));
		} catch {
			linearFogEnd = RenderSettings.fogEndDistance;
		}


	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		// Key names here must match those read by the constructor; a renamed key would be treated
		// as missing on load and get its default.
		info.AddValue("scene", scene);
		info.AddValue("gameUnits", gameUnits);
		info.AddValue("gamePrefabs",  gamePrefabs);
		info.AddValue("gameObjectsParents",  gameObjectsParents);
		info.AddValue("editorCameraPosition", editorCameraPosition);
		info.AddValue("editorCameraRotation", editorCameraRotation);
		info.AddValue("ambientLightColor", ambientLightColor);

		info.AddValue("fog", fog);
		info.AddValue("fogColor", fogColor);
		info.AddValue("fogMode", (int)fogMode);
		info.AddValue("fogDensity", fogDensity);
		info.AddValue("linearFogStart", linearFogStart);
		info.AddValue("linearFogEnd", linearFogEnd);

	}

}
