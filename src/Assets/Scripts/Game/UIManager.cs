using System.Collections.Generic;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// The canvas: shows one of the menu, the game screen, the pause menu and the game-over panel,
    /// turns their buttons into UIEvents and shows what the GameEvents say.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance { get; private set; }

        private GameObject _menu;
        private GameObject _game;
        private GameObject _pauseMenu;
        private GameObject _gameOver;

        void Awake()
        {
            Instance = this;
            _menu = transform.Find("Menu").gameObject;
            _game = transform.Find("Game").gameObject;
            _pauseMenu = transform.Find("PauseMenu").gameObject;
            _gameOver = transform.Find("GameOver").gameObject;

            OnClick("Menu/MenuPlayButton", () => Play(false));
            OnClick("Menu/PrivacyButton", () => GameServices.GetDataPolicy().ShowPrivacyPolicySettings());
            // Leaving by Back pauses the duration first, so the time played so far is kept for a
            // resumed game.
            OnClick("Game/BackButton", () =>
            {
                UIBridge.PublishEvent(UIEvent.PauseClicked);
                Leave();
            });
            OnClick("Game/PauseButton", () =>
            {
                UIBridge.PublishEvent(UIEvent.PauseClicked);
                UIBridge.PublishEvent(UIEvent.UIEnableChanged, new Dictionary<string, object> { { "isEnabled", true } });
                Show(_pauseMenu);
            });
            OnClick("PauseMenu/ResumeButton", () =>
            {
                ClosePauseMenu();
                Show(_game);
            });
            // The pause menu goes at once, so a second press can't start another board.
            OnClick("PauseMenu/RestartButton", () =>
            {
                ClosePauseMenu();
                _pauseMenu.SetActive(false);
                Play(true);
            });
            OnClick("PauseMenu/PauseHomeButton", Leave);
            // The board that ended is still live: Game ends it once more as a restart, which sends
            // no second endgame, and then starts a fresh one.
            OnClick("GameOver/GameOverPlayButton", () => Play(true, true));
            OnClick("GameOver/GameOverHomeButton", () =>
            {
                UIBridge.PublishEvent(UIEvent.EndGame, new Dictionary<string, object> { { "back", true }, { "gameOver", true } });
                Show(_menu);
            });

            UIBridge.AddListener(GameEvent.GameStarted, (type, payload) => Show(_game));
            UIBridge.AddListener(GameEvent.ScoreUpdate, (type, payload) => SetText("Game/ScoreText", payload["score"]));
            UIBridge.AddListener(GameEvent.GameLost, OnGameLost);
            UIBridge.AddListener(GameEvent.GoHomeFromGameOverPanel, (type, payload) => Show(_menu));
            UIBridge.AddListener(GameEvent.HideGameOverPanel, (type, payload) => Show(_game));
        }

        public void Init(bool hasSave)
        {
            Show(hasSave ? _game : _menu);
        }

        private void OnClick(string path, UnityAction action)
        {
            transform.Find(path).GetComponent<Button>().onClick.AddListener(action);
        }

        private void SetText(string path, object value)
        {
            transform.Find(path).GetComponent<Text>().text = value.ToString();
        }

        private void Show(GameObject screen)
        {
            foreach (GameObject each in new[] { _menu, _game, _pauseMenu, _gameOver })
            {
                each.SetActive(each == screen);
            }
        }

        private void Play(bool restart, bool gameOver = false)
        {
            UIBridge.PublishEvent(UIEvent.PlayClicked, new Dictionary<string, object> { { "restart", restart }, { "gameOver", gameOver } });
        }

        private void Leave()
        {
            UIBridge.PublishEvent(UIEvent.BackClicked);
            UIBridge.PublishEvent(UIEvent.EndGame, new Dictionary<string, object> { { "back", true } });
        }

        private void ClosePauseMenu()
        {
            UIBridge.PublishEvent(UIEvent.PauseMenuDismissed);
            UIBridge.PublishEvent(UIEvent.UIEnableChanged, new Dictionary<string, object> { { "isEnabled", false } });
        }

        /// <summary>
        /// Only a plain game over shows the panel; back, restart and the panel's own Home do not.
        /// </summary>
        private void OnGameLost(string type, Dictionary<string, object> payload)
        {
            if ((bool)payload["gameOver"] && !(bool)payload["restart"] && !(bool)payload["backRaw"])
            {
                SetText("GameOver/GameOverScoreText", payload["score"]);
                SetText("GameOver/BestText", "BEST " + GameServices.GetHighScore().GetHighScore());
                Show(_gameOver);
            }
        }

        public void SendEconomyAnalytics(string type, string currency, int amount)
        {
            GameServices.GetAnalytics().TrackEvent(type, new Dictionary<string, string> { { "currency", currency }, { "amount", amount.ToString() } });
        }
    }
}
