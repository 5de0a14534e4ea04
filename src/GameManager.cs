using UnityEngine;

/// <summary>
/// Game-wide settings and video ads; it survives scene loads.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager singleton;

    // Photon app version: the last entry of MainMenu_Photon.gameVersionList, so both menus reach the
    // same server.
    public string latestGameVersion = "v2014-09-22";
    public bool canShowAds = true;

    void Awake()
    {
        singleton = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        RoomCustomProp.singleton.adsTime += OnAdsTime;
    }

    void OnAdsTime()
    {
        if (this.canShowAds)
            ShowVideoAds();
    }

    /// <summary>
    /// Other players see viewingAds while the ad plays.
    /// </summary>
    public void ShowVideoAds()
    {
        PlayerCustomProp.singleton.viewingAds = true;
        Ads.VideoAd.Show(() => PlayerCustomProp.singleton.viewingAds = false);
    }
}
