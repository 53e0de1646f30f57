using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Component.MBus;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;
using Random = System.Random;

namespace Assets.Scripts.Game.Component.Pieces
{
    /// <summary>
    /// Three slots below the grid holding pieces shown at half size; a placed piece leaves its slot
    /// empty until a new batch.
    /// </summary>
    public class PieceTray
    {
        /// <summary>
        /// The classic set: lines of 1 to 5 both ways, the 2x2 and 3x3 squares, and the small and
        /// large L in their four turns.
        /// </summary>
        internal static readonly List<string> PIECE_SET = new List<string>
        {
            "1", "11", "111", "1111", "11111", "1|1", "1|1|1", "1|1|1|1", "1|1|1|1|1", "11|11", "111|111|111",
            "10|11", "01|11", "11|10", "11|01", "100|100|111", "001|001|111", "111|100|100", "111|001|001"
        };
        internal const float SLOT_WIDTH = 3f;
        private const float TRAY_SCALE = 0.5f;
        private static readonly Random random = new Random();

        private readonly Piece[] _slots = new Piece[3];
        private List<string> _pieces;
        private Board _board;
        private GameObject _root;
        private Grid.Grid _grid;

        public static PieceTray NewPieceTray(List<string> pieces, string[] currentPieces, Board board, Vector3 position)
        {
            PieceTray tray = new PieceTray { _pieces = pieces, _board = board, _root = new GameObject("PieceTray") };
            tray._root.transform.SetParent(board.transform, false);
            tray._root.transform.position = position;
            if (currentPieces == null)
            {
                tray.NewBatch(3, false);
            }
            else
            {
                for (int i = 0; i < currentPieces.Length; i++)
                {
                    if (currentPieces[i] != null)
                    {
                        tray.Add(i, currentPieces[i]);
                    }
                }
            }
            return tray;
        }

        private void Add(int slot, string shape)
        {
            GameObject pieceObject = new GameObject("Piece" + slot + " " + shape);
            pieceObject.transform.SetParent(_root.transform, false);
            Piece piece = pieceObject.AddComponent<Piece>();
            piece.shape = shape;
            piece.slot = slot;
            piece.tray = this;
            piece.Draw();
            _slots[slot] = piece;
            Return(piece);
        }

        /// <summary>
        /// Puts the piece back in its slot at tray size.
        /// </summary>
        internal void Return(Piece piece)
        {
            piece.transform.localPosition = new Vector3((piece.slot - 1) * SLOT_WIDTH, 0, 0);
            piece.transform.localScale = Vector3.one * TRAY_SCALE;
        }

        internal void Remove(Piece piece)
        {
            _slots[piece.slot] = null;
            Object.Destroy(piece.gameObject);
            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayRemove, this, null));
        }

        public int GetPieceCount()
        {
            return _slots.Count(piece => piece != null);
        }

        /// <summary>
        /// Fills the first count slots at random from the piece set; with onlyFitting, only from the
        /// shapes that fit the grid given to the last Reset.
        /// </summary>
        public void NewBatch(int count, bool onlyFitting)
        {
            List<string> choice = onlyFitting ? _pieces.FindAll(_grid.HasRoom) : _pieces;
            for (int i = 0; i < count; i++)
            {
                Add(i, choice[random.Next(choice.Count)]);
            }
            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayNew, this, null));
        }

        public bool HasAvailableMove(Grid.Grid grid)
        {
            return _slots.Any(piece => piece != null && grid.HasRoom(piece.shape));
        }

        public List<string> GetPieces()
        {
            return _pieces;
        }

        public string[] GetCurrentPieces()
        {
            return _slots.Select(piece => piece == null ? null : piece.shape).ToArray();
        }

        /// <summary>
        /// Drops the pieces left and deals three new ones.
        /// </summary>
        public void Reset(bool onlyFitting, Grid.Grid grid)
        {
            _grid = grid;
            for (int i = 0; i < _slots.Length; i++)
            {
                if (_slots[i] != null)
                {
                    Object.Destroy(_slots[i].gameObject);
                    _slots[i] = null;
                }
            }
            NewBatch(3, onlyFitting);
        }

        public void Destroy()
        {
            Object.Destroy(_root);
        }
    }
}
