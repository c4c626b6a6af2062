/*
 * A coroutine that spawns every part of each listed robot model, one at a time, and renders it
 * with its own camera into a 256x256 render texture. It then copies the pixels into a Texture2D
 * and writes each image as a PNG icon. The 40 models times 5 part types give 200 images. The
 * active render texture is swapped in for the whole run and restored at the end.
 */
using UnityEngine;
using System.Collections;

public class MakeRobotPartShots : MonoBehaviour
{
	private IEnumerator Start ()
	{
		RenderTexture renderTexture = new RenderTexture(256, 256, 32);
		renderTexture.antiAliasing = 8;
		GameObject cameraObject = new GameObject("RobotCamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.targetTexture = renderTexture;
		camera.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		
		RenderTexture currentRT = RenderTexture.active;
		// ReadPixels copies from RenderTexture.active, so the camera's target must be active
		// before any capture.
		RenderTexture.active = camera.targetTexture;
		
		string[] robotModels = new string[] {
			"RobotAstronaut_Prefab", "RobotAstronaut_Evo_Prefab",
			"RobotB-Boy_Prefab", "RobotB-Boy_Evo_Prefab",
			"RobotChef_Prefab", "RobotChef_Evo_Prefab",
			"RobotConstruction_Prefab", "RobotConstruction_Evo_Prefab",
			"RobotCowboy_Prefab", "RobotCowboy_Evo_Prefab",
			"RobotDisco_Prefab", "RobotDisco_Evo_Prefab",
			"RobotFemBlueStripe_Prefab", "RobotFemBlueStripe_Evo_Prefab",
			"RobotGold_Prefab", "RobotGold_Evo_Prefab",
			"RobotLedger_Prefab", "RobotLedger_Evo_Prefab",
			"RobotLolita_Prefab", "RobotLolita_Evo_Prefab",
			"RobotMaid_Prefab", "RobotMaid_Evo_Prefab",
			"RobotMaleBlue_Prefab", "RobotMaleBlue_Evo_Prefab",
			"RobotMaleRedStripe_Prefab", "RobotMaleRedStripe_Evo_Prefab",
			"RobotMaleYellow_Prefab", "RobotMaleYellow_Evo_Prefab",
			"RobotMonkey_Prefab", "RobotMonkey_Evo_Prefab",
			"RobotNurse_Prefab", "RobotNurse_Evo_Prefab",
			"RobotPippi_Prefab", "RobotPippi_Evo_Prefab",
			"RobotScientist_Prefab", "RobotScientist_Evo_Prefab",
			"RobotShark_Prefab", "RobotShark_Evo_Prefab",
			"RobotSilver_Prefab", "RobotSilver_Evo_Prefab"
		};
		
		// Parallel to robotPartTypeName: the same index gives a part type and its file-name word.
		RobotPartType[] robotPartTypes = new RobotPartType[] {
			RobotPartType.LEGS, RobotPartType.TORSO, RobotPartType.LEFT_ARM, RobotPartType.RIGHT_ARM, RobotPartType.HEAD
		};
		
		string[] robotPartTypeName = new string[] {
			"legs", "torso", "arm_left", "arm_right", "head"
		};
		
		for(int modelIndex = 0; modelIndex < robotModels.Length; ++modelIndex)
		{
			for(int typeIndex = 0; typeIndex < robotPartTypes.Length; ++typeIndex)
			{
				RobotPartInfo partInfo = new RobotPartInfo();
				partInfo.model = robotModels[modelIndex];
				partInfo.type = robotPartTypes[typeIndex];

				GameObject robotPart = null;
				// Waits on the spawn coroutine; robotPart is used below, so the callback must have
				// set it by the time this resumes.
				yield return Singleton<RobotConstructorUtil>.Instance.SpawnRobotPart(partInfo, (loadedRobotPart) =>
				{
					robotPart = loadedRobotPart;
				});
				
				robotPart.transform.Rotate(0.0f, 180.0f, 0.0f);
				// The camera is reset for each part, then moved 0.3 left or right and 0.3 down for
				// the arms.
				camera.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
				if(partInfo.type == RobotPartType.LEFT_ARM)
				{
					camera.transform.position = new Vector3(-0.3f, -0.3f, -1.0f);
				}
				if(partInfo.type == RobotPartType.RIGHT_ARM)
				{
					camera.transform.position = new Vector3(+0.3f, -0.3f, -1.0f);
				}
				camera.Render();
				
				Texture2D image = new Texture2D(camera.targetTexture.width, camera.targetTexture.height);
				image.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
				// For example, "RobotGold_Prefab" with "head" is saved as
				// "RobotGold_Prefab_head_icon.png".
				SaveTextureToFile(image, partInfo.model + "_" + robotPartTypeName[typeIndex] + "_icon.png");
				Destroy(image);
				
				// Removed immediately, so it cannot appear in the next part's shot.
				DestroyImmediate(robotPart.gameObject);
			}
		}

		RenderTexture.active = currentRT;
		Destroy(cameraObject);
		Destroy(renderTexture);
	}

	void SaveTextureToFile(Texture2D texture, string fileName)
	{
		byte[] bytes = texture.EncodeToPNG();
		System.IO.File.WriteAllBytes("C:\\Users\\user\\Desktop\\RobotParts\\" + fileName, bytes);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
