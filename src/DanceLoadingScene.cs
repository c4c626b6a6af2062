/*
 * Frees memory behind a "LOADING" spinner, then either opens "DanceScene" at once or downloads the
 * user's selected dance first. When downloading, it shows the load screen, clears the user's
 * download flag and opens the scene from the finish callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class DanceLoadingScene : MonoBehaviour
{
    public DanceLoadScreenViewController danceLoadScreenViewController;

    private IEnumerator Start()
    {
        SpinnerPopupViewController spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show("LOADING");

        yield return new WaitForSeconds (1f);

        Singleton<AssetBundles>.Instance.UnloadAllAssetBundle (null);
        yield return Resources.UnloadUnusedAssets ();
        GC.Collect ();

        // A second UnloadUnusedAssets pass runs after GC.Collect, so that objects freed only by
        // the collection can also be released.
        yield return Resources.UnloadUnusedAssets ();
        yield return new WaitForSeconds (2f);

        if (Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading)
        {
            spinner.Hide();
            StartCoroutine(DownloadSelectedDance());
        }
        else
        {
            Application.LoadLevelAsync("DanceScene");
        }
    }

    private IEnumerator DownloadSelectedDance()
    {
        danceLoadScreenViewController.gameObject.SetActive(true);
        // Waiting one frame gives the newly activated load screen time to start up before Download
        // is called on it.
        yield return 0;

        Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = false;
        danceLoadScreenViewController.Download(Singleton<GameParameters>.Instance.User.SelectedDance, OnDownloadFinished);
    }
    
    private void OnDownloadFinished()
    {
        Application.LoadLevelAsync("DanceScene");
    }
}
