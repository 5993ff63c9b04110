using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The menu banner and the end-of-game video, both left out once the no-ads product is owned.
/// The end-of-game ad hands on to the stats screen when it finishes.
/// </summary>
public class AdManager_2m : MonoBehaviour
{
    public StatsGame_2m statsGame;

    private const string noAdsProductID = "no_ads";
    private const string bannerPlacement = "banner";
    private const string videoPlacement = "video";
    private bool noAds;

    /// <summary>
    /// The menu's no-ads purchase is offered only while the product is not owned.
    /// </summary>
    public void CheckForNoAds()
    {
        noAds = Store.IsOwned(noAdsProductID);
        MainMenu_2m.instance.purchaseNoAds.SetActive(!noAds);
    }

    public void RequestMenuBannerAd()
    {
        if (noAds)
            return;
        Advertisement.Banner.Load(bannerPlacement);
        ShowMenuBannerAd(true, false);
    }

    /// <summary>
    /// destroy also unloads the banner when it is hidden, as when a match starts.
    /// </summary>
    public void ShowMenuBannerAd(bool show, bool destroy)
    {
        if (show && !noAds)
            Advertisement.Banner.Show(bannerPlacement);
        else
            Advertisement.Banner.Hide(destroy);
    }

    /// <summary>
    /// Whatever the ad's result, the stats screen follows; with no ad it follows at once.
    /// </summary>
    public void ShowAdEndGame()
    {
        if (noAds || !Advertisement.IsReady(videoPlacement))
        {
            statsGame.ShowStats();
            return;
        }
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) => statsGame.ShowStats();
        Advertisement.Show(videoPlacement, options);
    }
}
