/*
 * Shows Unity Ads placements and records outcomes in two public flags. ReadyAd must run first for
 * the rewarded placement: it sets IsReady, which ShowRewardedAd consumes, allowing one show per
 * successful check. The rewarded and skip placements share HandleShowResult, which sets
 * AddFinished only for a finished ad.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsExample : MonoBehaviour
{
    /// <summary>
    /// Set true by any finished rewarded or skip ad; nothing in this class resets it.
    /// </summary>
    public bool AddFinished = false;


    public bool IsReady = false;

    /// <summary>
    /// Uses the default placement with no result callback, so it never changes AddFinished.
    /// </summary>
    public void ShowAd()
    {
        // Check if UnityAds ready before calling Show method:
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }

    public void ReadyAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            IsReady = true;
        }
    }

    public void ShowRewardedAd()
    {
        if (IsReady)
        {
            IsReady = false;
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);

        }
    }



    public void ShowSkipVedioAd()
    {
        if (Advertisement.IsReady("skipvedio"))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("skipvedio", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                AddFinished = true;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
