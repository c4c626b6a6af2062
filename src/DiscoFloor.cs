/*
 * On every second dance-beat notification, advances the "_GridSelection" float on this renderer's
 * material.
 */
using UnityEngine;

public class DiscoFloor : MonoBehaviour
{
    private MeshRenderer mesh;

    private int counter = 0;
    private int step = 0;
    private int stepSkip = 2;
    private int maxCounter = 16;



    void Start()
    {
        mesh = GetComponent<MeshRenderer>();
        NotificationCenter.AddObserver("NotificationDanceBeatTicked", OnBeat);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this);
    }

    private void OnBeat (Notification notification)
    {
        if (step == 0)
        {
            counter++;
            if (counter >= maxCounter)
            {
                counter = 0;
            }

            // The counter runs 1 to 15 and then resets to 0. The first beats therefore set 1, then
            // 2 on the third beat, then 3 on the fifth.
            mesh.material.SetFloat ("_GridSelection", (float)counter);
        }
        step = (step + 1) % stepSkip;
    }
}
