using UnityEngine;

/// <summary>
/// A scene file placed inside another scene: it sits on a "ScenePrefab" game unit, the root of the objects loaded
/// from sceneFile, whose logic ids carry the root's id as prefix. Only the root is saved with the outer scene,
/// with the file it comes from.
/// </summary>
public class ScenePrefab : MonoBehaviour {

	public const string FileProperty = "ScenePrefab.file";

	public string sceneFile;

	public void OnSaveScene(SavedataProperties properties) {
		properties.setString(FileProperty, sceneFile);
	}
}
