/*
 * Runs a reward box sequence. GrabBox attaches the box to a hand and shows it. PlayDropbox drops
 * it, starts a looping glow and raises BoxDroppend. UnfoldBox stops the glow, spawns the received
 * robot part, grows it while moving it from the box root bone to partTarget, raises BoxUnfolded
 * and spins it. SkipPickupBox goes straight to a spinning part at partTarget, and HidePart
 * destroys the part and resets the box. Several coroutines are started and stopped by string, so
 * those strings must match the method names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class WarehousBox : MonoBehaviour
{
	public float fallAnimtionTime = 1.0f;
	public float unfoldAnimtionTime = 1.0f;
	/// <summary>
	/// Degrees per second about the world up axis, as used by Transform.Rotate.
	/// </summary>
	public float partRotationSpeed = 10.0f;
	
	public Transform partTarget;
	public AnimationCurve partMoveCurve;
	public AnimationCurve partScaleCurve;
	public Transform boxRootBone;
	
	public AnimationCurve emissiveCurve;
	
	//Internal Vars
	private Renderer boxRenderer;
	private Animator animator;
	private ParticleSystem revealParticleSystem;
	private GameObject robotPart;
	
	//Actions
	public event System.Action 
		BoxDroppend = () => {},
		BoxUnfolded = () => {};
	
	void Start()
	{
		boxRenderer = GetComponentInChildren<Renderer>();
		// The box stays invisible until GrabBox shows it.
		boxRenderer.enabled = false;
		
		animator = GetComponentInChildren<Animator>();
		revealParticleSystem = GetComponentInChildren<ParticleSystem>();
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}
	
	public void CenterPartTarget(Vector3 screenPos)
	{
		Camera cam = Camera.main;
		
		if(cam == null)
		{
			return;
		}
		
		// The viewport z is the distance from the camera, which keeps the target at its current
		// depth. With the target at z 0 and the camera at z -10, the distance is 10.
		screenPos.z = -(partTarget.position.z - cam.transform.position.z);
		
		partTarget.position = cam.ViewportToWorldPoint(screenPos);
	}
	
	public void SkipPickupBox(RobotPartInfoDTO receivedPart)
	{
		// The robot starts PlayDropbox by name, so it can be stopped by name here.
		StopCoroutine("PlayDropbox");
		boxRenderer.enabled = false;
		animator.Play("DoNoting");
		
		StartCoroutine(GetRobotPart(receivedPart, loadedRobotPart => {
			robotPart = loadedRobotPart;
			
			robotPart.transform.position = partTarget.position;
			StartCoroutine(RotatePart());
		}));
	}
	
	public void GrabBox(Transform parent, Vector3 localOffset)
	{
		transform.position = Vector3.zero;
		animator.Play("DoNoting");
		// Assigning parent keeps the world position, so localOffset acts as a world position here;
		// the robot passes a world-space point between its hands.
		transform.position = localOffset;
		transform.parent = parent;
		transform.rotation = Quaternion.identity;
		boxRenderer.enabled = true;
	}
	
	public IEnumerator PlayDropbox()
	{
		transform.parent = null;
		animator.Play("fall");
		yield return new WaitForSeconds(fallAnimtionTime);
		
		AudioController.Play("GachaDrop");
		// Started by name so UnfoldBox can stop it by name.
		StartCoroutine("ShinninePart");
		
		BoxDroppend();
	}
	
	public void HidePart()
	{
		if(robotPart != null)
		{
			Destroy(robotPart);
		}
		
		SetRendererEmissive(0.0f);
		boxRenderer.enabled = false;
		animator.Play("DoNoting");
	}
	
	public void UnfoldBox(RobotPartInfoDTO receivedPart)
	{
		StopCoroutine("ShinninePart");
		StartCoroutine("UnfoldBoxProcess", receivedPart);
	}
	
	private IEnumerator ShinninePart()
	{
		float currentTime = 0.0f;
		// The curve loops over the time of its last key. With a last key at 2 s, 3.5 s elapsed
		// evaluates at 1.5 s.
		float totalTime = emissiveCurve.keys[emissiveCurve.length - 1].time;
		while(gameObject.activeSelf)
		{
			currentTime += Time.deltaTime;
			SetRendererEmissive(emissiveCurve.Evaluate(currentTime % totalTime));
			yield return null;
		}
	}
	
	private IEnumerator UnfoldBoxProcess(RobotPartInfoDTO receivedPart)
	{
		SetRendererEmissive(0.0f);
		// Waits until the part is spawned, because robotPart is used right after.
		yield return StartCoroutine(GetRobotPart(receivedPart, loadedRobotPart => {
			
			robotPart = loadedRobotPart;
			
		}));
		
		robotPart.transform.localScale = Vector3.zero;
		robotPart.transform.position = boxRootBone.position;

		animator.Play("unfold");
		AudioController.Play("GachaReveal");
		yield return new WaitForSeconds(0.1f);
		revealParticleSystem.Play();


		// The 0.1 s spent before the particles is taken from the unfold time: 1.0 s leaves 0.9 s
		// of motion.
		float totalTime = unfoldAnimtionTime - 0.1f;
		float currentTime = 0.0f;
		while(currentTime < totalTime)
		{
			currentTime += Time.deltaTime;
			if(currentTime >= totalTime){
				// Clamping makes the last step evaluate both curves at exactly 1, so the part ends
				// at partTarget and full scale.
				currentTime = totalTime;
			}
			float timeNormal = currentTime / totalTime;
			robotPart.transform.position = Vector3.Lerp(boxRootBone.position, partTarget.position, partMoveCurve.Evaluate(timeNormal));
			robotPart.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, partScaleCurve.Evaluate(timeNormal));
			
			yield return null;
		}
		
		BoxUnfolded();
		// Spins until HidePart destroys the part.
		StartCoroutine(RotatePart());
	}
	
	private IEnumerator RotatePart()
	{
		while(robotPart != null)
		{
			robotPart.transform.Rotate(Vector3.up * Time.deltaTime * partRotationSpeed);
			yield return null;
		}
	}

	private IEnumerator GetRobotPart(RobotPartInfoDTO receivedPart, System.Action<GameObject> callBack)
	{
		// Spawns the part, then re-roots its hierarchy so the bone for its type sits at the
		// spawned object's origin. It also strips the first child's animator and the particle
		// systems under the pelvis before handing the part to callBack.
		yield return Singleton<RobotConstructorUtil>.Instance.SpawnRobotPart(receivedPart, (robotPart) => {
			
				//This is a silly hack to keep the part centered...
				Destroy(robotPart.transform.GetChild(0).GetComponent<Animator>());
				robotPart.transform.GetChild(0).transform.localPosition = Vector3.zero;

				Dictionary<string, string> hackTypeBoneMap = new Dictionary<string, string>() {
					{"legs", "Robot_RightLegCalf"},
					{"torso", "Robot_Spine2"},
					{"arm_left", "Robot_LeftArmForearm"},
					{"arm_right", "Robot_RightArmForearm"},
					{"head", "Robot_Head"}
				};
			
				// A part type missing from the map throws KeyNotFoundException.
				GameObject boneGob = FindChildWithName(robotPart.transform, hackTypeBoneMap[receivedPart.Type]);
				GameObject pelvisGob = FindChildWithName(robotPart.transform, "Robot_Pelvis");
				boneGob.transform.parent = robotPart.transform;
				// The pelvis becomes a child of the chosen bone, so the whole skeleton follows
				// that bone, which is zeroed next.
				pelvisGob.transform.parent = boneGob.transform;
				boneGob.transform.localPosition = Vector3.zero;

				ParticleSystem[] particles = pelvisGob.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem particle in particles)
					Destroy(particle.gameObject);

				callBack(robotPart);
				
			});
	}
	
	private GameObject FindChildWithName(Transform parent, string childName)
	{
		// Depth-first: each child is checked before its descendants, the first match is returned,
		// and null means no match.
		foreach(Transform child in parent)
		{
			if(child.name == childName)
			{
				//Whoo! found it!
				return child.gameObject;
			}
			else
			{
				//Search recursivly
				GameObject found = FindChildWithName(child, childName);
				
				if(found != null)
					return found;
			}
		}
		
		//No more children... not found.
		return null;
	}
	
	private void SetRendererEmissive(float emissive)
	{
		if(boxRenderer != null)
		{
			// Color.Lerp clamps, so 0 gives black (no glow) and 1 gives white.
			boxRenderer.material.SetColor("_EmissiveColor", Color.Lerp(Color.black, Color.white, emissive));
		}
	}
}
