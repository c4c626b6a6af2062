/*
 * Shows the number of owned robot parts against storage capacity, reading both every frame and
 * rebuilding the label only when either changes.
 */
using UnityEngine;

public class StorageSpaceView : MonoBehaviour
{
	public UILabel storageSpace;
	private int lastCount;
	private int lastSpace;
	
	void Update()
	{
		if (storageSpace != null)
		{
			//Update the storage space label
			int boxCount = Singleton<GameParameters>.Instance.User.RobotParts.Count;
			int spaceCount = Singleton<GameParameters>.Instance.User.BoxSpaceSize;
			
			// Both cache fields start at 0, so if both values are 0 on the first frame the label
			// is never written.
			if(lastCount != boxCount || lastSpace != spaceCount)
			{
				//Reload when we change
				lastCount = boxCount;
				lastSpace = spaceCount;
				
				storageSpace.text = string.Empty;
				if(boxCount <= spaceCount)
				{
					storageSpace.text = boxCount.ToString();
				}
				else
				{
					// Over capacity, the count is wrapped in color tags; 12 parts in 10 slots
					// shows a tinted "12 / 10".
					storageSpace.text = "[FF5D02]" + boxCount + "[FFFFFF]";
				}
				
				storageSpace.text += " / " + spaceCount;
			}
		}
	}
}
