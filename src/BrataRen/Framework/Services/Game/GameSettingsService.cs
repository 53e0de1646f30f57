/*
 * Saves, clears and restores the game in progress through the DB service under one key, as JSON of
 * GameData. It also builds a fresh starting game.
 */
using System.Linq;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Game
{
    /// <summary>
    /// The game in progress, kept as JSON in the DB; an empty string means no saved game.
    /// </summary>
    public class GameSettingsService : AbstractService, IService
    {
        private const string SAVED_GAME = "SavedGame";
        private const int GRID_SIZE = 8;

        public GameSettingsService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public void SaveGame(GameData gameData, bool flush)
        {
            // The flush flag is passed through, so a save without it stays in memory until the DB
            // is persisted.
            GameServices.GetDB().SetString(SAVED_GAME, JsonConvert.SerializeObject(gameData), flush);
        }

        public void ClearSave()
        {
            // Clearing writes the empty string, which HasSavedGame reads as no save, and flushes
            // it.
            GameServices.GetDB().SetString(SAVED_GAME, "", true);
        }

        public bool HasSavedGame()
        {
            return !string.IsNullOrEmpty(GameServices.GetDB().GetString(SAVED_GAME, ""));
        }

        public GameData GetSavedGameData()
        {
            // Meant to be called after HasSavedGame returns true.
            return JsonConvert.DeserializeObject<GameData>(GameServices.GetDB().GetString(SAVED_GAME, ""));
        }

        public GameData GetDefaultGameData()
        {
            // An 8 by 8 grid of default BlockType values, and a new list copied from PIECE_SET so
            // the game can change its pieces without touching the set.
            return new GameData
            {
                InitialBlocks = Enumerable.Range(0, GRID_SIZE).Select(r => new BlockType[GRID_SIZE]).ToArray(),
                Pieces = PieceTray.PIECE_SET.ToList()
            };
        }
    }
}
