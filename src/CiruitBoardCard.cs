/*
 * Lets the player trace a path across a circuit board by dragging the pointer from either end
 * point to the other. SetCircuitBoardCamera must run first: it gives the numbered child transforms
 * sphere colliders, fills in closely spaced positions along the path, and draws a background line.
 * StartRunning then starts a coroutine that, once per frame, raycasts the pointer, finds the
 * nearest path position and redraws the trace line up to it. Leaving the path or releasing the
 * button clears the trace with failure effects. Reaching the opposite end either clears the line
 * or keeps it complete and raises TraceSuccessfull.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Vectrosity;

public class CiruitBoardCard : MonoBehaviour 
{

	/// <summary>
	/// World spacing between interpolated path positions; a smaller value gives more positions and
	/// finer index steps.
	/// </summary>
	public float vectorPointDistance = 0.01f;

	public Color lineBackGroundColor = Color.gray;
	public Color lineTraceColor = Color.green;

	public float backGroundLineSize = 20.0f;
	public float traceLineSize = 10.0f;
	/// <summary>
	/// World distance within which the pointer counts as being on the path, checked in
	/// IsLineTraced.
	/// </summary>
	public float traceHitDetectionSize = 20.0f;
	public float traceSphereSize = 0.1f;

	public Material vectorBackLineMaterial;
	public Material vectorLineMaterial;




	public Texture2D vectorEndCapTexture;
	public Shader endCapShader;

	public ParticleSystem finishedPartical;
	public ParticleSystem failedPartical;
	public ParticleSystem followPartical;

	Camera circuitBoardCamera;


	List<Transform> tracePoints;
	/// <summary>
	/// Filled-in path positions; lineIndex in the coroutine indexes this list, and -1 means no
	/// match.
	/// </summary>
	List<Vector3> traceVectors;

	SphereCollider firstCollider;
	SphereCollider lastCollider;

	VectorLine backGroundLine;
	bool runningInputHandling = false;
	bool isPaused = false;

	/// <summary>
	/// Remembers the last intermediate point that blinked, so passing over it again does not
	/// re-trigger its effect.
	/// </summary>
	Transform lastHitCollider;

	public event Action TraceSuccessfull;


	public void SetCircuitBoardCamera(Camera camera, List<int> linePoints)
	{
		// Order matters: traceVectors is built from tracePoints, and DrawBackGroundLine reads
		// traceVectors.
		tracePoints = SetupTracePoints(linePoints);
		traceVectors = CreateVectorPoins(tracePoints);

		circuitBoardCamera = camera;

		VectorLine.SetCamera3D(camera);
		VectorLine.vectorLayer3D = LayerMask.NameToLayer("CircuitBoard");
		vectorBackLineMaterial.color = lineBackGroundColor;
		backGroundLine = DrawBackGroundLine();
	}

	public void StartRunning(bool resetLine = false)
	{
		runningInputHandling = true;
		StartCoroutine(HandleTraceInput(resetLine));
	}

	public void StopRunning()
	{
		runningInputHandling = false;
		AudioController.Stop("CircuitBoardTracing");
	}

	public void Pauze( bool pause )
	{
		isPaused = pause;
	} 

	List<Transform> SetupTracePoints(List<int> linePoints)
	{
		List<Transform> transforms = new List<Transform>();

		Transform pointTransform = null;
		foreach(int i in linePoints)
		{
			// Children are looked up by name equal to the number; numbers without a matching child
			// are skipped, and list order sets path order.
			pointTransform = transform.FindChild(i.ToString());
			if( pointTransform!= null )
			{
				transforms.Add(pointTransform);
			}
		}

		for(int i=0;i<transforms.Count;i++)
		{
			SphereCollider collider = transforms[i].gameObject.AddComponent<SphereCollider>();
			collider.radius = traceSphereSize;
		}

		// If no child is found, indexing transforms[0] throws here.
		firstCollider = transforms[0].collider as SphereCollider;	
		lastCollider = transforms[transforms.Count-1].collider as SphereCollider;	

		return transforms;
	}

	VectorLine DrawBackGroundLine()
	{
		// Width is multiplied by Screen.width, so it follows screen size.
		VectorLine line = new VectorLine("BackGroundLine",traceVectors.ToArray(),lineBackGroundColor,vectorBackLineMaterial,backGroundLineSize * Screen.width,LineType.Continuous,Joins.None);
		line.vectorObject.transform.parent = transform;
		Vector3 pos = line.vectorObject.transform.localPosition;
		pos += new Vector3(0,0,0.06f);
		line.vectorObject.transform.localPosition = pos;

		line .Draw3D();

		return line;
	}

	VectorLine CreateTraceLine()
	{
		VectorLine.SetCamera3D(circuitBoardCamera);
		VectorLine.vectorLayer3D = LayerMask.NameToLayer("CircuitBoard");

		// Instantiate makes a material copy, so setting its colour leaves vectorLineMaterial
		// unchanged.
		Material material = Instantiate(vectorLineMaterial) as Material;
		material.color = lineTraceColor;

		// Starts with two zero points; ReDrawTraceLine later fills and resizes it.
		VectorLine line = new VectorLine("TraceLine",new Vector3[2],lineTraceColor,material,traceLineSize * Screen.width,LineType.Continuous,Joins.Fill);

		line.vectorObject.transform.parent = transform;
		// Placed 0.001 further along local z than the background line so the two are not drawn at
		// the same depth.
		Vector3 pos = backGroundLine.vectorObject.transform.localPosition;
		pos += new Vector3(0,0,0.001f);
		line.vectorObject.transform.localPosition = pos;

		return line;
	}

	List<Vector3> CreateVectorPoins(List<Transform> tranforms)
	{
		Vector3[] points = new Vector3[tranforms.Count];
		for(int i=0;i<points.Length;i++)
		{
			points[i] = tranforms[i].position;
		}

		List<Vector3> vectorPoints = new List<Vector3>();

		// Example with spacing 0.01 and a segment 0.05 long: start point, then 0.01 and 0.02; at
		// 0.03 the remaining 0.02 is not above twice the spacing, so no more points until the next
		// segment's start.
		for(int i=0;i<points.Length-1;i++)
		{
			vectorPoints.Add(points[i]);
			float dist =  vectorPointDistance;
			float total = Vector3.Distance(points[i],points[i+1]);

			while(dist<total)
			{
				if(total-dist>vectorPointDistance*2.0f)
				{
					vectorPoints.Add(Vector3.Lerp( points[i] , points[i+1] , dist / total));
				}
				dist += vectorPointDistance;
			}
		}
		// Adds the end point once after the loop; one transform yields a single position.
		vectorPoints.Add(points[points.Length-1]);
		
		
		return vectorPoints;
	}

	IEnumerator HandleTraceInput(bool resetLine)
	{
		VectorLine traceLine = CreateTraceLine();

		Vector2 inputScreenPos = Vector2.zero;

		bool pressed = false;
		bool tracing = false;
		bool traceBackWards = false;
		// -1 means no anchor yet, so IsLineTraced accepts any nearby position.
		int lineIndex = -1;

		while( runningInputHandling )
		{
			// if we are paused simply yield
			if( isPaused )
			{
				yield return null;
				continue;
			}


			// check the platform input
			if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer  )
			{
				inputScreenPos = Input.mousePosition;
				pressed = Input.GetMouseButton(0);
			}
			// use mouse
			else
			{
				inputScreenPos = Input.mousePosition;
				pressed = Input.GetMouseButton(0);
			}

			Ray ray = circuitBoardCamera.ScreenPointToRay(inputScreenPos);
			RaycastHit hit;

			// A trace can only begin on the first or last collider, which sets the direction.
			if(pressed && !tracing )
			{
				if( Physics.Raycast(ray ,out hit) )
				{
					// first transform
					if( hit.collider == firstCollider)
					{
						tracing = true;
						traceBackWards = false;
						BlickPoint(firstCollider.transform);
					}// last transform
					else if( hit.collider == lastCollider)
					{
						tracing = true;
						traceBackWards = true;
						BlickPoint(lastCollider.transform);
					}
				}
			}
			else if( pressed && tracing )
			{
				Physics.Raycast(ray ,out hit);

				// Point on the ray at the camera-to-board distance; IsLineTraced then moves it to
				// the board's z.
				Vector3 targetPos = ray.GetPoint( Vector3.Distance(circuitBoardCamera.transform.position, transform.position));

				if( IsLineTraced(targetPos, traceVectors, traceHitDetectionSize,ref lineIndex) )
				{
					// forward trace
					if( !traceBackWards )
					{
						// GetRange(0, lineIndex+1) at index 0 would give one position, which
						// ReDrawTraceLine ignores, so it is raised to 1.
						if(lineIndex ==0 )
							lineIndex++;

						ReDrawTraceLine(traceLine,traceVectors.GetRange(0,lineIndex+1).ToArray(),EndCap.Front);
					}
					// backward trace
					else
					{
						// Takes lineIndex to the end; ReDrawTraceLine reverses it so the front cap
						// sits at the pointer.
						ReDrawTraceLine(traceLine,traceVectors.GetRange(lineIndex,traceVectors.Count-lineIndex).ToArray(),EndCap.Mirror);
					}


					if(!followPartical.isPlaying)
					{
						followPartical.Play();
						AudioController.Play("CircuitBoardTracing");
					}
					followPartical.transform.position = traceVectors[lineIndex] + new Vector3(0,0,0.065f);
				
					CheckColliderPointsCollision(hit);

					// first or last
					if( (hit.collider == firstCollider && traceBackWards && lineIndex< 5) ||	
					    (hit.collider == lastCollider && !traceBackWards && lineIndex > (traceVectors.Count-5) ))	
					{
						// if we need to reset the line after completion
						if( resetLine )
						{
							// Clearing tracing lets a new trace start from either end on a later
							// frame.
							ReDrawTraceLine(traceLine,new Vector3[2],EndCap.None);
							tracing = false;
							lineIndex = -1;

							followPartical.Stop();
							AudioController.Stop("CircuitBoardTracing");
						}
						// if we need to remain the line after completion
						else
						{
							// Ends the loop after this frame and leaves the full line drawn.
							runningInputHandling = false;
							ReDrawTraceLine(traceLine,traceVectors.ToArray(),EndCap.Both);
							BlickPoint(hit.collider.transform);

							if(TraceSuccessfull!=null )
							{
								// The finish particle and sound play only when TraceSuccessfull
								// has a subscriber.
								if( finishedPartical != null)
								{
									finishedPartical.Play();
									AudioController.Play("CircuitBoardComplete");
								}

								TraceSuccessfull();
							}
						}
					}
				}
				// trace fail
				else 
				{
					ReDrawTraceLine(traceLine,new Vector3[2],EndCap.None);
					lastHitCollider = null;
					// Clearing pressed makes the wait below hold until the button is released, so
					// a failed drag cannot continue at once.
					pressed = false;
					tracing = false;
					lineIndex = -1;

					followPartical.Stop();
					failedPartical.Play();
					AudioController.Stop("CircuitBoardTracing");
					AudioController.Play("circuitboardfailure");
				}
			}
			// if prematurely let go of the trace, reset the line
			if( !pressed && tracing)
			{
				ReDrawTraceLine(traceLine,new Vector3[2],EndCap.None);
				lastHitCollider = null;
				tracing = false;
				lineIndex = -1;

				followPartical.Stop();
				failedPartical.Play();
				AudioController.Stop("CircuitBoardTracing");
				AudioController.Play("circuitboardfailure");
			}


			// Spins until release after a failure or a press that started off an end point.
			while( !pressed && Input.GetMouseButton(0) )
				yield return null;

			yield return null;
		}
	}

	void ReDrawTraceLine(VectorLine traceLine, Vector3[] vectorPoints, EndCap endCap)
	{
		// A single position cannot form a line segment, so it is not drawn.
		if(vectorPoints.Length==1)
			return;

		switch(endCap)
		{
		case EndCap.Mirror:
			// Reverses the passed array in place.
			Array.Reverse(vectorPoints);
			traceLine.endCap = "CiruitBoardFront";
			break;
		case EndCap.Front:
			traceLine.endCap = "CiruitBoardFront";
				break;
		case EndCap.Both:
			traceLine.endCap = "CiruitBoardMirror";
					break;
		case EndCap.None:
			traceLine.endCap = null;
			break;
		}

		traceLine.Resize(vectorPoints.Length);
		traceLine.points3 = vectorPoints;
		traceLine.Draw3D();
	}

	void CheckColliderPointsCollision(RaycastHit hit)
	{
		// Skips the first and last points, whose hits the coroutine handles.
		for(int i=1;i< (tracePoints.Count-1) ;i++)
		{
			if(tracePoints[i].collider == hit.collider)
			{
				if(lastHitCollider!=tracePoints[i])
				{
					BlickPoint(tracePoints[i]);
					lastHitCollider = tracePoints[i];
				}
				return;
			}
		}
	}

	/// <summary>
	/// Returns true and sets index to the closest position within maxDistance whose index lies
	/// within 20 of the previous index, so the trace cannot jump to a far part of the path that
	/// passes nearby. With no previous index, the first candidate in range becomes the anchor.
	/// </summary>
	bool IsLineTraced(Vector3 targetPoint, List<Vector3> vectorPoints , float maxDistance,ref int index)
	{
		int oldIndex = index;

		index = -1;
		float closest = float.MaxValue;

		// Compares on the board's plane by taking the board's z.
		targetPoint.z = transform.position.z;
 
		for(int i = 0; i < vectorPoints.Count; i++){
			float dist = Vector3.Distance(vectorPoints[i],targetPoint);
			if(dist < maxDistance && dist < closest)
			{
				// if first set the index
				if( oldIndex ==-1)
					oldIndex = i;

				if(Mathf.Abs(i-oldIndex)<20)
				{
					closest = dist;
					index = i;
				}
			}
		}
		return (index!=-1);
	}

	void BlickPoint(Transform point)
	{
		// Each point needs a ParticleSystem among its children, or particle is null.
		ParticleSystem particle = point.GetComponentInChildren<ParticleSystem>();
		particle.Play();
		AudioController.Play("CircuitBoardConnect");

	}

}
