/*
 * Tests the terms and consent flow that runs before the game: the first-start notice, the consent
 * dialog chosen by locale, privacy settings, show-my-data and delete-my-data, offline errors,
 * translations and the signed API exchange. A static field starts a local GDPR API server once and
 * maps the API host name to it in UnityWebRequest.HostMap, so the game's requests reach it. Most
 * tests drive a separate game run through TestWorld.Play with a locale and language, then read its
 * output for API paths and screen dumps. The rest run inside InProcess, and Queue records which
 * dialogs a prepared store leads to.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Scripts.Game;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using GdprApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[Collection("Host")]
public class GdprTests
{
	/// <summary>
	/// The server gets the same hash secret the client uses, which the header-hash and signature
	/// test depends on.
	/// </summary>
	private static readonly string Api = UnityWebRequest.HostMap["gdpr-api.example"] = GdprApiServer.Start(0, ContextInitializer.GDPR_HASH_SECRET_CODE);

	private static string Play(string dir, string locale, string commands, string lang = "English")
	{
		// Tests write commands separated by ';', and they are turned into one per line.
		return TestWorld.Play(commands.Replace(';', '\n'), dir, "--locale", locale, "--lang", lang);
	}

	private static string Text(string name)
	{
		return Host.Find(name).GetComponent<Text>().text;
	}

	/// <summary>
	/// Replaced on each InProcess call; tests read mail and log lines from it after the action has
	/// run.
	/// </summary>
	private static StringWriter log;

	// Runs the action in this process with that locale, the stand-in API reachable and Console output in log.
	private static void InProcess(string locale, Action action)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		TextWriter console = Console.Out;
		log = new StringWriter();
		CultureInfo.CurrentCulture = new CultureInfo(locale);
		// A synchronized writer, so that writes coming from more than one thread go into log one
		// at a time.
		Console.SetOut(TextWriter.Synchronized(log));
		try
		{
			// Reading Api makes sure the static server has been started before the game
			// initializes.
			Assert.NotNull(Api);
			ContextInitializer.Initialize();
			action();
		}
		finally
		{
			// Restored in finally, so a failing assertion does not leave the console or the
			// culture changed for later tests.
			Console.SetOut(console);
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void FirstStartAsksTermsAndInTheEeaConsentThenNothing()
	{
		// US start: the notice only. Clicks on the menu before accepting must not reach the API or
		// start a game, no consent dialog appears, and accepting is sent.
		string us = Play(null, "en_US", "wait 1;screen;click PrivacyButton;click PrivacyOkButton;click MenuPlayButton;click NoticeAcceptButton;wait 1");
		Assert.Contains("By tapping ACCEPT", us);
		// The menu under the notice takes no touch.
		Assert.DoesNotContain("/v2/accept", us.Substring(0, us.IndexOf("> click NoticeAcceptButton")));
		Assert.DoesNotContain("[Analytics] start", us);
		Assert.DoesNotContain("Consent (", us);
		Assert.Contains("/v2/accept user", us);

		string dir = TestWorld.NewDataDir();
		// A German start shows the consent after the notice. Denying is logged and sent, and a
		// later run on the same folder shows no notice.
		string de = Play(dir, "de_DE", "wait 1;click NoticeAcceptButton;screen;click ConsentDenyButton;wait 1");
		Assert.Contains("ConsentDenyButton (0, 0) button", de);
		Assert.Contains("Consent Status Changed To : DENY", de);
		Assert.Contains("/v2/consent/deny user", de);
		Assert.DoesNotContain("Notice (", Play(dir, "de_DE", "wait 1;screen"));

		string file = Path.Combine(dir, "database.json");
		JObject db = JObject.Parse(File.ReadAllText(file));
		// Removing the original locale from the saved file makes the next start treat the player
		// as existing, which shows the existing-player notice text and asks to accept again.
		db.Remove("data_policy_original_locale");
		File.WriteAllText(file, db.ToString());
		string existing = Play(dir, "de_DE", "wait 1;screen;click NoticeAcceptButton;wait 1");
		Assert.Contains("Block Puzzle is now part of the Wellezo family", existing);
		Assert.Contains("/v2/accept user", existing);
	}

	[Fact]
	public void TextsFollowTheSystemLanguageAndTheApiContent()
	{
		string dir = TestWorld.NewDataDir();
		string it = Play(dir, "it_IT", "wait 1;screen", "Italian");
		Assert.Contains("button text=\"ACCETTO\"", it);
		Assert.Contains("text=\"Prima di giocare\"", it);
		// The Italian content shown is also written to the data folder as
		// get-language-content-Italian.
		Assert.Contains("Prima di giocare", File.ReadAllText(Path.Combine(dir, "get-language-content-Italian")));

		// Japanese has no translation, so the English texts show.
		string ja = Play(null, "ja_JP", "wait 1;screen", "Japanese");
		Assert.Contains("button text=\"ACCEPT\"", ja);
		Assert.Contains("text=\"Before You Play\"", ja);
	}

	[Fact]
	public void PrivacySettingsOpenTheLinksAndSyncAConsentChange()
	{
		string output = Play(null, "fr_FR", "wait 1;link NoticeBody tosLink;click NoticeAcceptButton;link ConsentBody privacyPolicyLink;click ConsentAcceptButton;wait 1;" +
			"click PrivacyButton;wait 1;click PrivacyTosButton;click PrivacyPolicyButton;screen;click PrivacyConsentToggle;screen;click PrivacyOkButton;wait 1", "French");
		// Both in-text links and both privacy-screen buttons open a policy URL, four in all. The
		// toggle reads Oui after consent was accepted and Annuler after it is clicked, and accept
		// is sent before deny.
		Assert.Equal(4, Regex.Matches(output, @"\[OpenURL\] https://policy.example/").Count);
		string[] screens = output.Split("> screen").Skip(1).ToArray();
		Assert.Contains("PrivacyConsentToggle (0, 0) button text=\"Oui\"", screens[0]);
		Assert.Contains("PrivacyConsentToggle (0, 0) button text=\"Annuler\"", screens[1]);
		Assert.True(output.IndexOf("/v2/consent/accept user") < output.IndexOf("/v2/consent/deny user"));
	}

	[Fact]
	public void ShowMyDataMailsACodeAndVerifiesIt()
	{
		InProcess("en-US", () =>
		{
			TestWorld.Boot();
			Host.Run(0.5f);
			Host.Click("NoticeAcceptButton");
			Host.Click("PrivacyButton");
			Host.Click("ShowMyDataButton");
			Host.Run(0.1f);
			// An invalid address and an empty code are both rejected with a message, and code "1"
			// leads to an error dialog whose OK button must exist.
			Host.Type("EmailInput", "not-an-email");
			Host.Click("EmailSubmitButton");
			Assert.Equal("Please enter a valid e-mail", Text("EmailMessage"));
			Host.Type("EmailInput", "me@example.com");
			Host.Click("EmailSubmitButton");
			Host.Run(0.5f);
			Assert.Equal("me@example.com", Text("ConfirmationEmail"));
			Host.Click("CodeSubmitButton");
			Assert.Equal("Please enter a valid code", Text("CodeMessage"));
			Host.Type("CodeInput", "1");
			Host.Click("CodeSubmitButton");
			Host.Run(0.5f);
			Assert.True(Host.Click("ErrorOkButton"));

			// ENTER CODE with an empty field asks the API for the stored email.
			Action enterCodeForStoredEmail = () =>
			{
				Host.Click("PrivacyButton");
				Host.Click("ShowMyDataButton");
				Host.Run(0.1f);
				Host.Type("EmailInput", "");
				Host.Click("EnterCodeButton");
				Host.Run(0.5f);
			};
			enterCodeForStoredEmail();
			Assert.Equal("me@example.com", Text("ConfirmationEmail"));
			Host.Click("RequestNewCodeButton");
			Host.Run(0.1f);
			Assert.NotNull(Host.Find("EmailSubmitButton"));
			Host.Click("EnterCodeButton");
			Host.Run(0.5f);
			// The six-digit code is read from the mail line the server writes to Console, which is
			// captured in log.
			Host.Type("CodeInput", Regex.Match(log.ToString(), @"\[Mail\] to me@example.com code (\d{6})").Groups[1].Value);
			Host.Click("CodeSubmitButton");
			Host.Run(0.5f);
			Assert.Equal("Success", Text("SuccessTitle"));

			// Once verified, that gives Success, not the code again.
			Host.Click("SuccessOkButton");
			enterCodeForStoredEmail();
			Assert.NotNull(Host.Find("SuccessTitle"));
			Assert.Null(Host.Find("ConfirmationEmail"));
		});
	}

	[Fact]
	public void DeleteMyDataDeletesEverythingAndQuits()
	{
		string dir = TestWorld.NewDataDir();
		// Shared steps: open the delete flow, confirm twice and dump the screen.
		string delete = "click PrivacyButton;wait 1;click DeleteMyDataButton;click DeleteYesButton;wait 1;click DeleteConfirmYesButton;wait 1;screen;";
		string ok = Play(dir, "en_US", "wait 1;click NoticeAcceptButton;wait 1;" + delete + "click DeletedOkButton");
		Assert.Contains("/v2/personal-data/delete user", ok);
		Assert.Contains("DeletedOkButton (0, 0) button", ok);
		Assert.Contains("[Quit]", ok);
		// Deleting removes the terms status from the stored data and the cached English texts, and
		// OK quits.
		Assert.DoesNotContain("data_policy_terms_of_services_status", File.ReadAllText(Path.Combine(dir, "database.json")));
		Assert.False(File.Exists(Path.Combine(dir, "get-language-content-English")));

		// A new run on the same folder shows the notice again. Left on the deleted message without
		// OK, the app quits by itself, but only after the screen dumped 8 s later.
		string timed = Play(dir, "en_US", "wait 1;screen;click NoticeAcceptButton;wait 1;" + delete + "wait 8;screen;wait 3");
		Assert.Contains("NoticeAcceptButton (0, 0) button", timed);
		Assert.True(timed.IndexOf("[Quit]") > timed.LastIndexOf("> screen"));
	}

	[Fact]
	public void OfflineShowsTheConnectionErrorAndBringsTheConsentBack()
	{
		// With the network off, the consent link shows the connection error instead of opening a
		// URL. OK brings the consent back, and the privacy button also gives the error while
		// offline.
		string output = Play(null, "it_IT", "wait 1;click NoticeAcceptButton;net off;link ConsentBody privacyPolicyLink;wait 1;screen;click ErrorOkButton;screen;" +
			"click ConsentAcceptButton;click PrivacyButton;screen", "Italian");
		string[] screens = output.Split("> screen").Skip(1).ToArray();
		Assert.Contains("text=\"Errore di connessione\"", screens[0]);
		Assert.Contains("ConsentAcceptButton (0, 0) button", screens[1]);
		Assert.Contains("text=\"Errore di connessione\"", screens[2]);
		Assert.DoesNotContain("[OpenURL]", output);
	}

	[Fact]
	public void ALocaleChangeOnResumeOffersTheConsent()
	{
		// Switching to a German locale during an app pause makes the resume show the consent that
		// the US start skipped; accepting it is logged.
		string output = Play(null, "en_US", "wait 1;click NoticeAcceptButton;wait 1;screen;locale de_DE;pause;resume;wait 1;screen;click ConsentAcceptButton");
		string[] screens = output.Split("> screen").Skip(1).ToArray();
		Assert.DoesNotContain("Consent (", screens[0]);
		Assert.Contains("ConsentAcceptButton (0, 0) button", screens[1]);
		Assert.Contains("Consent Status Changed To : ACCEPT", output);
	}

	// Starts the services on a data folder prepared by an earlier start and answers every queued
	// dialog; returns what showed, then "boot" when gdpr-boot-complete came.
	private static string Queue(string locale, Action<IPersistencyService> prepare, bool skipConsent = false)
	{
		string shown = "";
		InProcess(locale, () =>
		{
			string dir = TestWorld.NewDataDir();
			TestWorld.Services(dir);
			prepare(GameServices.GetDB());
			GameServices.Destroy();
			Host.Reset(dir);
			// Sets the skip-consent flag in the shared context before the services start.
			Context.GetInstance().SetData("GDPRClientService", "GDPRSkipConsentApproval", skipConsent);
			// A one-shot listener appends "boot"; its place in the string shows whether the boot
			// event came after the dialogs.
			EventDispatcher.AddEventListener("gdpr-boot-complete", (type, payload) => shown += "boot", true);
			GameServices.Initialize(() => { });
			// Three rounds of 0.2 s allow a notice followed by a consent. Each round names what is
			// on screen, telling the existing-player notice apart by the game name in its body,
			// then accepts the notice or, if none is there, the consent.
			for (int i = 0; i < 3; i++)
			{
				Host.Run(0.2f);
				if (Host.Find("Notice") != null)
				{
					shown += Text("NoticeBody").Contains(GDPRDialogController.GameName) ? "Existing " : "Notice ";
				}
				shown += Host.Find("Consent") != null ? "Consent " : "";
				if (!Host.Click("NoticeAcceptButton"))
				{
					Host.Click("ConsentAcceptButton");
				}
			}
		});
		return shown;
	}

	[Fact]
	public void BuildDialogQueueBranches()
	{
		Action<IPersistencyService> fresh = db => db.DeleteAll();
		Action<IPersistencyService> accepted = db => db.SetBool("data_policy_terms_of_services_status", true, true);
		// Fresh US: notice only. Fresh German: notice then consent. Terms accepted but original
		// locale removed: existing-player notice. Accepted in German: consent only. With the skip
		// flag or the consent already shown once: nothing before boot.
		Assert.Equal("Notice boot", Queue("en-US", fresh));
		Assert.Equal("Notice Consent boot", Queue("de-DE", fresh));
		Assert.Equal("Existing boot", Queue("en-US", db => { accepted(db); db.Remove("data_policy_original_locale"); }));
		Assert.Equal("Consent boot", Queue("de-DE", accepted));
		Assert.Equal("boot", Queue("de-DE", accepted, true));
		Assert.Equal("boot", Queue("de-DE", db => { accepted(db); db.SetBool("data_policy_consent_showed_once", true, true); }));
	}

	[Fact]
	public void RequestHeaderHashAndResponseSignatureAreChecked()
	{
		InProcess("en-US", () =>
		{
			Host.Reset();
			// Sets the given hash secret in the context, sends an AcceptToS request and waits up
			// to 5 s. It returns the response text, or "error " plus the error.
			Func<string, string> accept = secret =>
			{
				Context.GetInstance().SetData("GDPRClientService", "HashSecretCode", secret);
				var adapter = new BrataRenGDPRClientAPIAdapter();
				string result = null;
				var request = new AcceptToSRequest { AppID = "app", AppVersion = "1", Platform = "p", SDKVersion = "s", UserID = "u", Language = "English" };
				adapter.AcceptToS(request, (response, text) => result = text, (error, text) => result = "error " + error.Error);
				Host.RunUntil(() => result != null, 5);
				return result;
			};
			// With a wrong secret, the server rejects the request's header hash.
			Assert.Contains("invalid header", accept("wrong secret"));
			string signed = accept(ContextInitializer.GDPR_HASH_SECRET_CODE);
			var response = JsonConvert.DeserializeObject<AcceptToSResponse>(signed);
			MethodInfo validate = typeof(BrataRenGDPRClientAPIAdapter).GetMethod("validateAPIResponse", BindingFlags.Instance | BindingFlags.NonPublic);
			Func<bool> valid = () => (bool)validate.Invoke(new BrataRenGDPRClientAPIAdapter(), new object[] { response, ContextInitializer.GDPR_HASH_SECRET_CODE });
			Assert.True(valid());
			// Raising the timestamp by one must fail the signature check, so the timestamp is part
			// of what is signed.
			response.DataTimestamp++;
			Assert.False(valid());
		});
	}

	[Fact]
	public void TranslatorFollowsTheSystemLanguageAndTheCachedContentOffline()
	{
		// German maps to DE, and Japanese falls back to EN. JSON content replaces only the keys it
		// holds: the title becomes Hello and the accept text stays ACCEPT.
		Translator.SwitchTranslationViaSystemLanguage(SystemLanguage.German);
		Assert.Equal(SupportedLanguage.DE, Translator.Instance.Language);
		Translator.SwitchTranslationViaSystemLanguage(SystemLanguage.Japanese);
		Assert.Equal(SupportedLanguage.EN, Translator.Instance.Language);
		Translator.Instance.SetTranslationsFromJSON("{\"status\":\"ok\",\"content\":{\"Notice_Title\":\"Hello\"}}");
		Assert.Equal("Hello", Translator.Instance.Translate(Phrase.Notice_Title));
		Assert.Equal("ACCEPT", Translator.Instance.Translate(Phrase.Notice_Accept));

		InProcess("en-US", () =>
		{
			string dir = TestWorld.NewDataDir();
			// With Spanish as the system language and no network, the title must come from this
			// cached file. The accept text, which the file lacks, comes from the Spanish defaults.
			File.WriteAllText(Path.Combine(dir, "get-language-content-Spanish"), "{\"content\":{\"Notice_Title\":\"Aviso guardado\"}}");
			TestWorld.Services(dir);
			GameServices.Destroy();
			Host.Reset(dir);
			Application.systemLanguage = SystemLanguage.Spanish;
			Application.internetReachability = NetworkReachability.NotReachable;
			GameServices.Initialize(() => { });
			Host.Frame();
			Assert.Equal("Aviso guardado", Text("NoticeTitle"));
			Assert.Equal("Aceptar", Text("NoticeAcceptButton"));
		});
	}

	[Fact]
	public void OfflineErrorPutsTheCurrentNoticeBack()
	{
		InProcess("en-US", () =>
		{
			TestWorld.Services();
			Host.Run(0.2f);
			var controller = UnityEngine.Object.FindObjectOfType<GDPRDialogController>();
			// Going offline before tapping the terms link switches to the error dialog. OK returns
			// to the notice, and no URL is opened.
			Application.internetReachability = NetworkReachability.NotReachable;
			Assert.True(Host.Link("NoticeBody", "tosLink"));
			Host.Run(0.1f);
			Assert.Equal(GDPRDialogController.DialogType.Error, controller.CurrentDialogType);
			Assert.Equal("Connection Error", Text("ErrorTitle"));
			Host.Click("ErrorOkButton");
			Assert.Equal(GDPRDialogController.DialogType.Notice, controller.CurrentDialogType);
			Assert.Empty(Host.OpenedUrls);
		});
	}
}
