using System;

namespace BrataRen.Framework.Services.Advertising
{
    //
    //  The ad service the game talks to: banner, interstitials and rewarded videos by unit name
    //  ("BANNER", "INTERSTITIAL", "REWARDED_VID"), and the events it sends back.
    //
    public interface IAdvertisingService
    {
        // 'once' drops the listener after its first call.
        void AddListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener, bool once = false);
        void RemoveListener(AdEvent i_event, Action<AdEvent, AdEventData> i_listener);
        void ShowBanner();
        void HideBanner();
        bool IsBannerShown();
        bool CanShowInterstitial(string inAdUnitId);
        // forceShow asks the SDK to show even when no interstitial is loaded (it may then never show).
        void ShowInterstitial(string inAdUnitId, bool forceShow);
        bool CanShowRewardedVideo(string inAdUnitId);
        void PrepareInterstitial(string inAdUnitId);
        // onDone(true) when the player earned the reward, once the video is closed.
        void ShowRewardedVideo(string adUnitName, Action<bool> onDone);
    }
}
