using UnityEngine;
using LitJson;

public class SceneDecoration : TimelineElement 
{	
	protected override void Start()
	{
		this.elementType = TimelineElementType.SceneDecoration;
		base.Start();
	}
}
