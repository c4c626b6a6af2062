/*
 * Sets the scene's ambient light to the configured colour once, at Start.
 */
using UnityEngine;

public class SetAmbientLightOnStart : MonoBehaviour {
	
	public Color ambientLightColor = Color.gray;
	
	void Start () {
		RenderSettings.ambientLight = ambientLightColor;
	}
}
