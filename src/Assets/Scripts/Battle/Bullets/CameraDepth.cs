/*
 * Turns the attached Camera's depth texture on with the configured depthMode or off with None, and
 * mirrors the result in currentDepthMode.
 */
using UnityEngine;

public class CameraDepth : MonoBehaviour
{
	public DepthTextureMode depthMode;

	public DepthTextureMode currentDepthMode;

	private void Awake()
	{
	}

	public void Enable()
	{
		GetComponent<Camera>().depthTextureMode = depthMode;
		currentDepthMode = GetComponent<Camera>().depthTextureMode;
	}

	public void Disable()
	{
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.None;
		currentDepthMode = GetComponent<Camera>().depthTextureMode;
	}
}
