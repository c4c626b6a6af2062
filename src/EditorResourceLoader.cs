using UnityEngine;

// A collection of useful tools only usable inside the editor
public class EditorResourceLoader : MonoBehaviour {

	// Editor only resoruce loader method
	public static T LoadEditorResourse<T>(string fromRootFolderPath) where T : UnityEngine.Object
	{
		// Logs an error and always returns null, so callers must handle a null asset.
		Debug.LogError ("The LoadEditorResourse methode should not be called out side the editor mode!");
		return null;
	}

}
