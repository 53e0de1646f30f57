/*
 * Tests the game's advertising flow end to end by running scripted sessions and checking the text
 * they print. Most tests pass a script of wait, click, drag and screen commands to TestWorld.Play,
 * then search the returned log for MoPub calls, screen dumps and the CrossPromoBanner or MoPubAd
 * objects. Others boot through TestWorld and advance time with Host.Run, reaching the adapter
 * through GameServices and counting events with listeners. The ads state, MoPubAdConfig.TestMode,
 * Screen and the event hooks are static and shared, so tests set them before use and undo some of
 * them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Game;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.DataPolicy;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which these tests need because they
/// share the host's static engine and ad state.
/// </summary>
[Collection("Host")]
public class AdsTests
{
    /// <summary>
    /// The unit id with the single quotes the log puts around it, so Count matches only show lines
    /// for this exact unit.
    /// </summary>
    private const string INTERSTITIAL = "'YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID'";

    /// <summary>
    /// Regex.Escape makes the brackets in "[MoPub]" literal text rather than a character class, and
    /// the count is of non-overlapping matches.
    /// </summary>
    private static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    /// <summary>
    /// The cast throws InvalidCastException if the advertising service is any other type.
    /// </summary>
    private static MoPubAdapter Ads() { return (MoPubAdapter)GameServices.GetAdvertising(); }

    private static void SetBannerId(string id)
    {
        // FindIndex gives -1 when no banner unit exists, and the indexer then throws.
        int i = Ads().units.FindIndex(u => u.type == AdType.BANNER);
        // Replaces the whole entry with a new AdUnitInfo that keeps the device type and changes
        // only the id.
        Ads().units[i] = new AdUnitInfo(Ads().units[i].deviceType, "BANNER", id, AdType.BANNER);
    }

    /// <summary>
    /// Shared start for the tests that drive Host directly: boot, accept the notice, then open a
    /// board.
    /// </summary>
    private static void BootAndPlay()
    {
        TestWorld.Boot();
        TestWorld.AcceptNotice();
        Host.Click("MenuPlayButton");
    }

    [Fact]
    public void BannerIsAskedAtGameStartAndGdprEndAndCrossPromoTakesTheFailedSlotUntilTheBoardEnds()
    {
        // A saved game resumes at once under the notice of a player who has not accepted it yet.
        string dir = GameplayTests.Save(null, (r, c) => false, 0, "1", null, null);
        string o = TestWorld.Play("wait 3\ndrag -3 -6.36 0 0\nscreen\nclick NoticeAcceptButton\nwait 14\nscreen\nclick BackButton\nwait 1\nscreen", dir);
        // screens[0] holds the log before the first screen command, and each later part begins
        // with one screen dump followed by the log of the commands up to the next screen.
        string[] screens = o.Split("> screen");
        // The banner is first asked with an empty id while the notice still covers the board.
        Assert.Contains("[MoPub] create banner ''", screens[0]);
        Assert.Contains("? drag", screens[0]); // the board under the notice takes no touch
        // Within 3 s the empty-id banner has failed, and the cross-promo banner has taken its
        // slot.
        Assert.Contains("CrossPromoBanner (0, 0) text=\"Play Hexa Blocks\"", screens[1]);
        // Searching only after the accept click proves the banner is asked again when the notice
        // ends.
        Assert.Contains("[MoPub] create banner ''", screens[1].Substring(screens[1].IndexOf("> click NoticeAcceptButton")));
        // The second failure showed the next creative, the 10 s change the one after.
        Assert.Contains("CrossPromoBanner (0, 0) text=\"Play Color Sort\"", screens[2]);
        // After Back ends the board, the cross-promo banner is gone.
        Assert.DoesNotContain("CrossPromoBanner", screens[3]);
    }

    [Fact]
    public void InterstitialShowsWhenTheLastTrayPieceIsPlaced()
    {
        // The pieces are random: each slot tries several spots on the empty grid until one fits.
        var drags = from slot in new[] { -3, 0, 3 } from t in new[] { (-1.5, 0.3), (1.7, -2.9), (1.7, 0.3), (-1.5, -2.9), (0.1, -1.3) }
                    select FormattableString.Invariant($"drag {slot} -6.36 {t.Item1} {t.Item2}");
        string o = TestWorld.Play("wait 1\nclick NoticeAcceptButton\nclick MenuPlayButton\nwait 2\n" + string.Join("\n", drags) + "\nwait 0.3\nscreen");
        Assert.Equal(1, Count(o, "[MoPub] show " + INTERSTITIAL));
        // Comparing first positions shows the interstitial appears only after analytics logged the
        // game start; the assertion above already ensures the show line exists.
        Assert.True(o.IndexOf("[MoPub] show ") > o.IndexOf("[Analytics] start"));
    }

    [Fact]
    public void BoardEndWaitsForTheInterstitialToBeClosed()
    {
        // Back ends the board, the click on PauseButton must miss because the ad covers the
        // screen, and CloseAdButton dismisses the ad.
        string o = TestWorld.Play("wait 1\nclick NoticeAcceptButton\nclick MenuPlayButton\nwait 2\nclick BackButton\nwait 1\nscreen\nclick PauseButton\nclick CloseAdButton\nwait 1\nscreen");
        string[] screens = o.Split("> screen");
        Assert.Contains("[Promise] Showing Interstitial.", screens[0]);
        Assert.Contains("MoPubAd (0, 0) text=\"Ad YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID\"", screens[1]);
        Assert.DoesNotContain("MenuPlayButton", screens[1]);
        Assert.Contains("? click PauseButton", screens[1]); // the ad covers the game screen
        Assert.DoesNotContain("MoPubAd", screens[2]);
        Assert.Contains("MenuPlayButton", screens[2]);
    }

    [Fact]
    public void TabletScreenTakesTabletUnitsAndFacebookTestModeReachesTheAndroidPlugin()
    {
        // A 1536x2048 screen is 3:4, a tablet shape, so tablet unit ids are requested.
        string o = TestWorld.Play("wait 1\nclick NoticeAcceptButton\nclick MenuPlayButton\nwait 1", null, "--screen", "1536x2048");
        Assert.Contains("[MoPub] request rewarded video 'YOUR_TABLET_REWARDED_AD_UNIT_ID'", o);
        Assert.Contains("[MoPub] request interstitial 'YOUR_TABLET_INTERSTITIAL_AD_UNIT_ID'", o);

        FacebookTestUtil.ToggleFacebookTestMode();
        // Calls keeps every CallStatic in order, so Last is the call made by the toggle just
        // above.
        Assert.Equal("com.brataren.framework.ads.FacebookUtil.toogleTestMode", AndroidJavaClass.Calls.Last());
    }

    [Fact]
    public void ConsentAnswerInTheGdprFlowReachesTheAdSdk()
    {
        string o = TestWorld.Play("wait 1\nclick NoticeAcceptButton\nwait 1\nclick ConsentAcceptButton\nwait 1", null, "--locale", "de_DE");
        // Cutting the log at the click shows the grant comes from the consent answer, not from
        // startup.
        Assert.Contains("[MoPub] grant consent", o.Substring(o.IndexOf("> click ConsentAcceptButton")));
    }

    [Fact]
    public void BannerFailureKeepsOneRetryAndCrossPromoAndStopsRetryingAfterAFirstSuccess()
    {
        BootAndPlay();
        int fails = 0;
        // Counts every failed ad, whatever the unit; the handler is removed in finally so later
        // tests don't keep incrementing it.
        Action<string, string> count = (id, error) => fails++;
        MoPubManager.OnAdFailedEvent += count;
        try
        {
            Host.Run(1.5f); // failed at 1 s: retry due at 16 s
            Assert.NotNull(Host.Find("CrossPromoBanner"));
            UnityEngine.Object.FindObjectOfType<Board>().ShowBanner(); // fails at 2.5 s: the retry moves to 17.5 s
            Host.Run(15.8f); // past 17 s, when a kept first retry would have failed
            // At 1.5 + 15.8 = 17.3 s only the failures at 1 s and 2.5 s have happened, so the
            // retry first due at 16 s was really moved.
            Assert.Equal(2, fails);

            SetBannerId("b1");
            // Time reaches 19.3 s, past the retry at 17.5 s, which now asks for b1 and succeeds.
            Host.Run(2); // the retry loads b1
            Assert.True(Ads().IsBannerShown());
            Assert.Null(Host.Find("CrossPromoBanner"));

            Ads().DestroyBanner();
            SetBannerId("");
            Ads().ShowBanner();
            Host.Run(20);
            // Twenty seconds covers the new failure and any retry fifteen seconds after it, so
            // exactly three failures shows no retry follows once a banner has loaded.
            Assert.Equal(3, fails);
            Assert.NotNull(Host.Find("CrossPromoBanner"));
        }
        finally
        {
            MoPubManager.OnAdFailedEvent -= count;
        }
    }

    [Fact]
    public void BannerFailingAfterItsBoardLeftIsAskedAgainByTheNextGame()
    {
        BootAndPlay();
        Host.Run(0.5f);
        Host.Click("BackButton");
        Host.Run(7); // the failure comes when no board listens
        Host.Click("MenuPlayButton");
        Host.Run(1.5f);
        Assert.NotNull(Host.Find("CrossPromoBanner"));
    }

    [Fact]
    public void InterstitialThatNeverShowsEndsTheBoardOnceAfterTheFailsafe()
    {
        BootAndPlay();
        Host.Run(2);
        int lost = 0;
        // Counts how many times the board ends as lost.
        UIBridge.AddListener(GameEvent.GameLost, (type, payload) => lost++);
        Host.Click("BackButton");
        // Another show takes the loaded interstitial before the board's own show.
        Ads().ShowInterstitial("INTERSTITIAL", false);
        Host.Run(0.7f);
        // The failsafe ends the board between 0.7 s and 0.9 s after Back, and only once.
        Assert.Equal(0, lost);
        Host.Run(0.2f);
        Assert.Equal(1, lost);
        Host.Click("CloseAdButton"); // a late dismiss resolves nothing more
        Host.Run(2);
        Assert.Equal(1, lost);
        // Once the late dismiss is handled, the interstitial unit is ready again.
        Assert.True(Ads().CanShowInterstitial("INTERSTITIAL"));
    }

    [Fact]
    public void BatchInterstitialWaitsTwoMinutesAndSkipsResumedGamesAcrossRestarts()
    {
        string dir = TestWorld.NewDataDir();
        // Starting services on a fresh data folder, then destroying and restarting them on the
        // same folder, stands in for an app restart with saved state kept.
        TestWorld.Services(dir);
        ABTestInterstitialManager ab = ABTestInterstitialManager.Instance;
        // With no show recorded yet, an interstitial is allowed.
        Assert.True(ab.IsShowInterstitial());
        ab.SetInterstitialShowTime(DateTime.UtcNow.AddSeconds(-100));
        ab.SetInterstitialShowed(true);
        GameServices.Destroy();

        TestWorld.Services(dir);
        // A show 100 s ago survives the restart and is under the two-minute gap, so none is
        // allowed; moving it to 121 s ago allows it again.
        Assert.False(ab.IsShowInterstitial());
        ab.SetInterstitialShowTime(DateTime.UtcNow.AddSeconds(-121));
        Assert.True(ab.IsShowInterstitial());
        // A resumed saved game blocks the interstitial until the flag is cleared.
        ab.SetSavedGame(true);
        Assert.False(ab.IsShowInterstitial());
        ab.SetSavedGame(false);
        Assert.True(ab.IsShowInterstitial());
    }

    [Fact]
    public void UnitsFollowTheScreenAspectAndTestMode()
    {
        Func<int, int, bool, IEnumerable<string>> ids = (w, h, test) =>
        {
            Screen.width = w;
            Screen.height = h;
            // TestMode is reset to false right after the adapter is built so later tests see the
            // default.
            MoPubAdConfig.TestMode = test;
            var ads = new MoPubAdapter();
            ads.Awake();
            ads.Destroy();
            MoPubAdConfig.TestMode = false;
            return ads.units.Select(u => u.id);
        };
        // 16:10 is a tablet, 16:9 a phone, whichever way the screen is held.
        Assert.Equal(new[] { "", "YOUR_TABLET_TEST_INTERSTITIAL_AD_UNIT_ID", "YOUR_TABLET_REWARDED_AD_UNIT_ID" }, ids(1600, 1000, true));
        Assert.Equal(new[] { "YOUR_MOBILE_REWARDED_AD_UNIT_ID", "YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID", "" }, ids(1920, 1080, false));
    }

    [Fact]
    public void ConsentChangeGrantsOrRevokesAndIgnoresAPayloadWithoutStatus()
    {
        TestWorld.Boot();
        // Sends a consent-change event whose payload carries the status under its key, or an empty
        // payload when status is null.
        Action<object> change = status => EventDispatcher.DispatchEvent("gdpr-consent-change",
            status == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "gdpr-consent-change-payload-concent-status", status } });
        change((int)ConsentStatus.ACCEPT);
        Assert.True(MoPub.CanCollectPersonalInfo);
        change(null);
        // A payload with no status leaves the earlier grant in place.
        Assert.True(MoPub.CanCollectPersonalInfo);
        change((int)ConsentStatus.DENY);
        Assert.False(MoPub.CanCollectPersonalInfo);
    }
}
