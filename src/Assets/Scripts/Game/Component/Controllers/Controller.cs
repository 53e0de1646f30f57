using Assets.Scripts.Game.Component.Pieces;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Controllers
{
    /// <summary>
    /// The player's touch: a press on a tray piece picks it up, the piece follows the touch raised
    /// by the board's drag shift, and the release places it or sends it back to its slot.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        private Board _board;
        internal Piece dragged;

        public void Init(Board board)
        {
            _board = board;
        }

        void Update()
        {
            if (_board.IsFlipAnimationPlaying())
            {
                return;
            }
            Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pointer.z = 0;
            if (Input.GetMouseButtonDown(0))
            {
                dragged = PieceAt(pointer);
            }
            if (dragged == null)
            {
                return;
            }
            dragged.transform.position = pointer + new Vector3(0, _board.GetDragShift(), 0);
            dragged.transform.localScale = Vector3.one;
            if (Input.GetMouseButtonUp(0))
            {
                Piece piece = dragged;
                dragged = null;
                if (_board.IsPlacementAvailable(piece))
                {
                    piece.tray.Remove(piece);
                    _board.OnPiecePlaced();
                }
                else
                {
                    piece.tray.Return(piece);
                }
            }
        }

        private Piece PieceAt(Vector3 pointer)
        {
            foreach (Piece piece in gameObject.GetComponentsInChildren<Piece>())
            {
                Vector3 distance = piece.transform.position - pointer;
                if (Mathf.Abs(distance.x) < PieceTray.SLOT_WIDTH / 2f && Mathf.Abs(distance.y) < PieceTray.SLOT_WIDTH / 2f)
                {
                    return piece;
                }
            }
            return null;
        }

        /// <summary>
        /// A piece held when the controls go off goes back to the tray.
        /// </summary>
        public void Destroy()
        {
            if (dragged != null)
            {
                dragged.tray.Return(dragged);
                dragged = null;
            }
        }
    }
}
