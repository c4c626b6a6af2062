/*
 * On button press, fades the screen to black over half a second, waits that half second, then
 * loads the dance loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialScene : MonoBehaviour
{
    public void OnButton()
    {
        StartCoroutine(StartNextSceneSequence());
    }

    private IEnumerator StartNextSceneSequence()
    {
        ScreenFade.Fadeout(0.5f, Color.black);

        yield return new WaitForSeconds(0.5f);

        Application.LoadLevel("DanceSceneLoadingScene");
    }
}
