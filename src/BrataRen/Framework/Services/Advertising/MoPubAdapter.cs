/*
 * Serves the game's banner, interstitial and rewarded-video requests through the MoPub SDK's
 * static calls and MoPubManager's static events. Awake picks this device type's units and
 * subscribes the handlers, Start preloads rewarded videos, and Destroy unsubscribes. Game calls
 * arrive by unit name and are turned into SDK ids through units; SDK callbacks update banner and
 * reward state and are forwarded to the listeners registered for each AdEvent. Awake must run
 * before any other call, since units stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    //
    //  The ad service over the MoPub SDK. Units come from MoPubAdConfig for this device type (the
    //  test set when MoPubAdConfig.TestMode is on); the game asks for them by name. Readiness is the
    //  SDK's: a unit can show once the SDK has loaded it.
    //
    public class MoPubAdapter : AbstractService, IService, IAdvertisingService
    {
        // Tablet screens are squarer than phones': 4:3 (1.33) and 16:10 (1.6) are tablets, 16:9
        // (1.78) and taller are phones.
        private const float TABLET_MAX_ASPECT = 1.7f;

        /// <summary>
        /// Holds only this device type's units, so one name maps to its phone or tablet id.
        /// </summary>
        internal List<AdUnitInfo> units;
        /// <summary>
        /// The same listener may be added more than once; each entry is then called once per event.
        /// </summary>
        private readonly List<(AdEvent e, Action<AdEvent, AdEventData> action, bool once)> listeners = new List<(AdEvent, Action<AdEvent, AdEventData>, bool)>();
        /// <summary>
        /// Set on the first ShowBanner and cleared by DestroyBanner or a load failure; it decides
        /// between creating and re-showing.
        /// </summary>
        private bool bannerCreated;
        /// <summary>
        /// Follows only the SDK's visibility event, so it stays false after ShowBanner until the
        /// loaded banner is reported visible.
        /// </summary>
        private bool bannerShown;
        /// <summary>
        /// Set by the reward event during a video and read when that video closes.
        /// </summary>
        private bool rewarded;
        private Action<bool> rewardedDone;

        public MoPubAdapter() : base(null)
        {
        }

        public void Awake()
        {
            // Longer side over shorter, so orientation does not matter: 1920x1080 gives 1.78,
            // which is MOBILE, and 2048x1536 gives 1.33, which is TABLET.
            float aspect = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
            AdDeviceType device = aspect < TABLET_MAX_ASPECT ? AdDeviceType.TABLET : AdDeviceType.MOBILE;
            units = (MoPubAdConfig.TestMode ? MoPubAdConfig.FacebookTestIDs : MoPubAdConfig.IDs).FindAll(u => u.deviceType == device);
            logger.Info("Ad units for " + device + (MoPubAdConfig.TestMode ? " (test mode)" : ""));

            MoPubManager.OnAdLoadedEvent += OnBannerLoaded;
            MoPubManager.OnAdFailedEvent += OnBannerFailed;
            MoPubManager.OnAdClickedEvent += OnBannerClicked;
            MoPubManager.OnBannerVisibilityChangedEvent += OnBannerVisibilityChanged;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReward;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        }

        public void Start()
        {
            // Only rewarded videos are preloaded here; interstitials load on PrepareInterstitial,
            // ResetInterstitial or after a dismissal.
            foreach (AdUnitInfo unit in units.FindAll(u => u.type == AdType.REWARDED_VIDEO))
            {
                MoPub.RequestRewardedVideo(unit.id);
            }
        }

        public void Destroy()
        {
            // The events are static, so without this they keep calling this instance after it is
            // gone.
            MoPubManager.OnAdLoadedEvent -= OnBannerLoaded;
            MoPubManager.OnAdFailedEvent -= OnBannerFailed;
            MoPubManager.OnAdClickedEvent -= OnBannerClicked;
            MoPubManager.OnBannerVisibilityChangedEvent -= OnBannerVisibilityChanged;
            MoPubManager.OnInterstitialShownEvent -= OnInterstitialShown;
            MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissed;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReward;
            MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
        }

        public void AddListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener, bool once = false)
        {
            listeners.Add((i_event, i_listener, once));
        }

        public void RemoveListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener)
        {
            // Removes every matching entry, including duplicates and "once" entries not yet fired.
            listeners.RemoveAll(l => l.e == i_event && l.action == i_listener);
        }

        private void Dispatch(AdEvent i_event, string i_adUnitId)
        {
            // Iterates over a copy, so a listener that adds or removes listeners during its call
            // does not change this loop.
            var called = listeners.FindAll(l => l.e == i_event);
            // "once" entries are removed before any call, so one that re-adds itself stays
            // registered for the next event.
            listeners.RemoveAll(l => l.e == i_event && l.once);
            foreach (var l in called)
            {
                l.action(i_event, new AdEventData(i_adUnitId));
            }
        }

        private string UnitId(string i_name)
        {
            // The name must belong to this device's set; otherwise Find returns null and reading
            // id throws.
            return units.Find(u => u.name == i_name).id;
        }

        private string BannerId()
        {
            // The banner is the first BANNER unit of the set, whatever its name.
            return units.Find(u => u.type == AdType.BANNER).id;
        }

        //
        //  The first call creates the banner (the SDK shows it once loaded); later ones show it again.
        //
        public void ShowBanner()
        {
            if (bannerCreated)
            {
                MoPub.ShowBanner(BannerId(), true);
            }
            else
            {
                bannerCreated = true;
                MoPub.CreateBanner(BannerId());
            }
        }

        public void HideBanner()
        {
            MoPub.ShowBanner(BannerId(), false);
        }

        //
        //  Drops the banner, so the next ShowBanner creates and loads it anew.
        //
        public void DestroyBanner()
        {
            // Cleared before the SDK call, so the next ShowBanner creates the banner again.
            bannerCreated = false;
            MoPub.DestroyBanner(BannerId());
        }

        public bool IsBannerShown()
        {
            return bannerShown;
        }

        public bool CanShowInterstitial(string inAdUnitId)
        {
            return MoPub.IsInterstitialReady(UnitId(inAdUnitId));
        }

        public void PrepareInterstitial(string inAdUnitId)
        {
            // Skips the request when the SDK already holds a loaded ad.
            if (!CanShowInterstitial(inAdUnitId))
            {
                MoPub.RequestInterstitialAd(UnitId(inAdUnitId));
            }
        }

        public void ShowInterstitial(string inAdUnitId, bool forceShow)
        {
            // Without forceShow, a call with nothing loaded does nothing, and the game gets no
            // shown or dismissed event.
            if (forceShow || CanShowInterstitial(inAdUnitId))
            {
                MoPub.ShowInterstitialAd(UnitId(inAdUnitId));
            }
        }

        //
        //  For an interstitial that never showed: the SDK drops it and loads a new one.
        //
        public void ResetInterstitial(string inAdUnitId)
        {
            MoPub.DestroyInterstitialAd(UnitId(inAdUnitId));
            MoPub.RequestInterstitialAd(UnitId(inAdUnitId));
        }

        public bool CanShowRewardedVideo(string inAdUnitId)
        {
            return MoPub.HasRewardedVideo(UnitId(inAdUnitId));
        }

        public void ShowRewardedVideo(string adUnitName, Action<bool> onDone)
        {
            // Cleared first so a reward from an earlier video cannot count for this one; the new
            // onDone replaces any earlier one.
            rewarded = false;
            rewardedDone = onDone;
            MoPub.ShowRewardedVideo(UnitId(adUnitName));
        }

        private void OnBannerLoaded(string i_adUnitId, float i_height)
        {
            Dispatch(AdEvent.BANNER_SHOWN, i_adUnitId);
        }

        // A banner that failed to load was never made: the next ShowBanner creates it anew, even
        // when no one listened to this failure.
        private void OnBannerFailed(string i_adUnitId, string i_error)
        {
            bannerCreated = false;
            Dispatch(AdEvent.BANNER_FAILED, i_adUnitId);
        }

        private void OnBannerClicked(string i_adUnitId)
        {
            Dispatch(AdEvent.BANNER_CLICKED, i_adUnitId);
        }

        private void OnBannerVisibilityChanged(string i_adUnitId, bool i_visible)
        {
            // Both showing and hiding update this flag, and no listener is told.
            bannerShown = i_visible;
        }

        private void OnInterstitialShown(string i_adUnitId)
        {
            Dispatch(AdEvent.INTERSTITIAL_SHOWN, i_adUnitId);
        }

        // The next interstitial is loaded as soon as this one is gone.
        private void OnInterstitialDismissed(string i_adUnitId)
        {
            // i_adUnitId is the SDK id from the event, not a unit name, so it is requested as it
            // stands.
            MoPub.RequestInterstitialAd(i_adUnitId);
            Dispatch(AdEvent.INTERSTITIAL_DISMISSED, i_adUnitId);
        }

        private void OnRewardedVideoReward(string i_adUnitId, string i_label, float i_amount)
        {
            rewarded = true;
        }

        private void OnRewardedVideoClosed(string i_adUnitId)
        {
            MoPub.RequestRewardedVideo(i_adUnitId);
            // The next video is requested before the callback, so the game can check
            // CanShowRewardedVideo inside onDone; it stays false until the load completes.
            rewardedDone(rewarded);
        }
    }
}
