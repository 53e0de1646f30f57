// Stand-in for the MoPub Unity SDK (the ad network plug-in): no network, no real ads. A unit whose
// id is empty fails to load, any other loads LOAD_SECONDS after the request. A banner shows once
// loaded unless hidden. A shown interstitial or rewarded video is a full-screen "MoPubAd" object:
// its CloseAdButton closes it, or it closes by itself after AD_SECONDS; a rewarded video always
// grants its reward. Every call is printed as "[MoPub] ...".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MoPub
{
	private const float LOAD_SECONDS = 1f, AD_SECONDS = 5f;
	private static readonly HashSet<string> loaded = new HashSet<string>();
	private static readonly Dictionary<string, bool> banners = new Dictionary<string, bool>(); // created banner -> wanted visible

	public static bool CanCollectPersonalInfo { get; private set; }

	public static void GrantConsent() { Print("grant consent"); CanCollectPersonalInfo = true; }
	public static void RevokeConsent() { Print("revoke consent"); CanCollectPersonalInfo = false; }

	public static void CreateBanner(string adUnitId)
	{
		Print("create banner '" + adUnitId + "'");
		banners[adUnitId] = true;
		Load(adUnitId, () => { if (banners.ContainsKey(adUnitId)) { Banner(adUnitId, () => loaded.Add(adUnitId)); MoPubManager.EmitAdLoaded(adUnitId); } },
			() => { if (banners.ContainsKey(adUnitId)) MoPubManager.EmitAdFailed(adUnitId, "no ad unit id"); });
	}

	public static void ShowBanner(string adUnitId, bool shouldShow) { Banner(adUnitId, () => { if (banners.ContainsKey(adUnitId)) banners[adUnitId] = shouldShow; }); }
	public static void DestroyBanner(string adUnitId) { Print("destroy banner '" + adUnitId + "'"); Banner(adUnitId, () => { banners.Remove(adUnitId); loaded.Remove(adUnitId); }); }

	public static void RequestInterstitialAd(string adUnitId) { Print("request interstitial '" + adUnitId + "'"); Load(adUnitId, () => loaded.Add(adUnitId)); }
	public static bool IsInterstitialReady(string adUnitId) { return loaded.Contains(adUnitId); }
	public static void DestroyInterstitialAd(string adUnitId) { loaded.Remove(adUnitId); }
	public static void ShowInterstitialAd(string adUnitId) { ShowAd(adUnitId, MoPubManager.EmitInterstitialShown, MoPubManager.EmitInterstitialDismissed); }

	public static void RequestRewardedVideo(string adUnitId) { Print("request rewarded video '" + adUnitId + "'"); Load(adUnitId, () => loaded.Add(adUnitId)); }
	public static bool HasRewardedVideo(string adUnitId) { return loaded.Contains(adUnitId); }
	public static void ShowRewardedVideo(string adUnitId) { ShowAd(adUnitId, id => { }, MoPubManager.EmitRewardedVideoClosed); }

	private static void Print(string message) { Debug.Log("[MoPub] " + message); }

	private static void Load(string adUnitId, Action done, Action failed = null)
	{
		LeanTween.delayedCall(LOAD_SECONDS, () =>
		{
			if (adUnitId != "") { done(); return; }
			Print("no ad for ''");
			failed?.Invoke();
		});
	}

	// Runs a change to a banner and reports its visibility when that changed.
	private static void Banner(string adUnitId, Action change)
	{
		bool was = Visible(adUnitId);
		change();
		if (Visible(adUnitId) != was) MoPubManager.EmitBannerVisibilityChanged(adUnitId, !was);
	}

	private static bool Visible(string adUnitId) { bool wanted; return banners.TryGetValue(adUnitId, out wanted) && wanted && loaded.Contains(adUnitId); }

	private static void ShowAd(string adUnitId, Action<string> shown, Action<string> closed)
	{
		if (!loaded.Remove(adUnitId)) { Print("nothing loaded to show for '" + adUnitId + "'"); return; }
		Print("show '" + adUnitId + "'");
		var ad = new GameObject("MoPubAd");
		ad.AddComponent<Canvas>().sortingOrder = short.MaxValue; // over everything the game draws
		ad.AddComponent<Image>();
		ad.AddComponent<Text>().text = "Ad " + adUnitId;
		var close = new GameObject("CloseAdButton");
		close.transform.SetParent(ad.transform, false);
		Action dismiss = () =>
		{
			if (ad == null) return;
			Print("closed '" + adUnitId + "'");
			UnityEngine.Object.Destroy(ad);
			closed(adUnitId);
		};
		close.AddComponent<Button>().onClick.AddListener(() => dismiss());
		LeanTween.delayedCall(AD_SECONDS, dismiss);
		shown(adUnitId);
	}
}

// Stand-in for the MoPub SDK's callback receiver: the events the SDK sends back.
public static class MoPubManager
{
	public static event Action<string, float> OnAdLoadedEvent;
	public static event Action<string, string> OnAdFailedEvent;
	public static event Action<string> OnAdClickedEvent;
	public static event Action<string, bool> OnBannerVisibilityChangedEvent;
	public static event Action<string> OnInterstitialShownEvent;
	public static event Action<string> OnInterstitialDismissedEvent;
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
	public static event Action<string> OnRewardedVideoClosedEvent;

	internal static void EmitAdLoaded(string adUnitId) { OnAdLoadedEvent?.Invoke(adUnitId, 50f); }
	internal static void EmitAdFailed(string adUnitId, string error) { OnAdFailedEvent?.Invoke(adUnitId, error); }
	internal static void EmitBannerVisibilityChanged(string adUnitId, bool visible) { OnBannerVisibilityChangedEvent?.Invoke(adUnitId, visible); }
	internal static void EmitInterstitialShown(string adUnitId) { OnInterstitialShownEvent?.Invoke(adUnitId); }
	internal static void EmitInterstitialDismissed(string adUnitId) { OnInterstitialDismissedEvent?.Invoke(adUnitId); }

	internal static void EmitRewardedVideoClosed(string adUnitId)
	{
		OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
		OnRewardedVideoClosedEvent?.Invoke(adUnitId);
	}
}
