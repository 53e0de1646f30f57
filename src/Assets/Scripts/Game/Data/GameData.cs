using System.Collections.Generic;
using Assets.Scripts.Game.Component.Grid;

namespace Assets.Scripts.Game.Data
{
    /// <summary>
    /// One board as saved: the cells, the piece set (shapes as rows of '1'/'0' joined by '|'),
    /// the tray's shape per slot (null slot = taken; null array = fresh game), score and whether
    /// the rewarded continue was used.
    /// </summary>
    public class GameData
    {
        public BlockType[][] InitialBlocks;
        public List<string> Pieces;
        public string[] CurrentPieces;
        public int StartingScore;
        public bool UsedRvContinue;
    }
}
