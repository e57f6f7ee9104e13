// Stand-in for the ad service: a request fills at once and showing an ad uses it up. No ad is shown.
public static class Ads
{
    public enum AdsType { banner, interstitial, rewardVideo }

    public delegate void D_AdsFinished(AdsType type, string argType = null, double argAmount = 0);

    public static D_AdsFinished OnAdsFinished;

    static readonly System.Collections.Generic.HashSet<AdsType> loaded = new System.Collections.Generic.HashSet<AdsType>();

    public static void RequestAds(AdsType type) => loaded.Add(type);

    public static bool IsLoad(AdsType type) => loaded.Contains(type);

    /// <summary>A rewarded video reports its reward, then reports again with no type as it closes.</summary>
    public static void ShowAds(AdsType type)
    {
        if (!loaded.Remove(type) || type != AdsType.rewardVideo) return;
        OnAdsFinished?.Invoke(type, "coin", 1);
        OnAdsFinished?.Invoke(type);
    }
}
