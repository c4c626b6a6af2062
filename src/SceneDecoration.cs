/*
 * A timeline element that only tags itself as SceneDecoration before running the base Start.
 */
using UnityEngine;

public class SceneDecoration : TimelineElement 
{	
	protected override void Start()
	{
		this.elementType = TimelineElementType.SceneDecoration;
		base.Start();
	}
}
