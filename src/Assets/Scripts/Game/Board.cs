/*
 * Runs one game session on the grid. Init builds the score, achievement, grid and piece tray
 * components around a shared MessageBus, restores them from a GameData snapshot, and then starts
 * controls, analytics and the banner. Placing a piece or removing one from the tray leads to
 * UpdateBoard, which refreshes the score UI, saves the game and checks whether any tray piece
 * still fits. When nothing fits, TryContinueRv either offers a continue or falls through to
 * GameOver, which sends analytics, resets per-game counters, may show an interstitial and then
 * publishes GameLost. Persistent counters live in the game DB, and banner and cross-promo rotation
 * are driven by ad events and LeanTween timers.
 */
using BrataRen;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.CrossPromo;
using BrataRen.Framework.Util;
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game
{
    public class Board : MonoBehaviour, Subscriber
    {
        /// <summary>
        /// DB keys for counters that outlive a session: the game index, the move count of the saved
        /// game, lines cleared in the current game, and a pending high-score analytics flag.
        /// </summary>
        private const string GAME_INDEX = "GameIndex";
        private readonly string MOVE_COUNT = "GameMoveCount";
        private const string DESTROY_LINE = "GameDestroyLine";
        private const string HIGHSCORE_EVENT_FLAG = "HighScoreEventFlag";
        /// <summary>
        /// Shared geometry returned by GetCubeSize and GetSpacing, so other code can size blocks
        /// without holding a Board instance.
        /// </summary>
        private const float CUBESIZE = 1f;
        private const float SPACING = 0.06f;
        private AchievementsController _achievementsController;
        private Controller _controller;
        private bool _gameInProgress;
        private double _gameStart;
        private Grid _grid;
        private MessageBus _messageBus;
        private PieceTray _pieceTray;
        private ScoreController _scoreController;
        private bool isNewGame;
        private int GameMoveCount;
        private bool isFlipAnimationPlaying;
        private bool usedRvContinue;
        /// <summary>
        /// Banner state. bannerFirstTimeLoaded limits the 15 second reload retry to the period
        /// before the first successful banner, and the LTDescr tokens hold pending LeanTween calls
        /// so they can be cancelled.
        /// </summary>
        private bool bannerShowRequested;
        private LTDescr bannerLoadToken;
        private LTDescr rewardedVideoLoadToken;
        private LTDescr bannerCrossPromoChangeToken;
        private bool bannerFirstTimeLoaded;
        private bool isBannerVisible;
        private GDPRManager gdprManager;

        public GameDurationManager durationManager { get;internal set; }
        /// <summary>
        /// durationManager is created before InitComponents because StartGame, reached from
        /// InitComponents, calls BeginGameDuration on it. Every listener added here is removed in
        /// Destroy, so the two lists must stay matched.
        /// </summary>
        public void Init(GameData gameData, bool newGame)
		{
            EventDispatcher.AddEventListener("gdpr-boot-complete", continueInitAfterGDPRServiceBootComplete, true);
            durationManager = new GameDurationManager();

            _gameStart = Util.GetTime();
            isNewGame = newGame;

            // Sends any high-score event still flagged from an earlier game before this one
            // starts.
            ProcessHighScoreTrackEvent();
            // The game index only advances for a fresh game, so resuming a saved game keeps the
            // same index and the same per-game star count.
            if (isNewGame)
            {
                IncreaseGameIndex();
            }

            InitComponents(gameData);
            UpdateBoard();

            UIBridge.AddListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
            UIBridge.AddListener(UIEvent.PauseClicked, OnPauseClicked);
            UIBridge.AddListener(UIEvent.PauseMenuDismissed, OnPauseMenuDismissed);

            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_SHOWN, HandleBannerShown);
            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_FAILED, HandleBannerFailed);
            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_CLICKED, HandleBannerFailed);

            MoPubManager.OnBannerVisibilityChangedEvent += BannerVisibiltyChanged;
        }

		/// <summary>
		/// Once the consent service has finished booting, this asks for the banner again.
		/// </summary>
		private void continueInitAfterGDPRServiceBootComplete (string i_eventtype, Dictionary<string, object> i_eventpayload)
        {
            GameServices.GetAdvertising().ShowBanner();
        }
        
        public static float GetCubeSize()
        {
            return CUBESIZE;
        }

        public static float GetSpacing()
        {
            return SPACING;
        }

        public MessageBus GetMessageBus()
        {
            return _messageBus;
        }

        /// <summary>
        /// Uses the grid's largest margin so the view fits the board. A margin of 4 gives a camera
        /// size of 8, and GetDragShift gives 4 / 3 ≈ 1.33.
        /// </summary>
        public float GetCameraSize()
        {
            return _grid.GetMaxMargin() * 2;
        }

        public float GetDragShift()
        {
            return _grid.GetMaxMargin() / 3;
        }

        public bool IsPlacementAvailable(Piece piece)
        {
            return _grid.IsPlacementAvailable(piece);
        }

        /// <summary>
        /// The move is counted first. When the tray has just been emptied and both the ad service
        /// and the interstitial A/B test allow it, UpdateBoard, which deals the next batch, is held
        /// back until 0.25 s later, after the interstitial call and the A/B test timestamp are
        /// recorded.
        /// </summary>
        public void OnPiecePlaced()
        {
            GameMoveCount++;

            if (_pieceTray.GetPieceCount() == 0 && GameServices.GetAdvertising().CanShowInterstitial("INTERSTITIAL") && ABTestInterstitialManager.Instance.IsShowInterstitial())
            {
                LeanTween.delayedCall(0.25f, () =>
                {
                    GameServices.GetAdvertising().ShowInterstitial("INTERSTITIAL", true);

                    ABTestInterstitialManager.Instance.SetInterstitialShowTime(DateTime.UtcNow);
                    ABTestInterstitialManager.Instance.SetInterstitialShowed(true);
                    UpdateBoard();
                });
            }
            else
            {
                UpdateBoard();
            }
        }
        
        public void SaveMoveCount()
        {
            GameServices.GetDB().SetInt(MOVE_COUNT, GameMoveCount);
        }
        
        /// <summary>
        /// Clears the move count in memory and in the DB, so a later StartGame reads 0.
        /// </summary>
        public void ResetMoveCount()
        {
            GameMoveCount = 0;
            GameServices.GetDB().SetInt(MOVE_COUNT, 0);
        }

        public void OnPieceRemovedFromTray()
        {
            UpdateBoard();
        }

        /// <summary>
        /// Reads the stored index, adds one and writes it back, and also resets the per-game star
        /// count, since a new index means a new game.
        /// </summary>
        public static void IncreaseGameIndex()
        {
            int nextGameIndex = GameServices.GetDB().GetInt(GAME_INDEX) + 1;
            GameServices.GetDB().SetInt(GAME_INDEX, nextGameIndex);
            GameServices.GetStarService().ResetStarCountPerGame();
        }

        /// <summary>
        /// Reports 1 when no index has been stored yet.
        /// </summary>
        public static int GetGameIndex()
        {
            return GameServices.GetDB().GetInt(GAME_INDEX, 1);
        }

        /// <summary>
        /// Read, add and persist. Two lines cleared in one move with a count of 5 stored gives 7.
        /// </summary>
        public static void IncreaseDestroyLineCount(int totalLine = 1)
        {
            int nextDestroyLine = GetDestroyLineCount() + totalLine;
            GameServices.GetDB().SetInt(DESTROY_LINE, nextDestroyLine);
            GameServices.GetDB().PersistData();
        }

        public static int GetDestroyLineCount()
        {
            return GameServices.GetDB().GetInt(DESTROY_LINE, 0);
        }

        public static void ResetDestroyLineCount()
        {
            GameServices.GetDB().SetInt(DESTROY_LINE, 0);
            GameServices.GetDB().PersistData();
        }

        /// <summary>
        /// The flag is persisted right away, so a pending high-score event survives an app restart
        /// and is sent by the next ProcessHighScoreTrackEvent.
        /// </summary>
        public static void SetHighScoreEventFlag()
        {
            GameServices.GetDB().SetBool(HIGHSCORE_EVENT_FLAG, true);
            GameServices.GetDB().PersistData();
        }

        public static void RemoveHighScoreEventFlag()
        {
            GameServices.GetDB().SetBool(HIGHSCORE_EVENT_FLAG, false);
            GameServices.GetDB().PersistData();
        }

        public static bool HasHighScoreEventFlag()
        {
            return GameServices.GetDB().GetBool(HIGHSCORE_EVENT_FLAG);
        }

        public static void SendHighScoreTrackEvent()
        {
            // The reported score is read from the high-score service when the event is sent, not
            // taken from this session's score.
            GameServices.GetAnalytics().TrackEvent("highscore", new Dictionary<string, string>()
            {
                {"score",GameServices.GetHighScore().GetHighScore().ToString() }
            });
        }

        /// <summary>
        /// The event is sent at most once per flag because the flag is cleared right after sending.
        /// </summary>
        public static void ProcessHighScoreTrackEvent()
        {
            if (HasHighScoreEventFlag())
            {
                SendHighScoreTrackEvent();
                RemoveHighScoreEventFlag();
            }
        }

        /// <summary>
        /// The order matters. The grid resolves completed lines, the UI gets the new score, and the
        /// move count and game snapshot are saved. Only then does CheckGameOver deal a new batch if
        /// the tray is empty, so the snapshot saved here is taken before that refill.
        /// </summary>
        public void UpdateBoard()
        {
            _grid.HitComplete();
            UpdateUI();
            SaveMoveCount();
            GameServices.GetGameSettings().SaveGame(GetGameData(), true);
            CheckGameOver();
            durationManager.SaveLastActivity();
        }

        public void UpdateUI()
        {
            UIBridge.PublishEvent(
                GameEvent.ScoreUpdate,
                new Dictionary<string, object> { { "score", _scoreController.GetScore() } }
            );
        }

        /// <summary>
        /// An empty tray is refilled with three pieces before the move check, so the check runs on
        /// the new batch. The sound depends on whether the score beats the stored high score, and
        /// then TryContinueRv decides between a continue offer and a real GameOver.
        /// </summary>
        private void CheckGameOver()
        {
            if (_pieceTray.GetPieceCount() == 0)
            {
                _pieceTray.NewBatch(3, false);
            }

            bool movePossible = _pieceTray.HasAvailableMove(_grid);

            if(movePossible == false)
            {
                if (_scoreController.GetScore() > GameServices.GetHighScore().GetHighScore())
                {
                    GameServices.GetAudio().PlayEffect( "gameover_highscore", 1f, 1f, false );
                }
                else
                {
                    GameServices.GetAudio().PlayEffect( "gameover", 1f, 1f, false );
                }
                TryContinueRv( gameOver:true );

				ABTestInterstitialManager.Instance.SetSavedGame(false);
            }
        }

        private void ClearDistances()
        {
            _grid.ClearDistances();
        }

        /// <summary>
        /// Adds the Controller only when none exists, so repeated calls do not stack controllers.
        /// DisableControls tears it down and clears the field so it can be enabled again later.
        /// </summary>
        public void EnableControls()
        {
            if (_controller == null)
            {
                _controller = gameObject.AddComponent<Controller>();
                _controller.Init(this);
            }
        }

        public void DisableControls()
        {
            if (_controller != null)
            {
                _controller.Destroy();
                Destroy(_controller);
                _controller = null;
            }
        }

        /// <summary>
        /// The bus is created and subscribed to first, because the score and achievement
        /// controllers, the grid and the tray receive it or this Board when they are built. The
        /// tray is placed below the grid at y = -margin × 1.5, so a margin of 4 puts it at -6.
        /// </summary>
        private void InitComponents(GameData gameData)
        {
            _messageBus = new MessageBus();
            GetMessageBus().Subscribe(Topic.BlocksPlace, this);
            GetMessageBus().Subscribe(Topic.DestroyLine, this);
            GetMessageBus().Subscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Subscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Subscribe(Topic.PieceTrayRemove, this);

            _scoreController = new ScoreController(_messageBus, gameData.StartingScore);
            _achievementsController = new AchievementsController(_messageBus);

            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                ContinueGamePanel.Instance.SetBoardParameters(this, _messageBus);
            }

            _grid = Grid.NewGrid(gameData.InitialBlocks, this);
            _pieceTray = PieceTray.NewPieceTray(gameData.Pieces, gameData.CurrentPieces, this, new Vector3(0,-_grid.GetMaxMargin() * 3f / 2f, 0));
            
            // Restored from the snapshot so a resumed game keeps whether a continue was already
            // used.
            usedRvContinue = gameData.UsedRvContinue;

            StartGame();
        }

        /// <summary>
        /// The move count is reloaded from the DB so a resumed game keeps counting, and a fresh
        /// game reads the value ResetMoveCount left. The star data saved for the game is reloaded
        /// only when resuming. The start event is tagged "newg" or "midg".
        /// </summary>
        private void StartGame()
        {
            durationManager.BeginGameDuration(isNewGame);
            GameMoveCount = GameServices.GetDB().GetInt(MOVE_COUNT);

            _gameInProgress = true;
            EnableControls();

            UIBridge.PublishEvent(GameEvent.GameStarted, null);
            if (isNewGame==false)
            {
                GameServices.GetStarService().LoadStarEarnPerGame();
            }

            Dictionary<string, string> parameters = new Dictionary<string,string> ()
            {
                {"type",isNewGame ? "newg" : "midg"},
                {"skin_id", GameServices.GetThemeService().GetCurrentTheme().ToString() }
            };

            if(GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                parameters.Add("star_count", GameServices.GetStarService().GetStarCount().ToString());
            }

            GameServices.GetAnalytics().TrackEvent("start", parameters);
            ShowBanner();
		}

        public void ShowBanner()
        {
            bannerShowRequested = true;
            GameServices.GetAdvertising().ShowBanner();
        }

        /// <summary>
        /// Shows a cross-promo banner now and again every 10 s without end (setRepeat(-1)) until
        /// CancelBannerCrossPromoChange stops it through the stored token.
        /// </summary>
        private void ShowBannerCrossPromo()
        {
            GameServices.CrossPromo.ShowBannerCrossPromo();
            bannerCrossPromoChangeToken = LeanTween.delayedCall(10f, GameServices.CrossPromo.ShowBannerCrossPromo).setRepeat(-1).setOnCompleteOnRepeat(true);
        }

        /// <summary>
        /// Cancels any pending banner reload first, so a queued ShowBanner cannot bring the banner
        /// back after it is hidden.
        /// </summary>
        private void HideBanner()
        {
            Debug.Log("Banner hide request");
            CancelDelayedBannerLoad ();
            GameServices.GetAdvertising().HideBanner();
            bannerShowRequested = false;
            HideBannerCrossPromo();
        }

        private void HideBannerCrossPromo()
        {
            CancelBannerCrossPromoChange();
            GameServices.CrossPromo.HideBannerCrossPromo();
        }
            
        /// <summary>
        /// Cross-promo fills the slot while the ad banner is hidden and is removed once the banner
        /// is visible again.
        /// </summary>
        private void BannerVisibiltyChanged(string adUnitId, bool visibility)
        {
            Debug.Log("Banner visibility: " + visibility + " for: " + adUnitId);

            if (visibility == false) 
            {
                ShowBannerCrossPromo();
            }
            else
            {
                HideBannerCrossPromo();
            }
        }

        private void CancelDelayedBannerLoad ()
        {
            if (bannerLoadToken != null) 
            {
                LeanTween.cancel (bannerLoadToken.id);
                bannerLoadToken = null;
            }
        }

        /// <summary>
        /// The repeat is switched off before cancelling so the endless delayedCall stops, and the
        /// token is cleared so the next ShowBannerCrossPromo starts a new cycle.
        /// </summary>
        private void CancelBannerCrossPromoChange()
        {
            Debug.Log("Banner show cancel isbannerShown: " + GameServices.GetAdvertising().IsBannerShown());
            if (bannerCrossPromoChangeToken != null) 
            {
                Debug.Log("Banner show cancel token not null isbannerShown: " + GameServices.GetAdvertising().IsBannerShown());

                bannerCrossPromoChangeToken.setRepeat (0);
                bannerCrossPromoChangeToken.setOnCompleteOnRepeat (false);
                LeanTween.cancel (bannerCrossPromoChangeToken.id);
                bannerCrossPromoChangeToken = null;
            }
        }

        private void HandleBannerShown (AdEvent e, AdEventData data)
        {
            isBannerVisible = true;
            HideBannerCrossPromo ();
            bannerFirstTimeLoaded = true;

            CancelDelayedBannerLoad ();
        }

        /// <summary>
        /// Until a banner has loaded once, a failure destroys the banner and schedules a single
        /// ShowBanner retry 15 s later, replacing any earlier retry. After the first success only
        /// the cross-promo is restarted. The rotation is cancelled first so two repeating timers
        /// never run.
        /// </summary>
        private void HandleBannerFailed (AdEvent e, AdEventData data)
        {
            if (bannerFirstTimeLoaded == false) 
            {
                ((MoPubAdapter)GameServices.GetAdvertising()).DestroyBanner ();
                CancelDelayedBannerLoad ();

                bannerLoadToken = LeanTween.delayedCall (15f, ShowBanner);
            }

            CancelBannerCrossPromoChange();
            ShowBannerCrossPromo();
        }
        
        /// <summary>
        /// Of the topics subscribed to in InitComponents, only DestroyLine is acted on here. The
        /// count of its "strings" lists is the number of lines cleared, so clearing a row and a
        /// column adds 2.
        /// </summary>
        public void OnEvent(Event e)
        {
            switch (e.Topic)
            {
                case Topic.DestroyLine:
                    IncreaseDestroyLineCount(((List<List<GridBlock>>)e.Data["strings"]).Count);
                    break;
            }
        }

        /// <summary>
        /// A continue is offered only when at least half the cells are filled, the score is at
        /// least 300, a rewarded video can be shown, no continue has been used in this game, and
        /// the remote config selects one of the two rewarded modes. For example, 32 of 64 filled
        /// cells gives 0.5, which passes the fill test.
        /// </summary>
        private bool IsContinueAllowed()
        {
            GridBlock[][] gridBlocks = _grid.GetGridBlocks();
            float totalGridBlockCount = 0f;
            float filledGridBLockCount = 0f;

            long gameplaySecond = durationManager.GetTotalGameDuration();

            for (int i = 0; i < gridBlocks.Length; i++)
            {
                for (int j = 0; j < gridBlocks[i].Length; j++)
                {
                    totalGridBlockCount += 1f;
                    GridBlock it = gridBlocks[i][j];

                    if (it.GetBlockType() != BlockType.EMPTY)
                    {
                        filledGridBLockCount += 1f;
                    }
                }
            }

            string rewardedMode = GameServices.GetGameConfig().GetString("RewardedContinue_key");

            return (filledGridBLockCount / totalGridBlockCount >= 0.5f 
                && 
                _scoreController.GetScore() >= 300
                && 
                GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID")
                && 
                (usedRvContinue == false)
                && 
                (rewardedMode == "rewardedCheckmark" 
                    || 
                    rewardedMode == "rewardedPlaybutton"));
        }

        /// <summary>
        /// The game clock is paused first, because either path ends active play. Back, restart,
        /// non-game-over calls and disallowed continues go straight to GameOver. Otherwise an
        /// interstitial may be shown, and after 0.5 s the continue panel opens and the funnel step
        /// "visible" is logged.
        /// </summary>
        public void TryContinueRv(bool back = false, bool gameOver = false, bool didRestart = false)
        {
            durationManager.PauseGameDuration();

            bool isContinueAllowed = IsContinueAllowed();

            if ((gameOver == false) || (didRestart == true) || (isContinueAllowed == false))
            {
                GameOver(back, gameOver, didRestart);
                return;
            }

            if (GameServices.GetAdvertising().CanShowInterstitial("INTERSTITIAL"))
            {
                GameServices.GetAdvertising().ShowInterstitial("INTERSTITIAL", false);
            }

            LeanTween.delayedCall(0.5f, () =>
            {
                ContinueGamePanel.Instance.Show();
                Dictionary<string,string> extraRewardedData = new Dictionary<string,string>();
                extraRewardedData.Add("step", "visible");
                SendGameEvent("rewarded_funnel", durationManager.GetTotalGameDuration(), extraRewardedData);
            });
        }

        public void GameOver(bool back = false, bool gameOver = false, bool didRestart = false)
        {
            // Subscribers on the bus learn about the game over before any saving or UI work. The
            // duration is finalized only for a restart or a real game over, and is only read for
            // other exits.
            _messageBus.Publish(new Event(Topic.GameOver, this, null));

            var gameDuration = (didRestart || gameOver) 
                ? durationManager.CompleteGameDuration()
                : durationManager.GetTotalGameDuration();
            
            ClearDistances();

            Debug.Log("[GameOver]: BACK: " + (back ? "YES" : "NO") 
                + " GAMEOVER: " + (gameOver ? "YES" : "NO")
                + " RESTART: " + (didRestart ? "YES" : "NO"));

            if (GameServices.GetStarService().GetStarEarnPerSession() != 0)
            {
                UIManager.Instance.SendEconomyAnalytics("economy_earn", "en", GameServices.GetStarService().GetStarEarnPerSession());
                GameServices.GetStarService().ResetStarEarnPerSession();
            }

            // Exactly one of these analytics events fits the flags: back without game over, a
            // plain game over (tagged "rewarded_endgame" if a continue was used), or restart
            // without game over. Other combinations send none. These run before the resets below,
            // so the events report this game's moves and lines.
            if (back && !gameOver)
            {
                SendGameEvent("backtomenu", gameDuration);
                GameServices.GetStarService().ResetStarCountPerGame();
            }
            if (!back && !didRestart && gameOver)
            {
                SendGameEvent(usedRvContinue?"rewarded_endgame":"endgame", gameDuration);
            }
            if (didRestart && !gameOver)
            {
                SendGameEvent("restart", gameDuration);
            }
            // Per-game counters are cleared only when this game is really finished, so leaving
            // with back keeps them for resuming.
            if (gameOver || didRestart)
            {
                ResetMoveCount();
                ResetDestroyLineCount();
                GameServices.GetStarService().ResetStarCountPerGame();
            }

            // The high score is stored before ProcessHighScoreTrackEvent, so a new record flagged
            // here is sent in the same call.
            UpdateScoreDB();
            ProcessHighScoreTrackEvent();

            Game.GetInstance().SaveScreenshotData(GetGameData());
            HideBanner();
            
            var parameters = new Dictionary<string, object>
            {
                {"score", _scoreController.GetScore()},
                {"isDaily", GameServices.GetChallenge().IsInChallenge()},
                {"back", back && !gameOver},
                {"backRaw", back},
                {"restart", didRestart},
                {"gameOver", gameOver}
            };

            // Matches the three analytics cases above. In those, GameLost waits for the promise to
            // resolve. Any other flag combination publishes GameLost right away without an
            // interstitial.
            if (((back && !gameOver) || (!gameOver && didRestart) || (gameOver && !didRestart && !back))) 
            {
                Promise gameOverPromise = new Promise((resolve, reject) =>
                {
                    // The promise resolves straight away if no interstitial can be shown.
                    // Otherwise, after INTERSTITIAL_DELAY, the interstitial is requested with
                    // forceShow. If INTERSTITIAL_SHOWN has not fired within 0.5 s, the listener is
                    // removed, the adapter is reset when it is a MoPubAdapter, and the promise
                    // resolves. Otherwise resolution waits for INTERSTITIAL_DISMISSED.
                    if (GameServices.GetAdvertising().CanShowInterstitial(inAdUnitId: "INTERSTITIAL") == false)
                    {
                        Debug.Log("[Promise] Can't show Interstitial. So Skipping Promise chain.");
                        resolve(parameters);
                    }
                    else
                    {
                        Debug.Log("[Promise] Showing Interstitial.");
                        LeanTween.delayedCall(NetConfigManager.INTERSTITIAL_DELAY, () =>
                        {
                            var interstitialShowedSuccessfully = false;
                            Action<AdEvent, AdEventData> interstitialShowFailsafe = null;
                            interstitialShowFailsafe = (AdEvent e, AdEventData data) =>
                            {
                                interstitialShowedSuccessfully = true;
                            };
                            GameServices.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_SHOWN, interstitialShowFailsafe, true);
                            LeanTween.delayedCall(0.5f, () =>
                            {
                                if (interstitialShowedSuccessfully == false)
                                {
                                    GameServices.GetAdvertising().RemoveListener(AdEvent.INTERSTITIAL_SHOWN, interstitialShowFailsafe);
                                    if (GameServices.GetAdvertising().GetType() == typeof(MoPubAdapter))
                                    {
                                        ((MoPubAdapter)GameServices.GetAdvertising()).ResetInterstitial("INTERSTITIAL");
                                    }
                                    resolve(parameters);
                                }
                            });
                            GameServices.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_DISMISSED, (AdEvent e, AdEventData data) =>
                            {
                                resolve(parameters);
                            }, true);
                            GameServices.GetAdvertising().ShowInterstitial(inAdUnitId: "INTERSTITIAL", forceShow: true);
                        });
                    } 
                });

                // After GameLost, back sends the player home, and a restart that is not a game
                // over hides the game over panel. A real game over leaves the panel showing.
                gameOverPromise.Then((data) =>
                {
                    UIBridge.PublishEvent(GameEvent.GameLost, data as Dictionary<string, object>);
                    if (back)
                    {
                        UIBridge.PublishEvent(GameEvent.GoHomeFromGameOverPanel, null);
                    }
                    else if (!gameOver)
                    {
                        UIBridge.PublishEvent(GameEvent.HideGameOverPanel, null);
                    }
                    
                });
            }
            else
            {
                Debug.Log("[GameLost");
                UIBridge.PublishEvent(GameEvent.GameLost, parameters);
            }

            _gameInProgress = false;
            
            // The saved game is cleared only after a real game over, after the screenshot and
            // score have been taken from it, so back or restart keep their save.
            if (gameOver)
            {
                GameServices.GetGameSettings().ClearSave();
                GameServices.GetStarService().ResetStarCountPerGame();
            }
        }

        private void UpdateScoreDBWhenBackClicked(string iEventType, Dictionary<string, object> iEventPayload)
        {
            UpdateScoreDB();
        }

        /// <summary>
        /// Scores from a challenge never touch the high score. A normal score above the stored one
        /// (for example 1200 over 900) is submitted, and the analytics flag is set if it is not
        /// already set.
        /// </summary>
        public void UpdateScoreDB()
        {
            int localHighScore = _scoreController.GetScore();
            long publishedHighScore = GameServices.GetHighScore().GetHighScore();

            if (GameServices.GetChallenge().IsInChallenge() == false && localHighScore > publishedHighScore)
            {
                GameServices.GetHighScore().NewScore(localHighScore);
                if (!HasHighScoreEventFlag())
                {
                    SetHighScoreEventFlag();
                }
            }
        }

        /// <summary>
        /// Reverses the listener and bus registrations made in Init and InitComponents, so it must
        /// not run before Init, because GetMessageBus would be null. The grid and tray are torn
        /// down before the GameObject, and unused assets are then unloaded.
        /// </summary>
        public void Destroy()
        {
            EventDispatcher.RemoveEventListener("gdpr-boot-complete", continueInitAfterGDPRServiceBootComplete);
            UIBridge.RemoveListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
            UIBridge.RemoveListener(UIEvent.PauseClicked, OnPauseClicked);
            UIBridge.RemoveListener(UIEvent.PauseMenuDismissed, OnPauseMenuDismissed);

            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_SHOWN, HandleBannerShown);
            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_FAILED, HandleBannerFailed);
            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_CLICKED, HandleBannerFailed);

            MoPubManager.OnBannerVisibilityChangedEvent -= BannerVisibiltyChanged;

            GetMessageBus().Unsubscribe(Topic.BlocksPlace, this);
            GetMessageBus().Unsubscribe(Topic.DestroyLine, this);
            GetMessageBus().Unsubscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayRemove, this);

            if (_grid != null) {
                _grid.Destroy();
            }

            if (_pieceTray != null) {
                _pieceTray.Destroy();
            }

            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Unity calls this on pause and resume, so time spent in the background is kept out of the
        /// game duration.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (pause == true)
            {
                durationManager.PauseGameDuration();
            }
            else
            {
                durationManager.ContinueGameDuration();

                ABTestInterstitialManager.Instance.SetSavedGame(true);
            }
        }

        public bool InProgress()
        {
            return _gameInProgress;
        }

        /// <summary>
        /// Builds a new snapshot of the grid, the tray, the score and the continue flag. It is used
        /// for saving, for the screenshot and by InitComponents on restore.
        /// </summary>
        public GameData GetGameData()
        {
            GameData ret = new GameData();
            ret.InitialBlocks =  _grid.GetCurrentBlocks();
            ret.Pieces = _pieceTray.GetPieces();
            ret.CurrentPieces = _pieceTray.GetCurrentPieces();
            ret.StartingScore = _scoreController.GetScore();
            ret.UsedRvContinue = usedRvContinue;
            return ret;
        }

        /// <summary>
        /// Common analytics fields. The duration is divided by 1000 and rounded to one decimal, so
        /// 12345 becomes 12.3. Star fields are added only when the star system is enabled. Extra
        /// keys are added last, and one that repeats a common key would make Dictionary.Add throw.
        /// </summary>
        public void SendGameEvent(string type, long totalGameDuration, Dictionary<string,string> extraData = null)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string> ()
            {
                { "score", _scoreController.GetScore().ToString () },
                {
                    "duration",
                    Math.Round (totalGameDuration / 1000.0, 1).ToString ()
                },
                { "moves_count", GameMoveCount.ToString () },
                { "skin_id", GameServices.GetThemeService().GetCurrentTheme().ToString() },
                { "lines_cleared", GetDestroyLineCount().ToString() }
            };
            if(GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                parameters.Add("star_earn", GameServices.GetStarService().GetStarCountPerGame().ToString());
                parameters.Add("star_count", GameServices.GetStarService().GetStarCount().ToString() );
            }
            if (extraData != null)
            {
                foreach (var value in extraData)
                {
                    parameters.Add(value.Key, value.Value);
                }
            }

            GameServices.GetAnalytics().TrackEvent(type, parameters);
        }

        private void OnPauseClicked(string iEventType, Dictionary<string, object> iEventPayload)
        {
            durationManager.PauseGameDuration();
        }

        private void OnPauseMenuDismissed(string iEventType, Dictionary<string, object> iEventPayload)
        {
            durationManager.ContinueGameDuration();
        }

        /// <summary>
        /// Marks the continue as used, so IsContinueAllowed refuses another one and later events
        /// report "rewarded_endgame", and then clears the board through the flip animation.
        /// </summary>
        public void ContinueAfterRv()
        {
            usedRvContinue = true;
            FlipAnimation();
        }

		/// <summary>
		/// Runs once all block flips are done. The tray is refilled against the grid, UpdateBoard
		/// saves the game and checks for moves again, and bus subscribers are told play has
		/// resumed.
		/// </summary>
		public void FlipAnimationEnd()
		{
			isFlipAnimationPlaying = false;
		    _pieceTray.Reset(true,_grid);
			UpdateBoard();
		    _messageBus.Publish(new Event(Topic.GameContinue, this, null));
		}

		/// <summary>
		/// Flips run as a diagonal wave, with block (i, j) starting after (i + j) / 10 s. The end
		/// call waits for the latest start plus one flip plus one extra second. On an 8 × 8 grid
		/// that is 1.4 + 0.3 + 1 = 2.7 s.
		/// </summary>
		public void FlipAnimation()
		{
			isFlipAnimationPlaying = true;

			GridBlock[][] gridBlocks = _grid.GetGridBlocks ();
			float duration;
			float eachAnimDuration = 0.3f;
			float maxDuration = 0f;

			for (int i = 0; i < gridBlocks.Length; i++)
			{
				for (int j = 0; j < gridBlocks[i].Length; j++)
				{
					GridBlock block = gridBlocks [i][j];

					duration = (i + j) / 10.0f;
					block.FlipAnimation (duration, eachAnimDuration);

					if (duration > maxDuration) {
						maxDuration = duration;
					}
				}
			}
			maxDuration += eachAnimDuration;
			maxDuration += 1;
			LeanTween.delayedCall (maxDuration, FlipAnimationEnd);
		}

		public bool IsFlipAnimationPlaying(){
			return isFlipAnimationPlaying;
		}
    }
}
