using UnityEngine;

namespace Assets.Scripts.Game.Component.Grid
{
    public enum BlockType
    {
        EMPTY,
        FILLED
    }

    /// <summary>
    /// One grid cell: its type, drawn as the colour of its sprite.
    /// </summary>
    public class GridBlock : MonoBehaviour
    {
        internal static readonly Color EMPTY_COLOR = Color.gray;
        internal static readonly Color FILLED_COLOR = Color.yellow;
        internal static readonly Color HIGHLIGHT_COLOR = Color.white;

        private BlockType _type;

        /// <summary>
        /// A square of the cube size, the look shared by grid cells and piece blocks.
        /// </summary>
        internal static SpriteRenderer NewSquare(string name, Transform parent, Vector3 localPosition, Color color)
        {
            GameObject square = new GameObject(name);
            square.transform.SetParent(parent, false);
            square.transform.localPosition = localPosition;
            SpriteRenderer renderer = square.AddComponent<SpriteRenderer>();
            renderer.sprite = Resources.Load<Sprite>("Sprites/Block");
            renderer.color = color;
            return renderer;
        }

        public BlockType GetBlockType()
        {
            return _type;
        }

        internal void SetBlockType(BlockType type)
        {
            _type = type;
            Paint(false);
        }

        internal void Paint(bool highlight)
        {
            GetComponent<SpriteRenderer>().color = highlight ? HIGHLIGHT_COLOR : _type == BlockType.EMPTY ? EMPTY_COLOR : FILLED_COLOR;
        }

        /// <summary>
        /// Turns the cell over after the delay: filled becomes empty and empty filled, at the middle
        /// of its flip.
        /// </summary>
        public void FlipAnimation(float delay, float duration)
        {
            LeanTween.delayedCall(delay + duration / 2f, () =>
            {
                SetBlockType(_type == BlockType.EMPTY ? BlockType.FILLED : BlockType.EMPTY);
            });
        }
    }
}
