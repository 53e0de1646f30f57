/*
 * Runs the app lifecycle for a board game as a single MonoBehaviour. Awake sets up input, context
 * and services, and once GameServices reports ready it loads Config and calls OnStart. OnStart
 * waits for game config before InitStart, which either defers to data migration or builds the UI
 * and resumes a saved game, then subscribes to the UI bridge play, UI-enable and end-game events.
 * While a game runs, exactly one Board child object exists, and a non-null _board is what the code
 * treats as game mode. Ending a game may keep its data so a later play can resume it, and app
 * pause and quit persist any in-progress board.
 */
using Assets.Scripts.Game.Data;
using Assets.Scripts.Game.GameStency;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework.Core.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.SocialMedia;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Util;

namespace Assets.Scripts.Game
{
	public class Game : MonoBehaviour
	{
		/// <summary>
		/// Assigned only in OnStart, so GetInstance returns null until the GameServices
		/// initialization callback has run.
		/// </summary>
		private static Game _instance;

		private Board _board;

		/// <summary>
		/// Data of a board that was left without game over or restart; StartNewGame resumes from
		/// it. EndGame and StartGame clear it first.
		/// </summary>
		private Data.GameData _lastBoardGameData;
		/// <summary>
		/// Set by EndGame whenever a board exists, including after game over, and cleared by
		/// StartGame, so it outlives _lastBoardGameData for screenshot use.
		/// </summary>
		private Data.GameData _lastBoardGameDataScreenshot;

		private const string RESOURCE_KEY_CANVAS = "UI/Prefabs/Canvas";
		private const string RESOURCE_KEY_CANVAS_STAR_SYSTEM = "UI/Prefabs/CanvasStarSystem";
        private const string RESOURCE_KEY_CANVAS_CROSS_PROMO = "UI/Prefabs/CanvasCrossPromo";
        public GameObject splash;

        /// <summary>
        /// Stays false until OnStart, so the quit, focus and pause handlers do nothing while
        /// services are still initializing.
        /// </summary>
        private bool _isStarted = false;

		public static Game GetInstance()
		{
			return _instance;
		}

		#region MonoBehaviour function

		void Awake()
		{
			Application.targetFrameRate = 60;

			Input.multiTouchEnabled = false;

            //setup project contexr
            ContextInitializer.Initialize();
            // Registered in Awake, before service initialization, so consent handling does not
            // depend on _isStarted.
            EventDispatcher.AddEventListener("gdpr-consent-change", OnGDPRConsentChange);

            // Config and OnStart run only from this callback, after GameServices has finished
            // initializing.
            GameServices.Initialize(() => {
                Config.Initialize();
                OnStart();
            });
		}

		void OnGDPRConsentChange(string i_eventtype, Dictionary<string, object> i_eventpayload)
		{
			// Payloads without the status key are ignored.
			if (!i_eventpayload.ContainsKey("gdpr-consent-change-payload-concent-status"))
			{
				return;
			}

			ConsentStatus consentstatus = (ConsentStatus)i_eventpayload["gdpr-consent-change-payload-concent-status"];
			Debug.Log("Consent Status Changed To : " + consentstatus);

			GDPRManager gdpr_manager = new GDPRManager();

			// Any status other than ACCEPT or DENY leaves consent unchanged.
			if (consentstatus == ConsentStatus.ACCEPT)
			{
				gdpr_manager.GrantConsent();
			}
			else if (consentstatus == ConsentStatus.DENY)
			{
				gdpr_manager.RevokeConsent();
			}
		}

		void OnThemeChange()
		{
			Camera.main.backgroundColor = GameServices.GetThemeService().GetBackgroundColor();
		}

		void OnApplicationQuit()
		{
			if (!_isStarted)
			{
				return;
			}

            SaveInProgress();
            GameServices.Destroy();
        }

        public void OnApplicationFocus(bool focused)
        {
            if (!_isStarted)
            {
                return;
            }

            // Analytics are flushed only when focus is lost, not when it returns.
            if (!focused)
            {
                SendNecessaryAnalyticsEvents();
            }
        }

		void OnApplicationPause(bool pauseState)
		{
			if (!_isStarted)
			{
				return;
			}
			
			// _board is null outside a game, so the pause is forwarded only while playing.
			if (_board != null)
			{
				_board.OnApplicationPause(pauseState);
			}

			// If app will enter background we will save the current game.
			if (pauseState)
			{
				SaveInProgress();
			}
			else
			{
				// On resume, the stored high score is posted to the game service.
				GameServices.GetGameService().postScore(GameServices.GetHighScore().GetHighScore());
			}
		}

		private void SaveInProgress()
		{
			// Nothing is written unless a board exists, is in progress and is not mid flip
			// animation.
			if (_board != null && _board.InProgress() && !_board.IsFlipAnimationPlaying())
			{
				_board.SaveMoveCount();
				GameServices.GetGameSettings().SaveGame(_board.GetGameData(), true);
				_board.UpdateScoreDB();
			}
		}

        private void SendNecessaryAnalyticsEvents() {
            // Send economy analytics events
            if (GameServices.GetStarService().GetStarEarnPerSession() != 0) {
                UIManager.Instance.SendEconomyAnalytics("economy_earn", "en", GameServices.GetStarService().GetStarEarnPerSession());
                GameServices.GetStarService().ResetStarEarnPerSession();
            }
        }

		private void OnStart()
		{
			_isStarted = true;
			_instance = this;

			GameServices.GetThemeService().AddListener(OnThemeChange);
			OnThemeChange();
			// If config is not ready yet, OnGameConfigReady runs InitStart later and removes
			// itself, so InitStart runs once either way.
			if(!GameServices.GetGameConfig().IsReady()){
                Debug.Log("^^^^^ check migration start OnGameConfigReady add listener");
				GameServices.GetGameConfig().AddReadyListener(OnGameConfigReady);
			}else{
                Debug.Log("^^^^^ check migration start InitStart ");
				InitStart();
			}
		}

		private void OnGameConfigReady(){
			GameServices.GetGameConfig().RemoveReadyListener(OnGameConfigReady);
			InitStart ();
            Debug.Log("^^^^^ check migration OnGameConfigReady InitStart ");
        }

		/// <summary>
		/// 1)First migrate saved settings
		/// 2)Check does data has any saved game
		/// 3)Init UI for ready states
		/// 3.1)If there is saved game load data and start game
		/// </summary>
		private void InitStart(){
            Debug.Log("^^^^^ check migration init start");
			// When CheckMigration returns true, no UI is built and no save is loaded here, but the
			// UI bridge listeners below are still registered.
			if(!OldDataMigration.CheckMigration()) {
				bool hassaved = GameServices.GetGameSettings().HasSavedGame();

				ABTestInterstitialManager.Instance.SetSavedGame(hassaved);

				InitUi(hassaved);
			    Debug.Log("^^^^^ check migration InitStart init ui");
				if(hassaved){
					LoadSaved ();
				}
			} else {
                Debug.Log("^^^^^ check migration InitStart don't init ui");
            }

			UIBridge.AddListener(UIEvent.PlayClicked, OnPlayClicked);
			UIBridge.AddListener(UIEvent.UIEnableChanged, OnUiEnableChange);
			UIBridge.AddListener(UIEvent.EndGame, OnUserEndGame);
		}

		private void LoadSaved()
		{
			// Starts with null parameters and newGame false so the board continues from the saved
			// data; the save is cleared only after the board is initialized from it.
			StartGame(null, GameServices.GetGameSettings().GetSavedGameData(), false);
			GameServices.GetGameSettings().ClearSave();
		}

        private void OnUiEnableChange(string iEventType, Dictionary<string, object> iEventPayload)
        {
            // The payload must hold "isEnabled" as a bool, or the dictionary lookup throws.
            // Enabled UI disables board controls and disabled UI enables them; both branches do
            // nothing outside game mode.
            if ((bool)iEventPayload["isEnabled"]
                && IsCurrentlyInGameMode())
            {
                _board.DisableControls();
            }
            else if (IsCurrentlyInGameMode())
            {
                _board.EnableControls();
            }
        }

		public void InitUi(bool hasSave)
		{
		    splash.SetActive(false);
			GameObject canvas;
			// A config value of 1 selects the star-system canvas; any other value uses the plain
			// canvas.
			if (GameServices.GetGameConfig().GetInt ("StarSystemEnabled") == 1) {
				canvas = Resources.Load<GameObject>(RESOURCE_KEY_CANVAS_STAR_SYSTEM);
			} else {
				canvas = Resources.Load<GameObject>(RESOURCE_KEY_CANVAS);
			}
            GameObject canvasCrossPromo = Resources.Load<GameObject>(RESOURCE_KEY_CANVAS_CROSS_PROMO);

            // The cross-promo canvas is instantiated separately from the main canvas.
            Instantiate(canvasCrossPromo, Vector3.zero, Quaternion.identity);
            GameObject canvasComponent = Instantiate (canvas, Vector3.zero, Quaternion.identity);

			// The UIManager is found among the canvas children and told whether a save exists.
			canvasComponent.GetComponentInChildren<UIManager>().Init(hasSave);
        }

        void OnDestroy()
        {
            // Removes the three listeners InitStart adds.
            UIBridge.RemoveListener(UIEvent.PlayClicked, OnPlayClicked);
            UIBridge.RemoveListener(UIEvent.UIEnableChanged, OnUiEnableChange);
            UIBridge.RemoveListener(UIEvent.EndGame, OnUserEndGame);
        }

		private void OnPlayClicked(string iEventType, Dictionary<string, object> parameters)
		{
			bool didRestart = false;
			bool gameOver = false;

			// In game mode the current board must end first; the new game starts only once
			// GameLost is published.
			if (IsCurrentlyInGameMode())
			{
                Debug.Log("[Currently in game mode.");
                // In this branch "restart" must be in the parameters; "gameOver" is optional and
                // defaults to false.
                didRestart = (bool)parameters["restart"];
				gameOver = parameters.ContainsKey("gameOver") &&
                    (bool)parameters["gameOver"];

                EventDispatcher.EventDispatchAction startGameHandler = null;
                // The handler removes itself so it runs once, and it schedules the start through a
                // zero-delay DelayedCall rather than starting inside the handler.
                startGameHandler = (type, data) => {
                    Debug.Log("[Currently game lost handler worked.");
                    Util.DelayedCall(0.0f, () => {
                        StartNewGame(parameters, didRestart);
                    });

                    UIBridge.RemoveListener(GameEvent.GameLost, startGameHandler);
                };

                // Subscribed before EndGame so a GameLost raised while the board ends is not
                // missed.
                UIBridge.AddListener(GameEvent.GameLost, startGameHandler);
				EndGame (false, gameOver, didRestart);
			}
			else
			{
                StartNewGame(parameters, didRestart);
            }
        }

        private void StartNewGame(Dictionary<string, object> parameters, bool didRestart)
        {
            Debug.Log("[Currently staring new game.");
            bool hasLastBoardGameData = GetLastBoardGameData() != null;

            // A restart always starts fresh; with no kept data the default data starts fresh;
            // otherwise the kept board is resumed with newGame false.
            bool startNewGame = didRestart || !hasLastBoardGameData;
            var gameData = hasLastBoardGameData ? GetLastBoardGameData() : GameServices.GetGameSettings().GetDefaultGameData();

            StartGame(parameters, gameData, startNewGame);
        }

		private void EndGame(bool back = false, bool gameOver = false, bool didRestart = false) 
		{
			_board.UpdateScoreDB();

			// Cleared first, so a game over or restart leaves nothing to resume.
			ClearLastBoardGameData();
			if (_board != null)
			{
				SaveScreenshotData(_board.GetGameData());
			}
			
			// Only a plain exit, with no game over and no restart, keeps the board's data for
			// resuming.
			if (_board != null && !gameOver && !didRestart)
			{
				_lastBoardGameData = _board.GetGameData();
				_board.SaveMoveCount();
			}

			// Leaving by back without game over also saves the game to persistent settings.
			if (back && !gameOver)
            {
				SaveInProgress();
			}
			_board.GameOver(back, gameOver, didRestart);

            // Destroying the board and nulling the reference is what ends game mode.
            _board.Destroy();
            _board = null;
		}

		private bool IsCurrentlyInGameMode()
		{
			return _board != null;
		}

		private void OnUserEndGame(string iEventType, Dictionary<string, object> iEventPayload)
		{
			if (!IsCurrentlyInGameMode())
			{
				return;
			}

			// Missing keys count as false, and didRestart is left at its default false.
			bool backPressed = iEventPayload.ContainsKey("back") ? (bool)iEventPayload["back"] : false;
            bool gameOver = iEventPayload.ContainsKey("gameOver") ? (bool)iEventPayload["gameOver"] : false;
            EndGame(backPressed, gameOver);
		}

		public void SaveScreenshotData(Data.GameData data)
		{
			_lastBoardGameDataScreenshot = data;
		}

		public Data.GameData GetLastBoardGameDataForScreenshot()
		{
			return _lastBoardGameDataScreenshot;
		}

		public Data.GameData GetLastBoardGameData()
		{
			return _lastBoardGameData;
		}

		public void ClearLastBoardGameData()
		{
			_lastBoardGameData = null;	
		}

		public void StartGame(Dictionary<string, object> parameters, Data.GameData gameData, bool newGame)
		{
			GameServices.GetAdvertising().PrepareInterstitial("INTERSTITIAL");
			GameServices.CrossPromo.SyncLocalAndRemoteCreatives();

			// Both cached datasets are dropped because the new board replaces whatever they
			// described.
			_lastBoardGameDataScreenshot = null;
			ClearLastBoardGameData();
			
			GameObject boardObject = new GameObject("Board");
			boardObject.transform.parent = gameObject.transform;

			_board = boardObject.AddComponent<Board>();

			_board.Init(gameData, newGame);

			// Non-null CurrentPieces means the data holds a board in progress, announced as
			// LoadFromSave; otherwise a clean start is announced.
			if (gameData.CurrentPieces != null)
			{
				UIBridge.PublishEvent(UIEvent.LoadFromSave);
				_board.UpdateScoreDB();
			}
			else
			{
				UIBridge.PublishEvent(UIEvent.GameCleanStart);
			}

			SetOrthoSize();

			GameServices.GetChallenge().SetIsInChallenge(false);
		}

		private void SetOrthoSize()
		{
			// Aspect ratio is floored at 1.8: 1080x1920 gives 1.78, raised to 1.8, so size =
			// cameraSize * 1.8 * 0.55 = 0.99 * cameraSize; 1080x2340 keeps 2.17.
			float ratio = (float)Screen.height/(float)Screen.width;
			ratio = Mathf.Max (ratio , 1.8f);
			Camera.main.orthographicSize = (_board.GetCameraSize() * ratio) * 0.5f * 1.1f;
		}

		#endregion
	}

}
