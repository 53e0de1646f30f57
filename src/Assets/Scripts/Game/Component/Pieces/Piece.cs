using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Component.Grid;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Pieces
{
    /// <summary>
    /// A tray piece: its shape (rows of '1' and '0' joined by '|', top row first) drawn as one
    /// block per '1' around the piece's position.
    /// </summary>
    public class Piece : MonoBehaviour
    {
        internal string shape;
        internal int slot;
        internal PieceTray tray;

        /// <summary>
        /// The {row, column} of every block, e.g. "10|11" gives {0,0}, {1,0}, {1,1}.
        /// </summary>
        internal static List<int[]> ParseShape(string shape)
        {
            string[] rows = shape.Split('|');
            List<int[]> blocks = new List<int[]>();
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] == '1')
                    {
                        blocks.Add(new[] { r, c });
                    }
                }
            }
            return blocks;
        }

        internal void Draw()
        {
            string[] rows = shape.Split('|');
            float halfWidth = (rows.Max(row => row.Length) - 1) / 2f;
            float halfHeight = (rows.Length - 1) / 2f;
            foreach (int[] b in ParseShape(shape))
            {
                GridBlock.NewSquare("Block", transform, new Vector3((b[1] - halfWidth) * Grid.Grid.Step, (halfHeight - b[0]) * Grid.Grid.Step, 0), GridBlock.FILLED_COLOR);
            }
        }
    }
}
