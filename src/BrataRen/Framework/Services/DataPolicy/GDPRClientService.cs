/*
 * Runs the data-policy flow at startup and keeps it going afterwards. It loads cached
 * translations, builds a dialog canvas from a prefab, and queues a terms notice and a consent
 * dialog depending on persisted flags and locale. When the queue finishes, it sends accepted terms
 * and consent to a server through an API adapter and dispatches a boot-complete event. Persisted
 * state lives in the persistence service under fixed keys. Dialog controller events are routed to
 * handlers here, which write that state, send server requests, track analytics funnel steps and
 * open follow-up dialogs. Awake must run before Start, and Start needs the injected services to be
 * present.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Context;
using BrataRen.Framework.Context.AppContext;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.UI;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.DataPolicy
{
  /// <summary>
  /// The three fields marked ServiceDependency are filled from outside this class. Start and
  /// sendGDPRClientAnalyticsEvent treat a null value as a failed injection and log it as critical.
  /// </summary>
  public class GDPRClientService : AbstractService, IService, IGDPRClientService
  {
    [ServiceDependency(typeof(IPersistencyService))]
    private readonly IPersistencyService persistenceService;

    [ServiceDependency(typeof(IUserService))]
    private readonly IUserService userService;

    [ServiceDependency(typeof(IAnalyticsService))]
    private readonly IAnalyticsService analyticsService;

    /// <summary>
    /// The file name includes the system language, so each system language gets its own cache file.
    /// createDialog reads this file, and Start's language request writes it after a successful
    /// download.
    /// </summary>
    private string translationCachePath
    {
      get { return Application.persistentDataPath + "/get-language-content-" + Application.systemLanguage; }
    }

    private IGDPRClientAPIAdapter adapter;

    /// <summary>
    /// Captured once in Start from the screen size. It picks the canvas reference resolution and is
    /// passed to every buildDialogQueue call.
    /// </summary>
    private ScreenOrientation screenOrientation;
    private Coroutine timeoutListener;
    /// <summary>
    /// Set from the context in Start, or by OverrideRollbackTimeScaleValue.
    /// </summary>
    private float rollbackTimeScale;

    private GDPRDialogController dialogController;
    /// <summary>
    /// Called after a successful server-side delete, before the quit is scheduled. It is null when
    /// the private constructor was used, and the call site checks for that.
    /// </summary>
    private GDPRClientServiceConsts.DeleteDataFromDevice onDeleteDataFromDevice;

    // Application Pause Detection
    private const string APPLICATION_PAUSE_NOTIFIER_NAME = "ApplicationPauseNotifier";
    /// <summary>
    /// Cached notifier. The scene-change handler resets it to null so the next lookup finds or
    /// creates the notifier in the new scene.
    /// </summary>
    ApplicationPauseNotifier applicationPauseNotifier;

    /// <summary>
    /// Persisted locale from an earlier launch. Null or empty means none was recorded, which
    /// buildDialogQueue treats as a first run or as a player who accepted terms earlier.
    /// </summary>
    string originalLocale;
    string currentLocale;

    private GDPRClientService() : base(null) {}

    /// <summary>
    /// The delegate stays null if the private constructor is used instead of this one.
    /// </summary>
    public GDPRClientService(GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDevice) : base(null)
    {
      this.onDeleteDataFromDevice = i_onDeleteDataFromDevice;
    }

    /// <summary>
    /// Start uses both the logger and the adapter, so Awake must run first.
    /// </summary>
    public void Awake()
    {
      logger = GGLogger.GetLogWriter(typeof(GDPRClientService), false);
      adapter = new BrataRenGDPRClientAPIAdapter();
    }

    /// <summary>
    /// Start GDPRClientService to handle Data Policy processes.
    /// </summary>
    public void Start()
    {
      // Returning here skips dialogs, syncing and the boot-complete event entirely.
      if(persistenceService == null)
      {
        logger.Critical("Service dependency did not work");
        return;
      }
      if (userService == null)
      {
        logger.Critical("Service dependency did not work");
        return;
      }

      // The screen counts as landscape only when it is strictly wider than tall. For example,
      // 1920x1080 gives LandscapeLeft, while 1080x1920 or a square screen gives Portrait.
      this.screenOrientation = Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

      // Both values are read before buildDialogQueue runs. The queue decisions use these startup
      // snapshots, not values changed later by dialog answers.
      bool localTermsOfServiceStatus = this.getTermsOfServiceStatus();
      ConsentStatus localConsentStatus = this.GetConsentStatus();

      // The stored value is read before the original-locale write further down. As a result,
      // buildDialogQueue sees the previous launch's value, not the one this launch stores.
      originalLocale = this.getOriginalLocale();
      currentLocale = AppSettings.CurrentLocale;

      // The translator language is switched before createDialog loads the cached JSON for that
      // same system language.
      Translator.SwitchTranslationViaSystemLanguage(Application.systemLanguage);

      this.setConfigValuesFromContext();

      // The || short-circuits. If the dialog cannot be created, no queue is built. If the queue
      // ends up empty, completeProcess runs at once without showing anything.
      if (this.createDialog() == false || this.buildDialogQueue(localTermsOfServiceStatus, localConsentStatus, this.screenOrientation) == false)
      {
        this.completeProcess();
      }
      else if (this.isInternetReachable())
      {
        // Dequeue is held back until the language request succeeds or fails, so the first dialog
        // can use freshly downloaded text.
        dialogController.ShowLoading();
        var request = new GetLanguageContentRequest();
        request.AppID = GGApp.AppID;
        request.AppVersion = GGApp.AppVersion;
        request.Header = null;
        request.Platform = GGApp.PlatformStr;
        request.SDKVersion = "0.2.10";
        request.UserID = userService.GetUserID();
        request.Language = Application.systemLanguage.ToString();

        // A failed cache write is only logged. The downloaded text is still applied and the queue
        // still advances.
        adapter.GetLanguageContentRequest(request, (GGBaseAPIResponse response, string text) =>{
          try
          {
            logger.Debug("Caching language response: " + this.translationCachePath);
            File.WriteAllText(this.translationCachePath, text);
          }
          catch (Exception ex)
          {
            logger.Critical(ex.Message);
          }
          Translator.Instance.SetTranslationsFromJSON(text);
          dialogController.HideLoading();
          dialogController.Dequeue();

        }, (GGErrorAPIResponse response, string text) => {
          // On failure the translations loaded from the cache file, if any, stay in effect.
          logger.Warning("GetLanguageContentRequest failed.");
          dialogController.HideLoading();
          dialogController.Dequeue();
        });
      }
      else
      {
        // When offline, the queue starts with whatever createDialog loaded from the cache.
        dialogController.Dequeue();
      }

      // Keep the original locale setting before writing the last locale.
      if (string.IsNullOrEmpty(originalLocale) || originalLocale != currentLocale)
      {
        // This runs after the queue was built, so it cannot affect this launch's dialogs. For
        // example, if "en" is stored and the current locale is "de", then "de" is stored. An empty
        // stored value is replaced by the current locale.
        this.setOriginalLocale(currentLocale);
      }

      // The last locale is written on every start. syncConsentStatusIfNecessary sends it as the
      // request locale.
      this.setLastLocale(currentLocale);
    }

    public void Destroy()
    {

    }

    /// <summary>
    /// Returns true only when the privacy-settings dialog was requested. Offline, it shows a
    /// connection error if a controller exists, or only logs if not, and returns false. It also
    /// returns false when the dialog cannot be created.
    /// </summary>
    public bool ShowPrivacyPolicySettings()
    {
      bool result = false;

      if (this.isInternetReachable() == false)
      {
        if (this.dialogController != null)
        {
          this.dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object> {
            {DialogOptions.CONNECTION_ERROR, true}
          });
        }
        else
        {
          logger.Critical("Internet is not reachable and DialogController is not instantiating.");
        }
        return result;
      }

      // If Start returned early or createDialog failed there, the controller is created here on
      // demand. That also subscribes all handlers, including completeProcess on queue completion.
      if (this.dialogController != null || (this.dialogController == null && this.createDialog()))
      {
        var status = this.GetConsentStatus();
        // skipConsentIfNeeded is true when consent was shown before or already answered, and
        // skipping is not configured. Example: ACCEPT with no skip config gives SKIP_CONSENT
        // false. NO_RESPONSE never shown gives SKIP_CONSENT true. With skipping configured,
        // SKIP_CONSENT is always true.
        var skipConsentIfNeeded = (this.getConsentShowedOnce() || status != ConsentStatus.NO_RESPONSE) && this.IsConsentDialogSkippingNeeded() == false;
        this.dialogController.ShowDialog(GDPRDialogController.DialogType.PrivacySettings,
          new Dictionary<DialogOptions, object>
          {
            {DialogOptions.SKIP_CONSENT, !skipConsentIfNeeded},
            {DialogOptions.CONSENT_STATUS, status}
          });
        result = true;
      }

      return result;
    }

    /// <summary>
    /// If called before Start, the value is overwritten when Start reads the context.
    /// </summary>
    public void OverrideRollbackTimeScaleValue(float i_rollbackValue)
    {
      this.rollbackTimeScale = i_rollbackValue;
    }

    public ConsentStatus GetConsentStatus()
    {
      // Stored as an int. NO_RESPONSE is returned when the key is missing, and it is written back
      // after a successful data deletion.
      return (ConsentStatus)persistenceService.GetInt("data_policy_consent_status", (int)ConsentStatus.NO_RESPONSE);
    }

    public bool IsEEAUser()
    {
      // Depends on currentLocale, which Start sets and a locale change on resume updates.
      return Util.IsEEAUser(currentLocale);
    }

    public bool IsConsentDialogSkippingNeeded()
    {
      // A missing entry means no skipping. Otherwise the stored object is unboxed as a bool.
      object skipConsentConfig = BrataRen.Framework.Context.Context.GetInstance().GetData("GDPRClientService", "GDPRSkipConsentApproval");
      return skipConsentConfig != null && (bool)skipConsentConfig;
    }

    #region Application Pause Detection
    /// <summary>
    /// Reuses an existing object with the fixed name if the scene has one, and adds the component
    /// only if that object lacks it.
    /// </summary>
    private ApplicationPauseNotifier getApplicationPauseNotifier()
    {
      if( applicationPauseNotifier == null )
      {
        var gameObj = GameObject.Find(APPLICATION_PAUSE_NOTIFIER_NAME) ?? new GameObject(APPLICATION_PAUSE_NOTIFIER_NAME);
        applicationPauseNotifier = gameObj.GetComponent<ApplicationPauseNotifier>();
        if (applicationPauseNotifier == null)
        {
          applicationPauseNotifier = gameObj.AddComponent<ApplicationPauseNotifier>();
        }
      }
      return applicationPauseNotifier;
    }

    private void subscribeApplicationPauseNotifier()
    {
      // Each call of this method adds one more scene-change handler. On every scene change, that
      // handler subscribes to the notifier of the new scene.
      UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (current,next) => {
        // The notifier object does not survive a scene change,
        // so find or create it again and subscribe once more.
        this.applicationPauseNotifier = null;
        this.getApplicationPauseNotifier().OnApplicationPauseStatus += this.OnApplicationPauseStatus;
      } ;
      // Subscribes to the current scene's notifier right away, without waiting for a scene change.
      this.getApplicationPauseNotifier().OnApplicationPauseStatus += this.OnApplicationPauseStatus;
    }
    #endregion

    /// <summary>
    /// A missing context entry falls back to 1f with a warning. A present entry is unboxed as a
    /// float.
    /// </summary>
    private void setConfigValuesFromContext()
    {
      BrataRen.Framework.Context.Context context = BrataRen.Framework.Context.Context.GetInstance();
      if (context.ContainsData("GDPRClientService", "RollbackTimeScaleValue") == false)
      {
        this.logger.Warning("Context has not been initialised with rollback time scale value. It will be set to 1f.");
        this.rollbackTimeScale = 1f;
      }
      else
      {
        this.rollbackTimeScale = (float)context.GetData("GDPRClientService", "RollbackTimeScaleValue");
      }
    }

    /// <summary>
    /// The cached translations load first, so dialogs are localized even when offline. Read errors
    /// are logged and do not stop dialog creation.
    /// </summary>
    private bool createDialog()
    {
      if (File.Exists(this.translationCachePath))
      {
        try
        {
          string json = File.ReadAllText(this.translationCachePath);
          if (string.IsNullOrEmpty(json) == false)
          {
            Translator.Instance.SetTranslationsFromJSON(json);
          }
        }
        catch(Exception ex)
        {
          logger.Critical(ex.Message);
        }
      }

      string resourcesFile = "GDPRCanvas";
      UnityEngine.Object dialogResource = null;
      // The prefab is looked up first as "GDPRAssets/GDPRCanvas_Spec". If that is missing, the
      // plain "GDPRCanvas" path is tried.
      dialogResource = UnityEngine.Resources.Load("GDPRAssets/" + resourcesFile + "_Spec");
      if (dialogResource == null)
      {
        dialogResource = UnityEngine.Resources.Load(resourcesFile);
      }

      if (dialogResource == null)
      {
        Debug.LogError("No Resources found as " + resourcesFile);
        return false;
      }

      // The as-cast gives null when the loaded asset is not a GameObject, and that case returns
      // false.
      GameObject dialog = UnityEngine.Object.Instantiate(dialogResource) as GameObject;
      if (dialog == null)
      {
        Debug.LogError("Cannot instantiate " + resourcesFile + " object.");
        return false;
      }

      CanvasScaler dialogScaler = dialog.GetComponentInChildren<CanvasScaler>();
      // The reference resolution follows the orientation chosen in Start: 1920x1080 for landscape,
      // 1080x1920 for portrait.
      dialogScaler.referenceResolution = this.screenOrientation == ScreenOrientation.LandscapeLeft ? new Vector2(1920f, 1080f) : new Vector2(1080f, 1920f);

      // The controller is taken from the root object. Every handler and queue operation below goes
      // through this field.
      this.dialogController = dialog.GetComponent<GDPRDialogController>();

      // Without an EventSystem in the scene the canvas gets no input, so one is loaded from
      // Resources. If that also fails, it is only logged and createDialog still returns true.
      if (UnityEngine.GameObject.Find("EventSystem") == null)
      {
        var resultOfLoad = false;
        var resource = UnityEngine.Resources.Load("EventSystem");
        if (resource != null)
        {
          resultOfLoad = UnityEngine.Object.Instantiate(resource) != null;
        }
        if (resultOfLoad == false)
        {
          logger.Critical("EventSystem is not exists in scene & we can't load our prefabbed EventSystem. UI won't be interactive.");
        }

      }

      // Handlers are subscribed only after the controller is assigned. Queue completion is wired
      // to completeProcess here.
      this.subsribeToDialogEvents();
      return true;
    }

    /// <summary>
    /// Only fills the queue and does not show anything; the caller must Dequeue. Returns true
    /// exactly when at least one dialog was added.
    /// </summary>
    private bool buildDialogQueue(bool localTermsOfServiceStatus, ConsentStatus localConsentStatus, ScreenOrientation screenOrientation)
    {
      // Priority #1

      bool showDialogForOldToSAcceptedUser = localTermsOfServiceStatus && string.IsNullOrEmpty(this.originalLocale);
      // Truth table. Terms accepted with no stored locale means both flags are true: a notice
      // marked for an existing player, plus a reset of the terms sync flag. Terms not accepted
      // means a notice. Terms accepted with a stored locale means no notice.
      bool showDialogForFirstTimeUser = localTermsOfServiceStatus == false || string.IsNullOrEmpty(this.originalLocale);

      #region Show Consent Dialog For First Time and Old ToS Accepted players
      // Priority #2
      bool showConsentDialog = false;
      // Priority #3
      if (Util.IsEEAUser(currentLocale))
      {
        // Consent is shown automatically only to users the locale marks as EEA, and only while
        // consent is unanswered and has never been shown.
        bool firstTimeConsentNotAnswered = localConsentStatus == ConsentStatus.NO_RESPONSE;
        bool userSeenConsentDialog = this.getConsentShowedOnce();
        showConsentDialog = firstTimeConsentNotAnswered && userSeenConsentDialog == false;
        logger.Debug("Consent Visibility Status Detection for EEA User: " + showConsentDialog + " (First Time = " + firstTimeConsentNotAnswered + ", Showed Once = " + userSeenConsentDialog + ")");
      }
      // The skip setting from the context suppresses the consent dialog for every user, EEA or
      // not.
      showConsentDialog = showConsentDialog && this.IsConsentDialogSkippingNeeded() == false;
      #endregion

      // Priority #4
      if (showDialogForFirstTimeUser || showConsentDialog)
      {
        GDPRDialogController.DialogQueue dialogQueue = this.dialogController.BuildQueue();

        if (showDialogForFirstTimeUser)
        {
          // The notice is always added before the consent dialog, so it is shown first.
          dialogQueue.Add(GDPRDialogController.DialogType.Notice, new Dictionary<DialogOptions, object> {
            {DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_ZYNGA, showDialogForOldToSAcceptedUser}
          },
          null);

          if (showDialogForOldToSAcceptedUser)
          {
            // Clearing the sync flag makes completeProcess send the terms acceptance to the server
            // again.
            this.setTermsOfServiceStatusSynced(false);
          }
        }

        if (showConsentDialog)
        {
          dialogQueue.Add(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object> {
            {DialogOptions.SHOW_WITH_ALLOW_DENY, true}
          },
          null);
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Unsubscribes first. Later queues, such as one rebuilt on resume, then finish without running
    /// this boot completion again.
    /// </summary>
    private void completeProcess()
    {
      if (dialogController != null)
      {
        dialogController.OnQueueCompleted -= completeProcess;
      }

      if (this.isInternetReachable())
      {
        // Terms are synced before consent. The consent sync runs only after the terms request
        // succeeds. A failure, or being offline, leaves the flags unsynced so a later
        // completeProcess retries.
        if (this.isTermsOfServiceStatusSynced() == false)
        {
          var request = new AcceptToSRequest();
          request.AppID = GGApp.AppID;
          request.AppVersion = GGApp.AppVersion;
          request.Header = null;
          request.Platform = GGApp.PlatformStr;
          request.SDKVersion = "0.2.10";
          request.UserID = userService.GetUserID();
          request.Language = Application.systemLanguage.ToString();

          adapter.AcceptToS(request, (GGBaseAPIResponse response, string text) => {
            this.setTermsOfServiceStatusSynced(true);
            this.syncConsentStatusIfNecessary();

          }, (GGErrorAPIResponse response, string text) => {
            logger.Warning("AcceptToSRequest sync wasn't successfull.");
          });
        }
        else
        {
          this.syncConsentStatusIfNecessary();
        }
      }

      // The resume listener is attached only while consent is unanswered or has never been shown.
      // A later locale change can then queue the consent dialog.
      if (!this.getConsentShowedOnce() || this.GetConsentStatus() == ConsentStatus.NO_RESPONSE)
      {
        this.subscribeApplicationPauseNotifier();
      }

      // Dispatched right away with the locally stored status, whether or not the sync requests
      // have finished, and also when offline.
      dispatchBootCompleteEvent( GetConsentStatus() );
    }

    #region Dialog Controller custom events
    /// <summary>
    /// Stores acceptance and records the "accept" funnel step. The server is told later by
    /// completeProcess through the terms sync flag.
    /// </summary>
    private void OnTermOfServiceResult(bool accepted)
    {
      this.setTermsOfServiceStatus(true);

      this.sendGDPRClientAnalyticsEvent("tos_notice", "accept");
    }

    /// <summary>
    /// Stores the answer and marks consent as shown. The server sync happens in completeProcess,
    /// which sends it only while the consent sync flag is false.
    /// </summary>
    private void OnConsentResult(bool allowed)
    {
      ConsentStatus newConsentStatus = allowed ? ConsentStatus.ACCEPT : ConsentStatus.DENY;
      this.setConsentStatus(newConsentStatus);
      this.setConsentShowedOnce(true);
      dispatchConsentChangedEvent(newConsentStatus);
      this.sendGDPRClientAnalyticsEvent("consent_notice", allowed ? "accept" : "deny");
    }

    /// <summary>
    /// When the value changed, the sync flag is cleared first. That stops
    /// syncConsentStatusIfNecessary from returning early, and it then reads the status just stored.
    /// Example: switching to DENY sends "consent_off" and then "ok".
    /// </summary>
    private void OnConsentResultWithImmediateSync(bool changed, ConsentStatus consentStatus)
    {
      if (changed)
      {
        this.setConsentStatusSynced(false);
        this.setConsentStatus(consentStatus);
        dispatchConsentChangedEvent(consentStatus);
        this.syncConsentStatusIfNecessary();
        this.sendGDPRClientAnalyticsEvent("change_consent_status", consentStatus == ConsentStatus.ACCEPT ? "consent_on" : "consent_off");
      }
      this.sendGDPRClientAnalyticsEvent("change_consent_status", "ok");
    }

    /// <summary>
    /// Only these five dialog types record a "visible" step. Other types, such as Error or
    /// Confirmation, send nothing.
    /// </summary>
    private void OnDialogShow(GDPRDialogController.DialogType dialogType)
    {
      switch (dialogType)
      {
        case GDPRDialogController.DialogType.PrivacySettings:
          this.sendGDPRClientAnalyticsEvent("privacy_settings", "visible");
        break;

        case GDPRDialogController.DialogType.Notice:
          this.sendGDPRClientAnalyticsEvent("tos_notice", "visible");
        break;

        case GDPRDialogController.DialogType.Consent:
          this.sendGDPRClientAnalyticsEvent("consent_notice", "visible");
        break;

        case GDPRDialogController.DialogType.ShowMyData:
          this.sendGDPRClientAnalyticsEvent("show_my_data", "visible");
        break;

        case GDPRDialogController.DialogType.DeleteMyData:
          this.sendGDPRClientAnalyticsEvent("delete_my_data", "visible");
        break;
      }
    }

    /// <summary>
    /// Only close actions on the Error and PrivacySettings dialogs are tracked.
    /// </summary>
    private void OnDialogHide(GDPRDialogController.DialogType dialogType, bool closeAction)
    {
      switch (dialogType)
      {
        case GDPRDialogController.DialogType.Error:
          if (closeAction)
          {
            this.sendGDPRClientAnalyticsEvent("error", "close");
          }
        break;

        case GDPRDialogController.DialogType.PrivacySettings:
          if (closeAction)
          {
            this.sendGDPRClientAnalyticsEvent("privacy_settings", "close");
          }
        break;
      }
    }

    /// <summary>
    /// Offline, ConnectionErrorOccured shows the error dialog and the page is not opened.
    /// </summary>
    private void OnPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      Application.OpenURL("https://policy.example/privacy-policy");
    }

    private void OnTermsOfServiceOpenRequest(GDPRDialogController.DialogType dialogType)
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      // Of the three page-open handlers, only the terms request records a funnel step.
      this.sendGDPRClientAnalyticsEvent("tos_notice", "terms_of_services");

      Application.OpenURL("https://policy.example/privacy-policy");
    }

    private void OnGramPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      Application.OpenURL("https://policy.example/privacy-policy");
    }

    /// <summary>
    /// Runs when the deleted-data dialog reports its result and quits at once. Offline it shows the
    /// error dialog instead, and the delayed quit scheduled after deletion is not affected.
    /// </summary>
    private void OnDeletedDataRequest()
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      this.sendGDPRClientAnalyticsEvent("delete_my_data", "ok");

      this.QuitApplication();
    }

    /// <summary>
    /// Success shows the Confirmation dialog for code entry with the submitted email, and failure
    /// shows Error. The "submit_email" step is tracked as soon as the request is issued, before any
    /// reply.
    /// </summary>
    private void OnShowMyData(string email)
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      dialogController.ShowLoading();
      var request = new ShowPersonalDataRequestRequest();
      request.AppID = GGApp.AppID;
      request.AppVersion = GGApp.AppVersion;
      request.Header = null;
      request.Platform = GGApp.PlatformStr;
      request.SDKVersion = "0.2.10";
      request.UserID = userService.GetUserID();
      request.Language = Application.systemLanguage.ToString();
      request.Email = email;
      adapter.ShowPersonalDataRequest(request, (GGBaseAPIResponse response, string text) => {

        dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object> {
            {DialogOptions.CONFIRMATION_EMAIL, email}
        }, null);
        dialogController.HideLoading();
      }, (GGErrorAPIResponse response, string text) => {
        dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
        dialogController.HideLoading();
      });

      this.sendGDPRClientAnalyticsEvent("show_my_data", "submit_email");
    }

    /// <summary>
    /// The email and code are sent together for verification. Success shows Success, failure shows
    /// Error, and the step is tracked right after the request is sent.
    /// </summary>
    private void OnConfirmation(string email, string code)
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      dialogController.ShowLoading();
      var request = new VerifyEmailForShowPersonalDataRequest();
      request.AppID = GGApp.AppID;
      request.AppVersion = GGApp.AppVersion;
      request.Header = null;
      request.Platform = GGApp.PlatformStr;
      request.SDKVersion = "0.2.10";
      request.UserID = userService.GetUserID();
      request.Language = Application.systemLanguage.ToString();
      request.Email = email;
      request.EmailVerificationCode = code;
      adapter.VerifyEmailForShowPersonalData(request, (GGBaseAPIResponse response, string text) => {

        dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
        dialogController.HideLoading();
      }, (GGErrorAPIResponse response, string text) => {
        dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
        dialogController.HideLoading();
      });

      this.sendGDPRClientAnalyticsEvent("show_my_data", "submit_code");
    }

    /// <summary>
    /// The dialog is shown from a coroutine after a zero-second wait, so it opens after the current
    /// controller event has returned.
    /// </summary>
    private void OnShowMyDataRequest()
    {
      if (this.ConnectionErrorOccured())
      {
        return;
      }

      this.delayedCall(0f, () => {
        dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
      });
    }

    /// <summary>
    /// Sends the user back to the ShowMyData dialog, where an email can be submitted again.
    /// </summary>
    private void OnRequestNewCode(string email)
    {
      this.sendGDPRClientAnalyticsEvent("show_my_data", "request_new_code");

      this.delayedCall(0f, () => {
        dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
      });
    }

    private void OnRequestCode(string email)
    {
      this.sendGDPRClientAnalyticsEvent("show_my_data", "enter_code");

      this.handleRequestCodeAction(email);
    }

    /// <summary>
    /// A null email asks the server for stored user data. No stored email leads to the enter-email
    /// error. A verified email leads to Success. Any other stored email leads to Confirmation with
    /// that address. A non-null email goes straight to Confirmation without a request.
    /// </summary>
    private void handleRequestCodeAction(string email)
    {
      if (email == null)
      {
        dialogController.ShowLoading();
        var request = new GetUserDataRequest();
        request.AppID = GGApp.AppID;
        request.AppVersion = GGApp.AppVersion;
        request.Header = null;
        request.Platform = GGApp.PlatformStr;
        request.SDKVersion = "0.2.10";
        request.UserID = userService.GetUserID();
        request.Language = Application.systemLanguage.ToString();
        adapter.GetUserData(request, (GGBaseAPIResponse response, string text) => {

          // The response is cast to GetUserDataResponse, and "emailIsVerified" is unboxed as a
          // bool when present.
          GetUserDataResponse getUserDataResponse = (GetUserDataResponse)response;
          if (getUserDataResponse.userdata == null || getUserDataResponse.userdata.ContainsKey("email") == false || getUserDataResponse.userdata["email"] == null)
          {
            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, new Dictionary<DialogOptions, object> {
          {DialogOptions.SHOW_ENTER_EMAIL_ERROR, true}
        });
            dialogController.HideLoading();
            return;
          }

          if (getUserDataResponse.userdata.ContainsKey("emailIsVerified") && (bool)getUserDataResponse.userdata["emailIsVerified"])
          {
            dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
            dialogController.HideLoading();
            return;
          }

          dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object> {
            {DialogOptions.CONFIRMATION_EMAIL, getUserDataResponse.userdata["email"].ToString()}
        });
          dialogController.HideLoading();
        }, (GGErrorAPIResponse response, string text) => {
          dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
          dialogController.HideLoading();
        });
      }
      else
      {
        this.delayedCall(0f, () => {
          dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object> {
            {DialogOptions.CONFIRMATION_EMAIL, email}
        });
        });
      }
    }

    /// <summary>
    /// First of two confirmations. A false answer ends the flow, and a true answer opens the second
    /// confirmation dialog.
    /// </summary>
    private void OnDeleteDataRequest(bool confirmed)
    {
      if (!confirmed)
      {
        return;
      }

      if (this.ConnectionErrorOccured())
      {
        return;
      }

      this.sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_first");

      this.delayedCall(0f, () => {
        dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyDataConfirmation);
      });
    }

    /// <summary>
    /// The server request is sent only after the second confirmation.
    /// </summary>
    private void OnDeleteDataConfirmedRequest(bool confirmed)
    {
      if (!confirmed)
      {
        return;
      }

      if (this.ConnectionErrorOccured())
      {
        return;
      }

      dialogController.ShowLoading();
      var request = new DeletePersonalDataRequestRequest();
      request.AppID = GGApp.AppID;
      request.AppVersion = GGApp.AppVersion;
      request.Header = null;
      request.Platform = GGApp.PlatformStr;
      request.SDKVersion = "0.2.10";
      request.UserID = userService.GetUserID();
      request.Language = Application.systemLanguage.ToString();
      adapter.DeletePersonalDataRequest(request, (GGBaseAPIResponse response, string text) =>
      {
        // Local flags are reset so the next launch treats the user as new: terms not accepted,
        // consent unanswered and never shown.
        this.setTermsOfServiceStatus(false);
        this.setConsentStatus(ConsentStatus.NO_RESPONSE);
        this.setConsentShowedOnce(false);

        this.sendGDPRClientAnalyticsEvent("delete_my_data", "confirm_second");
        if (this.onDeleteDataFromDevice != null)
        {
          this.onDeleteDataFromDevice();
        }
        // The quit is scheduled 10 seconds later using the scaled-time wait in delayedCall. The
        // DeletedData dialog is shown in between.
        this.delayedCall(10f, QuitApplication);
        this.delayedCall(0f, () => {
          dialogController.ShowDialog(GDPRDialogController.DialogType.DeletedData);
        });
      }, (GGErrorAPIResponse response, string text) =>
      {
          dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
        dialogController.HideLoading();
      });
    }
    #endregion

    /// <summary>
    /// Only resume (pauseStatus false) is handled. If the locale changed, the previous locale
    /// becomes the original and both are persisted. For example, "en" to "de" stores original "en"
    /// and last "de".
    /// </summary>
    private void OnApplicationPauseStatus(bool pauseStatus)
    {
      if (pauseStatus)
      {
        return;
      }

      string newLocale = AppSettings.CurrentLocale;
      if (this.currentLocale != newLocale)
      {
        this.originalLocale = currentLocale;
        this.currentLocale = newLocale;
        this.setLastLocale(this.currentLocale);

        // Keep the previous locale as the original locale setting.
        this.setOriginalLocale(this.originalLocale);

        // The queue is rebuilt with terms treated as accepted. Because originalLocale was just set
        // to the previous locale, a notice is added only if that locale was empty. Consent is
        // added under the usual EEA and skip rules. Dequeue then starts the queue.
        if (this.buildDialogQueue(true, this.GetConsentStatus(), screenOrientation))
        {
          this.dialogController.Dequeue();
        }
      }
    }

    /// <summary>
    /// Each subscription here has a matching removal in unsubsribeToDialogEvents. Keep both lists
    /// in step when adding an event.
    /// </summary>
    private void subsribeToDialogEvents()
    {
      this.dialogController.OnQueueCompleted += completeProcess;

      this.dialogController.OnTermOfServiceResult += this.OnTermOfServiceResult;
      this.dialogController.OnConsentResult += this.OnConsentResult;
      this.dialogController.OnShowMyData += OnShowMyData;
      this.dialogController.OnConfirmation += OnConfirmation;
      this.dialogController.OnRequestCode += OnRequestCode;
      this.dialogController.OnRequestNewCode += OnRequestNewCode;
      this.dialogController.OnShowMyDataRequest += OnShowMyDataRequest;
      this.dialogController.OnDeleteDataRequest += OnDeleteDataRequest;
      this.dialogController.OnDeleteDataConfirmedRequest += OnDeleteDataConfirmedRequest;
      this.dialogController.OnConsentResultWithImmediateSync += this.OnConsentResultWithImmediateSync;

      this.dialogController.OnShow += OnDialogShow;
      this.dialogController.OnHide += OnDialogHide;

      this.dialogController.OnPrivacyPolicyOpenRequest += OnPrivacyPolicyOpenRequest;
      this.dialogController.OnTermsOfServiceOpenRequest += OnTermsOfServiceOpenRequest;
      this.dialogController.OnDeletedDataResult += OnDeletedDataRequest;
      this.dialogController.OnGramPrivacyPolicyOpenRequest += OnGramPrivacyPolicyOpenRequest;

    }

    private void unsubsribeToDialogEvents()
    {
      this.dialogController.OnQueueCompleted -= completeProcess;

      this.dialogController.OnTermOfServiceResult -= this.OnTermOfServiceResult;
      this.dialogController.OnConsentResult -= this.OnConsentResult;
      this.dialogController.OnShowMyData -= OnShowMyData;
      this.dialogController.OnConfirmation -= OnConfirmation;
      this.dialogController.OnRequestCode -= OnRequestCode;
      this.dialogController.OnRequestNewCode -= OnRequestNewCode;
      this.dialogController.OnShowMyDataRequest -= OnShowMyDataRequest;
      this.dialogController.OnDeleteDataRequest -= OnDeleteDataRequest;
      this.dialogController.OnDeleteDataConfirmedRequest -= OnDeleteDataConfirmedRequest;
      this.dialogController.OnConsentResultWithImmediateSync -= this.OnConsentResultWithImmediateSync;

      this.dialogController.OnShow -= OnDialogShow;
      this.dialogController.OnHide -= OnDialogHide;

      this.dialogController.OnPrivacyPolicyOpenRequest -= OnPrivacyPolicyOpenRequest;
      this.dialogController.OnTermsOfServiceOpenRequest -= OnTermsOfServiceOpenRequest;
      this.dialogController.OnDeletedDataResult -= OnDeletedDataRequest;
      this.dialogController.OnGramPrivacyPolicyOpenRequest -= OnGramPrivacyPolicyOpenRequest;
    }

    private bool isInternetReachable()
    {
      // Any reachability other than NotReachable counts as online.
      return NetworkReachability.NotReachable.Equals(Application.internetReachability) == false;
    }

    /// <summary>
    /// Nothing is sent while the sync flag is set or the status is NO_RESPONSE. ACCEPT and DENY
    /// each send their own request with the persisted last locale. The flag is set only on success,
    /// so failures are retried on the next call.
    /// </summary>
    private void syncConsentStatusIfNecessary()
    {
      if (this.isConsentStatusSynced())
      {
        return;
      }

      ConsentStatus consentStatus = this.GetConsentStatus();

      if (consentStatus == ConsentStatus.ACCEPT)
      {
        var request = new AcceptConsentRequest();
        request.AppID = GGApp.AppID;
        request.AppVersion = GGApp.AppVersion;
        request.Header = null;
        request.Platform = GGApp.PlatformStr;
        request.SDKVersion = "0.2.10";
        request.UserID = userService.GetUserID();
        request.Language = Application.systemLanguage.ToString();
        request.Locale = this.getLastLocale();
        adapter.AcceptConsent(request, (GGBaseAPIResponse response, string text) =>
        {
          this.setConsentStatusSynced(true);

        }, (GGErrorAPIResponse response, string text) => {
          logger.Warning("AcceptConsent sync failed.");
        });
      }
      else if (consentStatus == ConsentStatus.DENY)
      {
        var request = new DenyConsentRequest();
        request.AppID = GGApp.AppID;
        request.AppVersion = GGApp.AppVersion;
        request.Header = null;
        request.Platform = GGApp.PlatformStr;
        request.SDKVersion = "0.2.10";
        request.UserID = userService.GetUserID();
        request.Language = Application.systemLanguage.ToString();
        request.Locale = this.getLastLocale();
        adapter.DenyConsent(request, (GGBaseAPIResponse response, string text) => {

          this.setConsentStatusSynced(true);

        }, (GGErrorAPIResponse response, string text) => {
          logger.Warning("DenyConsent sync failed.");
        });
      }
    }

    private void setTimeScale(float i_timeScale)
    {
      Time.timeScale = i_timeScale;
    }

    private void setTermsOfServiceStatus(bool i_status)
    {
      // This key is read back by getTermsOfServiceStatus in Start and cleared after a successful
      // data deletion.
      this.persistenceService.SetBool("data_policy_terms_of_services_status", i_status, true);
    }

    private bool getTermsOfServiceStatus()
    {
      return this.persistenceService.GetBool("data_policy_terms_of_services_status", false);
    }

    private void setConsentStatus(ConsentStatus i_status)
    {
      this.persistenceService.SetInt("data_policy_consent_status", (int)i_status, true);
    }

    private void setTermsOfServiceStatusSynced(bool i_status)
    {
      this.persistenceService.SetBool("terms_of_services_status_synced", i_status, true);
    }

    private bool isTermsOfServiceStatusSynced()
    {
      return this.persistenceService.GetBool("terms_of_services_status_synced", false);
    }

    private void setConsentStatusSynced(bool i_status)
    {
      this.persistenceService.SetBool("consent_status_synced", i_status, true);
    }

    private bool isConsentStatusSynced()
    {
      return this.persistenceService.GetBool("consent_status_synced", false);
    }

    private void setOriginalLocale(string i_locale)
    {
      this.persistenceService.SetString("data_policy_original_locale", i_locale, false);
    }

    public string getOriginalLocale()
    {
      // Null when never stored. Start and buildDialogQueue treat null or empty as no earlier
      // record.
      return this.persistenceService.GetString("data_policy_original_locale", null);
    }

    private void setLastLocale(string i_locale)
    {
      this.persistenceService.SetString("data_policy_last_locale", i_locale, false);
    }

    public string getLastLocale()
    {
      return this.persistenceService.GetString("data_policy_last_locale", null);
    }

    private void setConsentShowedOnce(bool i_value)
    {
      this.persistenceService.SetBool("data_policy_consent_showed_once", i_value, false);
    }

    public bool getConsentShowedOnce()
    {
      // Used by Start's queue building, ShowPrivacyPolicySettings and completeProcess to decide
      // whether consent still needs showing.
      return this.persistenceService.GetBool("data_policy_consent_showed_once", false);
    }

    private static void dispatchBootCompleteEvent( ConsentStatus i_consentStatus )
    {
      // The consent status is sent as its int value.
      Dictionary<string, object> payload = new Dictionary<string, object>
      {
        {"gdpr-boot-complete-payload-concent-status", (int)i_consentStatus}
      };
      // Every call of completeProcess dispatches this event.
      EventDispatcher.DispatchEvent( "gdpr-boot-complete", payload );
    }

    private static void dispatchConsentChangedEvent(ConsentStatus i_consentStatus)
    {
      // The consent status is sent as its int value.
      Dictionary<string, object> payload = new Dictionary<string, object>
      {
        {"gdpr-consent-change-payload-concent-status", (int)i_consentStatus}
      };
      // Dispatched on each consent choice, before any server sync result is known.
      EventDispatcher.DispatchEvent( "gdpr-consent-change", payload );
    }

    /// <summary>
    /// Wait for <paramref name="i_delay"/> with unscaled delta time and perform <paramref name="i_action"/> after that.
    /// </summary>
    private static IEnumerator delayedAction(float i_delay, Action i_action)
    {
      yield return new WaitForSecondsRealtime(i_delay);
      i_action();
    }

    /// <summary>
    /// Wait for <paramref name="i_delay"/> with regular delta time and perform <paramref name="i_action"/> after that.
    /// </summary>
    private static IEnumerator delayedActionWithRegularWait(float i_delay, Action i_action)
    {
      yield return new WaitForSeconds(i_delay);
      i_action();
    }

    /// <summary>
    /// With no analytics service, the event is dropped after a critical log. Otherwise every step
    /// goes to the single "gdpr_funnel" event as a type/step pair.
    /// </summary>
    private void sendGDPRClientAnalyticsEvent(string i_type, string i_step)
    {
      if(this.analyticsService == null)
      {
        logger.Critical("Service dependency did not work");
        return;
      }

      this.analyticsService.TrackEvent("gdpr_funnel", new Dictionary<string, string> {
        { "type",  i_type},
        { "step",  i_step}
      });
    }

    private void QuitApplication()
    {
      Application.Quit();
    }

    private void delayedCall(float amount, Action callback)
    {
      // Uses the scaled-time wait, so the delay depends on Time.timeScale. Even a zero delay
      // defers the callback into a coroutine.
      SceneAttachment.AttachCoroutine(delayedActionWithRegularWait(amount, callback));
    }

    /// <summary>
    /// Returns true when offline and schedules the connection error dialog. If the current dialog
    /// is a Notice or Consent, it is first passed to PromoteCurrentIntoQueue before the error
    /// dialog is shown.
    /// </summary>
    private bool ConnectionErrorOccured()
    {
      if (this.isInternetReachable() == false)
      {
        this.delayedCall(0f, () => {
          if (this.dialogController.CurrentDialogType == GDPRDialogController.DialogType.Notice || this.dialogController.CurrentDialogType == GDPRDialogController.DialogType.Consent)
          {
            this.dialogController.PromoteCurrentIntoQueue();
          }
          this.dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object> {
          {DialogOptions.CONNECTION_ERROR, true}
        });
        });

        return true;
      }

      return false;
    }
  }
}
