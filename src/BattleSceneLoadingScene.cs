/*
 * Frees memory behind a "LOADING" spinner, then either opens "BattleScene" at once or, when the
 * user's download flag is set, hides the spinner and downloads the current battle's dance first.
 * In that case the scene opens only from the download's finish callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleSceneLoadingScene : MonoBehaviour
{
    public DanceLoadScreenViewController danceLoadScreenViewController;

    private IEnumerator Start()
    {
        SpinnerPopupViewController spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show("LOADING");

        yield return new WaitForSeconds (1f);

        // Bundles are unloaded before Resources.UnloadUnusedAssets so that the assets they held
        // are no longer referenced and can be released; GC.Collect then reclaims managed memory.
        Singleton<AssetBundles>.Instance.UnloadAllAssetBundle (null);
        yield return Resources.UnloadUnusedAssets ();
        GC.Collect ();

        yield return new WaitForSeconds (2f);

        if (Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading)
        {
            spinner.Hide();
            StartCoroutine(DownloadSelectedDance());
        }
        else
        {
            Application.LoadLevelAsync("BattleScene");
        }
    }

    private IEnumerator DownloadSelectedDance()
    {
        danceLoadScreenViewController.gameObject.SetActive(true);
        yield return 0;

        // The flag is cleared before the download starts, so the next pass through this scene
        // opens the battle directly unless something sets the flag again.
        Singleton<GameParameters>.Instance.User.DownloadDanceWhileLoading = false;

        // Each dance ID is compared by its string form with the battle's DanceID. If nothing
        // matches, Find returns null and that null is passed to Download.
        DanceInfoDTO battleDance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find(d => d.ID.ToString() == Singleton<GameParameters>.Instance.CurrentBattle.DanceID);
        danceLoadScreenViewController.Download(battleDance, OnDownloadFinished);
    }
    
    private void OnDownloadFinished()
    {
        Application.LoadLevelAsync("BattleScene");
    }
}
