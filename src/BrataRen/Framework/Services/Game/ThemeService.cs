using System;
using UnityEngine;

namespace BrataRen.Framework.Services.Game
{
    /// <summary>
    /// The game ships one theme, id 0, on a dark blue background; nothing changes it while the game
    /// runs, so a change listener is never called.
    /// </summary>
    public class ThemeService : AbstractService, IService
    {
        public ThemeService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public int GetCurrentTheme()
        {
            return 0;
        }

        public Color GetBackgroundColor()
        {
            return new Color(0.1f, 0.12f, 0.2f, 1f);
        }

        public void AddListener(Action listener)
        {
        }
    }
}
