using Assets.Scripts.Game.Component.MBus;
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.UI;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Offers one continue after a rewarded video when no piece fits. It hides itself when the
    /// board's game ends, which is also what declining does. While the board flips after a watched
    /// video, the game screen's Back and Pause are away, so nothing cuts the flip short.
    /// </summary>
    public class ContinueGamePanel : MonoBehaviour, Subscriber
    {
        public static ContinueGamePanel Instance { get; private set; }

        private Board _board;
        private GameObject _panel;
        private GameObject[] _controls;

        void Awake()
        {
            Instance = this;
            _panel = transform.Find("ContinuePanel").gameObject;
            _controls = new[] { transform.Find("Game/BackButton").gameObject, transform.Find("Game/PauseButton").gameObject };
            _panel.transform.Find("WatchButton").GetComponent<Button>().onClick.AddListener(Watch);
            _panel.transform.Find("NoThanksButton").GetComponent<Button>().onClick.AddListener(() => _board.GameOver(false, true, false));
        }

        public void SetBoardParameters(Board board, MessageBus bus)
        {
            _board = board;
            bus.Subscribe(Topic.GameOver, this);
            bus.Subscribe(Topic.GameContinue, this);
        }

        public void Show()
        {
            _panel.SetActive(true);
        }

        public void OnEvent(Event e)
        {
            _panel.SetActive(false);
            SetControlsActive(true);
        }

        private void SetControlsActive(bool active)
        {
            foreach (GameObject control in _controls)
            {
                control.SetActive(active);
            }
        }

        /// <summary>
        /// Only a granted reward continues; otherwise the panel stays for another try or a decline.
        /// </summary>
        private void Watch()
        {
            GameServices.GetAdvertising().ShowRewardedVideo("REWARDED_VID", rewarded =>
            {
                if (rewarded)
                {
                    _panel.SetActive(false);
                    SetControlsActive(false);
                    _board.ContinueAfterRv();
                    _board.durationManager.ContinueGameDuration();
                }
            });
        }
    }
}
