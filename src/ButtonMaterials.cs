/*
 * Holds two inspector-assigned materials, one for hit indicators and one for slide paths.
 */
using UnityEngine;

public class ButtonMaterials : MonoBehaviour {
	
	public Material hitIndicatorMaterial;
	public Material slidePathMaterial;
	
}
