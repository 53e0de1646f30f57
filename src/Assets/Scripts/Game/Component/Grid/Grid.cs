using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Grid
{
    /// <summary>
    /// The square grid of cells centred on the world origin, row 0 at the top. It places pieces,
    /// clears full lines and lights the cells a dragged piece would take.
    /// </summary>
    public class Grid : MonoBehaviour
    {
        private GridBlock[][] _blocks;
        private Board _board;

        internal static float Step
        {
            get { return Board.GetCubeSize() + Board.GetSpacing(); }
        }

        public static Grid NewGrid(BlockType[][] blocks, Board board)
        {
            GameObject gridObject = new GameObject("Grid");
            gridObject.transform.SetParent(board.transform, false);
            Grid grid = gridObject.AddComponent<Grid>();
            grid._board = board;
            grid._blocks = new GridBlock[blocks.Length][];
            float half = (blocks.Length - 1) / 2f;
            for (int r = 0; r < blocks.Length; r++)
            {
                grid._blocks[r] = new GridBlock[blocks[r].Length];
                for (int c = 0; c < blocks[r].Length; c++)
                {
                    Vector3 position = new Vector3((c - half) * Step, (half - r) * Step, 0);
                    GridBlock block = GridBlock.NewSquare("Cell " + r + "," + c, gridObject.transform, position, GridBlock.EMPTY_COLOR).gameObject.AddComponent<GridBlock>();
                    block.SetBlockType(blocks[r][c]);
                    grid._blocks[r][c] = block;
                }
            }
            return grid;
        }

        public float GetMaxMargin()
        {
            return _blocks.Length * Step / 2f;
        }

        /// <summary>
        /// The cells the shape's blocks take with its top-left corner at (row, col), or null when
        /// one of them is off the grid or taken.
        /// </summary>
        private List<GridBlock> CellsAt(List<int[]> blocks, int row, int col)
        {
            List<GridBlock> cells = new List<GridBlock>();
            foreach (int[] b in blocks)
            {
                int r = row + b[0], c = col + b[1];
                if (r < 0 || c < 0 || r >= _blocks.Length || c >= _blocks.Length || _blocks[r][c].GetBlockType() != BlockType.EMPTY)
                {
                    return null;
                }
                cells.Add(_blocks[r][c]);
            }
            return cells;
        }

        /// <summary>
        /// The cells under the piece: its first block is rounded to the nearest cell and the others
        /// follow the shape, so the piece keeps its shape wherever it is dropped.
        /// </summary>
        private List<GridBlock> CellsUnder(Piece piece)
        {
            List<int[]> blocks = Piece.ParseShape(piece.shape);
            Vector3 first = piece.transform.GetChild(0).position;
            float half = (_blocks.Length - 1) / 2f;
            return CellsAt(blocks, Mathf.RoundToInt(half - first.y / Step) - blocks[0][0], Mathf.RoundToInt(first.x / Step + half) - blocks[0][1]);
        }

        public bool IsPlacementAvailable(Piece piece)
        {
            List<GridBlock> cells = CellsUnder(piece);
            if (cells == null)
            {
                return false;
            }
            foreach (GridBlock cell in cells)
            {
                cell.SetBlockType(BlockType.FILLED);
            }
            _board.GetMessageBus().Publish(new Event(Topic.BlocksPlace, this, new Dictionary<string, object> { { "count", cells.Count } }));
            return true;
        }

        /// <summary>
        /// True when the shape fits somewhere on the grid.
        /// </summary>
        internal bool HasRoom(string shape)
        {
            List<int[]> blocks = Piece.ParseShape(shape);
            return Enumerable.Range(0, _blocks.Length * _blocks.Length).Any(i => CellsAt(blocks, i / _blocks.Length, i % _blocks.Length) != null);
        }

        /// <summary>
        /// Empties every full row and column at once, so a cell shared by a full row and a full
        /// column counts in both lines.
        /// </summary>
        public void HitComplete()
        {
            List<List<GridBlock>> lines = new List<List<GridBlock>>();
            for (int i = 0; i < _blocks.Length; i++)
            {
                lines.Add(_blocks[i].ToList());
                lines.Add(_blocks.Select(row => row[i]).ToList());
            }
            lines.RemoveAll(line => line.Any(block => block.GetBlockType() == BlockType.EMPTY));
            if (lines.Count == 0)
            {
                return;
            }
            foreach (List<GridBlock> line in lines)
            {
                line.ForEach(block => block.SetBlockType(BlockType.EMPTY));
            }
            _board.GetMessageBus().Publish(new Event(Topic.DestroyLine, this, new Dictionary<string, object> { { "strings", lines } }));
        }

        public void ClearDistances()
        {
            foreach (GridBlock[] row in _blocks)
            {
                foreach (GridBlock block in row)
                {
                    block.Paint(false);
                }
            }
        }

        void Update()
        {
            ClearDistances();
            Controller controller = _board.GetComponent<Controller>();
            List<GridBlock> cells = controller != null && controller.dragged != null ? CellsUnder(controller.dragged) : null;
            if (cells != null)
            {
                cells.ForEach(block => block.Paint(true));
            }
        }

        public GridBlock[][] GetGridBlocks()
        {
            return _blocks;
        }

        public BlockType[][] GetCurrentBlocks()
        {
            return _blocks.Select(row => row.Select(block => block.GetBlockType()).ToArray()).ToArray();
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
