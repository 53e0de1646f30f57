/*
 * Supplies the ad unit lists for mobile and tablet, each with one rewarded video, one interstitial
 * and one banner entry. IDs uses plain string keys, and FacebookTestIDs uses keys from
 * TestAdConfig. The banner entries carry an empty unit ID.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.Advertising;

public static class MoPubAdConfig
{
    public static bool TestMode = false;

    /// <summary>
    /// Each get builds a new list, so callers can change the result without affecting later reads.
    /// </summary>
    public static List<AdUnitInfo> IDs
    {
        get
        {
            List<AdUnitInfo> ids = new List<AdUnitInfo>();
            //mobile
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, "REWARDED_VID", "YOUR_MOBILE_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO));
            // The key "INTERSTITIAL" matches the key Game.StartGame passes to PrepareInterstitial.
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, "INTERSTITIAL", "YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL));
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, "BANNER", "", AdType.BANNER));


            //tablet
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, "REWARDED_VID", "YOUR_TABLET_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO));
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, "INTERSTITIAL", "YOUR_TABLET_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL));
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, "BANNER", "", AdType.BANNER));

            return ids;
        }
    }

    /// <summary>
    /// Same device and ad-type layout as IDs, but keyed by TestAdConfig constants and with the
    /// banner entry listed first.
    /// </summary>
    public static List<AdUnitInfo> FacebookTestIDs
    {
        get
        {
            List<AdUnitInfo> ids = new List<AdUnitInfo>();
            //mobile
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.BANNER, "", AdType.BANNER));
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.INTERSTITIAL, "YOUR_MOBILE_TEST_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL));
            ids.Add(new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.REWARDED_VID, "YOUR_MOBILE_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO));

            //tablet
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.BANNER, "", AdType.BANNER));
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.INTERSTITIAL, "YOUR_TABLET_TEST_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL));
            ids.Add(new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.REWARDED_VID, "YOUR_TABLET_REWARDED_AD_UNIT_ID", AdType.REWARDED_VIDEO));

            return ids;
        }
    }
}
