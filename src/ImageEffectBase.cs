/*
 * Base for camera image effects: Start disables the component when image effects or the shader are
 * unsupported, and material lazily builds a hidden, unsaved Material from shader, destroyed in
 * OnDisable.
 */
using UnityEngine;

[AddComponentMenu("")] // Hide in menu
[RequireComponent (typeof (Camera))]
public class ImageEffectBase : MonoBehaviour {
	public Shader shader;
	private Material m_Material;
	
	protected void Start ()
	{
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
		if (!shader || !shader.isSupported)
        {
			enabled = false;
		}
	}
	
	protected Material material {
		get {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}	
			return m_Material;
		}
	}
	
	protected void OnDisable() {
		if (m_Material) {
			DestroyImmediate(m_Material);
		}
	}	
}
