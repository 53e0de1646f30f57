using System.Collections.Generic;
using BrataRen.Framework.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public static class Config
    {
        // Loads the shipped settings (Resources/GameSettings.json) into the game config, which then is ready.
        public static void Initialize()
        {
            TextAsset settings = Resources.Load<TextAsset>("GameSettings");
            GameServices.GetGameConfig().Load(JsonConvert.DeserializeObject<Dictionary<string, object>>(settings.text));
        }
    }
}
