/*
 * Tests the grid game end to end and through its parts. Most tests seed a saved game (cells,
 * score, tray shapes) into a data folder with Save, replay scripted commands through
 * TestWorld.Play and read its text output: `screen` dumps of named objects plus analytics, audio
 * and leaderboard log lines. Boards, Filled and Pieces pick the grid, tray and score lines out of
 * each dump, and DragPoints turns a tray slot and a target cell into world coordinates for drag
 * commands. Other tests boot in this process with Boot and drag through Host, or build a Grid,
 * PieceTray or GameDurationManager directly and reach private members by reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Game;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Grid = Assets.Scripts.Game.Component.Grid.Grid;

[Collection("Host")]
public class GameplayTests
{
    /// <summary>
    /// A filled cell's line in a screen dump contains this text; Filled counts cells by it.
    /// </summary>
    private const string FILLED = "color=(1,0.92,0.02,1)";
    /// <summary>
    /// Grid spacing between cell centres, taken from the game so that the drag targets follow it.
    /// </summary>
    private static readonly float Step = Grid.Step;
    // A checkerboard: half filled, no line, and no room for the 3x3 piece before or after the flip.
    private static readonly Func<int, int, bool> Crowded = (r, c) => (r + c) % 2 == 0;

    /// <summary>
    /// Builds an 8x8 row-major cell array from a predicate on (row, column); for example, (r, c)
    /// =&gt; r == 0 &amp;&amp; c &lt; 7 fills cells 0 to 6 of the top row.
    /// </summary>
    private static BlockType[][] Cells(Func<int, int, bool> filled)
    {
        return Enumerable.Range(0, 8).Select(r => Enumerable.Range(0, 8).Select(c => filled(r, c) ? BlockType.FILLED : BlockType.EMPTY).ToArray()).ToArray();
    }

    // Saves a game in the data folder (a new one when null), keeping what an earlier save there holds.
    internal static string Save(string dir, Func<int, int, bool> filled, int score, params string[] tray)
    {
        dir = dir ?? TestWorld.NewDataDir();
        TestWorld.Services(dir);
        GameSettingsService settings = GameServices.GetGameSettings();
        // Starting from an existing save lets fields not set here, such as UsedRvContinue, carry
        // over from an earlier run; otherwise it starts from the defaults.
        GameData data = settings.HasSavedGame() ? settings.GetSavedGameData() : settings.GetDefaultGameData();
        data.InitialBlocks = Cells(filled);
        data.StartingScore = score;
        // Shapes are rows split by '|': "111|111|111" is the 3x3 square, "1|1|1|1|1" a vertical
        // five and "11111" a horizontal five; a null entry leaves that slot empty.
        data.CurrentPieces = tray;
        settings.SaveGame(data, true);
        GameServices.Destroy();
        return dir;
    }

    // From a tray slot to where the piece's centre lands on (row, col), the touch being below it by the drag shift.
    private static Vector3[] DragPoints(int slot, float row, float col)
    {
        // Slot x is (slot - 1) * 3, so slot 0 sits at -3, at height -6 * Step. Column 3.5 and row
        // 3.5 map to the grid centre (0, 0). Row 0, column 0 gives x = -3.5 * Step and y = 3.5 *
        // Step - 1.333 * Step, about 2.167 * Step.
        return new[] { new Vector3((slot - 1) * 3, -6 * Step), new Vector3((col - 3.5f) * Step, (3.5f - row) * Step - 4 * Step / 3) };
    }

    private static string Drag(int slot, float row, float col)
    {
        Vector3[] p = DragPoints(slot, row, col);
        // The invariant culture keeps '.' as the decimal point, so the command reads the same
        // whatever locale a test runs under.
        return string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", p[0].x, p[0].y, p[1].x, p[1].y);
    }

    private static string Play(string dir, params string[] commands)
    {
        // Every run first accepts the terms notice, because the menu under it takes no touch; the
        // commands follow, one per line.
        return TestWorld.Play("click NoticeAcceptButton\n" + string.Join("\n", commands), dir);
    }

    // Each `screen` listing's cells, tray pieces and score.
    private static string[] Boards(string output)
    {
        // Splits on each "> screen" echo, drops the text before the first one and keeps only cell,
        // tray piece and score lines. Two listings are then equal exactly when the board, tray and
        // score match.
        return output.Split("> screen").Skip(1).Select(s => string.Join("\n", s.Split('\n').Where(l => l.Contains("Cell ") || l.Contains("Piece") || l.Contains("ScoreText")))).ToArray();
    }

    private static int Filled(string board)
    {
        return board.Split('\n').Count(l => l.Contains("Cell ") && l.Contains(FILLED));
    }

    private static int Pieces(string board)
    {
        // The leading space and the digit limit the match to names such as Piece0.
        return Regex.Matches(board, @" Piece\d").Count;
    }

    private static Board Boot(Func<int, int, bool> filled, int score, params string[] tray)
    {
        // Boots in this process on a fresh save and accepts the notice. It returns the live Board
        // so that tests can read its game data after dragging through Host.
        TestWorld.Boot(Save(null, filled, score, tray));
        TestWorld.AcceptNotice();
        return UnityEngine.Object.FindObjectOfType<Board>();
    }

    private static void DragIn(int slot, float row, float col)
    {
        Vector3[] p = DragPoints(slot, row, col);
        Host.Drag(p[0], p[1]);
    }

    private static T Field<T>(object o, string name)
    {
        // A wrong field name makes GetField return null, and the GetValue call then throws.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    [Fact]
    public void PlayStartsAnEmptyGridWithThreePieces()
    {
        // With no data folder there is no save, so Play must start a new game: analytics reports
        // type newg, and the board shows 64 empty cells and three pieces.
        string output = Play(null, "click MenuPlayButton", "screen");
        Assert.Contains("[Analytics] start type=newg skin_id=0 star_count=0", output);
        string board = Boards(output)[0];
        Assert.Equal(64, Regex.Matches(board, "Cell ").Count);
        Assert.Equal(0, Filled(board));
        Assert.Equal(3, Pieces(board));
        Assert.Contains("ScoreText (0, 0) text=\"0\"", board);
    }

    [Fact]
    public void DragPlacesScoresClearsTheLineAndRefillsTheTray()
    {
        // Top row filled in columns 0 to 6, with a single cell in slot 0 and the other slots
        // empty.
        string dir = Save(null, (r, c) => r == 0 && c < 7, 0, "1", null, null);
        // The first drag targets the taken cell (0,0) and the second lands above the grid at row
        // -3, so neither places and the piece is back in its tray position. Dropping on (0,7) then
        // fills the row, which clears; the score reads 11 and the emptied tray is refilled to
        // three.
        string output = Play(dir, Drag(0, 0, 0), Drag(0, -3, 3), "screen", Drag(0, 0, 7), "wait 1", "screen", "click BackButton");
        string[] boards = Boards(output);
        Assert.Equal(7, Filled(boards[0]));
        Assert.Contains("Piece0 1 (-3, -6.36)", boards[0]);
        Assert.Equal(0, Filled(boards[1]));
        Assert.Equal(3, Pieces(boards[1]));
        Assert.Contains("text=\"11\"", boards[1]);
        Assert.Matches(@"backtomenu score=11 .*moves_count=1 .*lines_cleared=1 ", output);
    }

    [Fact]
    public void GameOverEndsTheGameStoresTheBestAndClearsTheSave()
    {
        // Cells where (r + c) % 4 == 0 leave empty runs of at most three in every row, so once the
        // single cell is placed the horizontal five has nowhere to go. The game ends at 51, which
        // the audio cue and the BEST text show as a new best.
        string dir = Save(null, (r, c) => (r + c) % 4 == 0, 50, "1", "11111", null);
        string output = Play(dir, Drag(0, 0, 1), "wait 8", "screen");
        Assert.Contains("[Audio] gameover_highscore", output);
        Assert.Matches(@"\[Analytics\] endgame score=51 duration=[\d.]+ moves_count=1 skin_id=0 lines_cleared=0 star_earn=0 star_count=0", output);
        Assert.Contains("GameOverScoreText (0, 0) text=\"51\"", output);
        Assert.Contains("BestText (0, 0) text=\"BEST 51\"", output);
        // A second run on the same folder finds no saved board: its screen lists no cells and Play
        // starts a new game. Across both runs the highscore event shows up only once.
        string again = Play(dir, "screen", "click MenuPlayButton");
        Assert.DoesNotContain("Cell ", again);
        Assert.Contains("start type=newg", again);
        Assert.Single(Regex.Matches(output + again, "highscore score=51"));
    }

    [Fact]
    public void BackToMenuThenPlayResumesTheSameBoard()
    {
        // Drops slot 1's piece at the grid centre, goes back to the menu and plays again. The
        // third listing must equal the first, which shows the board was resumed (midg).
        string output = Play(null, "click MenuPlayButton", Drag(1, 3.5f, 3.5f), "wait 1", "screen", "click BackButton", "wait 8", "screen", "click MenuPlayButton", "screen");
        string[] boards = Boards(output);
        Assert.Matches(@"backtomenu score=[1-9]\d* .*moves_count=1 ", output);
        // Index 2 of the split is the text after the second screen command, taken while the menu
        // is showing.
        Assert.Contains("MenuPlayButton", output.Split("> screen")[2]);
        Assert.Contains("start type=midg", output);
        Assert.True(Filled(boards[0]) > 0);
        Assert.Equal(boards[0], boards[2]);
    }

    [Fact]
    public void RestartFromThePauseMenuStartsAFreshBoard()
    {
        // The output must hold exactly two newg starts, one from the menu and one from the
        // restart, and the final board is empty with score 0.
        string output = Play(null, "click MenuPlayButton", Drag(1, 3.5f, 3.5f), "wait 1", "click PauseButton", "click RestartButton", "click RestartButton", "wait 8", "screen");
        Assert.Matches(@"\[Analytics\] restart score=[1-9]", output);
        Assert.Equal(2, Regex.Matches(output, "start type=newg").Count);
        Assert.Equal(0, Filled(Boards(output)[0]));
        Assert.Contains("ScoreText (0, 0) text=\"0\"", Boards(output)[0]);
    }

    [Fact]
    public void QuitMidGameAndStartAgainRestoresTheBoardUpToItsLastMove()
    {
        string dir = TestWorld.NewDataDir();
        // This run ends without BackButton, so the second run on the same folder must show the
        // board as it was after the move.
        string first = Play(dir, "click MenuPlayButton", Drag(1, 3.5f, 3.5f), "wait 3", "screen");
        string second = Play(dir, "screen", "click BackButton");
        Assert.Contains("start type=midg", second);
        Assert.Equal(Boards(first)[0], Boards(second)[0]);
        // A duration of 0.1 to 0.3 means the 3 s waited after the last move in the first run are
        // not counted.
        Assert.Matches(@"backtomenu score=[1-9]\d* duration=0\.[1-3] moves_count=1 ", second);
    }

    [Fact]
    public void PauseMenuStopsTimeAndControlsAndAppPauseSavesAndPostsTheBest()
    {
        string dir = Save(null, (r, c) => r == 0 && c < 7, 0, "1", "11", null);
        // While the pause menu is open, the 5 s wait and the drag at (0,7) do not count. After
        // resuming, the same drag fills the row for 11, so the run shows one move and 1.x s. The
        // app pause and resume posts 11 to the leaderboard, and the run earns one unit of
        // currency.
        string output = Play(dir, "click PauseButton", "wait 5", Drag(0, 0, 7), "click ResumeButton", "wait 1", Drag(0, 0, 7), "pause", "resume", "blur", "click BackButton");
        Assert.Matches(@"backtomenu score=11 duration=1\.\d moves_count=1 ", output);
        Assert.Contains("[Leaderboard] post 11", output);
        Assert.Contains("[Analytics] economy_earn currency=en amount=1", output);
    }

    [Fact]
    public void DurationCountsPlayTimeOnly()
    {
        // A game left paused when the app was killed, with no save to resume, leaves its total behind.
        string dir = TestWorld.NewDataDir();
        TestWorld.Services(dir);
        // A leftover 100000 under GameDuration must not be added. The expected 4 s is the two 2 s
        // waits; the 10 s app pause in between is left out.
        GameServices.GetDB().SetLong("GameDuration", 100000);
        GameServices.Destroy();
        string output = Play(dir, "click MenuPlayButton", "wait 2", "pause", "wait 10", "resume", "wait 2", "click BackButton");
        Assert.Matches(@"backtomenu score=0 duration=4(\.\d)? ", output);
    }

    [Fact]
    public void CameraShowsTheThemeBackground()
    {
        TestWorld.Boot();
        Assert.Equal(GameServices.GetThemeService().GetBackgroundColor(), Camera.main.backgroundColor);
    }

    [Fact]
    public void RewardedContinueFlipsTheBoardOnceAndDeclineEndsTheGame()
    {
        // A checkerboard of 32 filled cells at score 300, with a single cell and the 3x3 square in
        // the tray.
        string dir = Save(null, Crowded, 300, "1", "111|111|111", null);
        // Placing the single cell at (4,1), an empty cell since 4 + 1 is odd, makes 33 filled
        // cells and leaves the square unplayable, so a rewarded continue is offered. Watching it
        // flips the board to 64 - 33 = 31 filled, the tray is refilled to three and no endgame is
        // logged.
        string watched = Play(dir, "wait 2", Drag(0, 4, 1), "wait 1", "screen", "click CloseAdButton", "click WatchButton", "click CloseAdButton", "click BackButton", "wait 10", "screen");
        Assert.Contains("rewarded_funnel score=301", watched);
        Assert.Contains("WatchButton", watched.Split("> screen")[1]);
        Assert.Equal(64 - 33, Filled(Boards(watched)[1]));
        Assert.Equal(3, Pieces(Boards(watched)[1]));
        Assert.DoesNotContain("endgame", watched);
        // Back can't cut the flip short; it comes back when the flip ends.
        Assert.Contains("? click BackButton", watched);
        Assert.Contains("BackButton (0, 0) button", watched.Split("> screen")[2]);

        // Saving over the same folder keeps the first run's other saved state, and there the
        // continue was already used, so the same dead end now ends the game through
        // rewarded_endgame with no Watch button.
        string again = Play(Save(dir, Crowded, 300, "1", "111|111|111", null), "wait 2", Drag(0, 4, 1), "wait 8", "screen");
        Assert.Contains("[Analytics] rewarded_endgame score=301", again);
        Assert.DoesNotContain("WatchButton", again);

        // On a fresh folder, NoThanks logs a normal endgame at 301, and GameOverPlayButton starts
        // a new game.
        string declined = Play(Save(null, Crowded, 300, "1", "111|111|111", null), "wait 2", Drag(0, 4, 1), "wait 1", "click CloseAdButton", "click NoThanksButton", "wait 8", "screen", "click GameOverPlayButton");
        Assert.Contains("[Analytics] endgame score=301", declined);
        Assert.Contains("GameOverScoreText (0, 0) text=\"301\"", declined);
        Assert.Contains("start type=newg", declined);
    }

    [Fact]
    public void OneMoveClearsARowAndAColumn()
    {
        // Row 0 and column 0 are filled except the corner, so dropping the single cell at (0,0)
        // completes both. The grid must end empty, with score 31 and two lines destroyed.
        Board board = Boot((r, c) => (r == 0 || c == 0) && r + c > 0, 0, "1", "11", null);
        DragIn(0, 0, 0);
        Assert.All(board.GetGameData().InitialBlocks.SelectMany(row => row), b => Assert.Equal(BlockType.EMPTY, b));
        Assert.Equal(31, board.GetGameData().StartingScore);
        Assert.Equal(2, Board.GetDestroyLineCount());
    }

    [Fact]
    public void PiecesGoToTheEdgesButNotPastThemNorOnTakenCells()
    {
        Board board = Boot((r, c) => r == 3 && c == 3, 0, "11111", "1|1|1|1|1", "11");
        // The first three drags are rejected. A horizontal five centred on column 6 would need
        // columns 4 to 8. The vertical five at (5,3) covers rows 3 to 7 and so the taken (3,3).
        // The pair at 3.5 covers (3,3) and (3,4). All pieces stay in the tray.
        DragIn(0, 7, 6);
        DragIn(1, 5, 3);
        DragIn(2, 3, 3.5f);
        Assert.All(board.GetGameData().CurrentPieces, Assert.NotNull);
        // These three drags fit against the edges: columns 3 to 7 of row 7, rows 0 to 4 of column
        // 0, and columns 6 and 7 of row 0.
        DragIn(0, 7, 5);
        DragIn(1, 2, 0);
        DragIn(2, 0, 6.5f);
        Assert.Equal(JsonConvert.SerializeObject(Cells((r, c) => (r == 3 && c == 3) || (r == 7 && c >= 3) || (c == 0 && r <= 4) || (r == 0 && c >= 6))),
            JsonConvert.SerializeObject(board.GetGameData().InitialBlocks));
    }

    [Fact]
    public void HasAvailableMoveOnlyWhenATrayPieceFitsSomewhere()
    {
        TestWorld.Services();
        Board board = new GameObject("Board").AddComponent<Board>();
        // Columns 3 and 7 are full, so each row has only runs of three empty cells. A horizontal
        // four never fits, but a vertical four fits in any other column.
        Grid grid = Grid.NewGrid(Cells((r, c) => c % 4 == 3), board);
        Assert.False(PieceTray.NewPieceTray(null, new[] { "1111", null, "1111" }, board, Vector3.zero).HasAvailableMove(grid));
        Assert.True(PieceTray.NewPieceTray(null, new[] { "1111", "1|1|1|1", null }, board, Vector3.zero).HasAvailableMove(grid));
    }

    [Fact]
    public void SavedGameDataComesBackAfterARestart()
    {
        string dir = TestWorld.NewDataDir();
        TestWorld.Services(dir);
        // Default data has no tray yet. The fields set here, UsedRvContinue included, must come
        // back the same, compared as JSON, after services restart on the same folder.
        GameData data = GameServices.GetGameSettings().GetDefaultGameData();
        Assert.Null(data.CurrentPieces);
        data.InitialBlocks[2][5] = BlockType.FILLED;
        data.CurrentPieces = new[] { "11|11", null, "1" };
        data.StartingScore = 42;
        data.UsedRvContinue = true;
        GameServices.GetGameSettings().SaveGame(data, true);
        TestWorld.Services(dir);
        Assert.Equal(JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(GameServices.GetGameSettings().GetSavedGameData()));
        GameServices.GetGameSettings().ClearSave();
        Assert.False(GameServices.GetGameSettings().HasSavedGame());
    }

    [Fact]
    public void DurationMovesBetweenStatesAndRestoresACutOffGameUpToItsLastActivity()
    {
        TestWorld.Services();
        // Timeline: 2 s running, 5 s paused (a second pause call still leaves PAUSED), 1 s
        // running, then the last activity is saved and 4 s more pass.
        GameDurationManager duration = new GameDurationManager();
        duration.BeginGameDuration(true);
        Host.Run(2);
        duration.PauseGameDuration();
        duration.PauseGameDuration();
        Assert.Equal(DurationState.PAUSED, duration.state);
        Host.Run(5);
        duration.ContinueGameDuration();
        Host.Run(1);
        duration.SaveLastActivity();
        Host.Run(4);
        // With the static flag cleared, the new manager starts as it would in a new process and
        // restores from the saved last activity. It counts about the 2 + 1 s of running time,
        // giving 2950 to 3050, and ends STOPPED.
        typeof(GameDurationManager).GetField("startedAtLeastOnce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        GameDurationManager restored = new GameDurationManager();
        restored.BeginGameDuration(false);
        Assert.InRange(restored.CompleteGameDuration(), 2950, 3050);
        Assert.Equal(DurationState.STOPPED, restored.state);
    }

    [Fact]
    public void HighScoreEventIsSentOncePerFlag()
    {
        TestWorld.Services();
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Console is redirected so that the event line can be counted, and the finally block
        // restores it. One flag followed by two Process calls must log the event once.
        Console.SetOut(output);
        try
        {
            Board.SetHighScoreEventFlag();
            Board.ProcessHighScoreTrackEvent();
            Board.ProcessHighScoreTrackEvent();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Single(Regex.Matches(output.ToString(), "highscore"));
    }

    [Theory]
    [InlineData(31, 300, false, "rewardedCheckmark", false)]
    [InlineData(32, 300, false, "rewardedPlaybutton", true)]
    [InlineData(32, 299, false, "rewardedCheckmark", false)]
    [InlineData(32, 300, true, "rewardedCheckmark", false)]
    [InlineData(32, 300, false, "rewarded", false)]
    public void ContinueIsAllowedOnlyWithinItsEdges(int filled, int score, bool used, string mode, bool allowed)
    {
        // A checkerboard cell has r + c from 0 to 14. With filled = 31 the condition is r + c >=
        // 1, which drops only (0,0) and leaves 31 cells; with 32 all even cells stay.
        Board board = Boot((r, c) => (r + c) % 2 == 0 && r + c >= 32 - filled, score, "1", null, null);
        // Waits up to 3 s for a rewarded video to be ready, so ad availability does not decide the
        // result.
        Host.RunUntil(() => GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID"), 3);
        GameServices.GetGameConfig().Load(new System.Collections.Generic.Dictionary<string, object> { { "RewardedContinue_key", mode } });
        typeof(Board).GetField("usedRvContinue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(board, used);
        // Of the five rows, only the one with 32 cells, score 300, no used continue and mode
        // rewardedPlaybutton expects true.
        Assert.Equal(allowed, (bool)typeof(Board).GetMethod("IsContinueAllowed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(board, null));
    }

    [Fact]
    public void FlipTurnsACellOverHalfwayThroughItsTurn()
    {
        TestWorld.Services();
        // Row 0, with only its first cell filled; both cells get the same flip arguments.
        GridBlock[] row = Grid.NewGrid(Cells((r, c) => c == 0), new GameObject("Board").AddComponent<Board>()).GetGridBlocks()[0];
        row[0].FlipAnimation(0.5f, 0.3f);
        row[1].FlipAnimation(0.5f, 0.3f);
        // Cell 0 still reads FILLED at 0.6 s and EMPTY at 0.7 s, so its type changes between those
        // times. Cell 1, empty at the start, reads FILLED by then.
        Host.Run(0.6f);
        Assert.Equal(BlockType.FILLED, row[0].GetBlockType());
        Host.Run(0.1f);
        Assert.Equal(BlockType.EMPTY, row[0].GetBlockType());
        Assert.Equal(BlockType.FILLED, row[1].GetBlockType());
    }

    [Fact]
    public void ResetDealsOnlyPiecesThatFit()
    {
        // A checkerboard leaves only isolated empty cells, so every dealt shape must be a single
        // cell. The deal is repeated ten times so that more than one deal is checked.
        Board board = Boot((r, c) => (r + c) % 2 == 0, 0, "1", null, null);
        PieceTray tray = Field<PieceTray>(board, "_pieceTray");
        for (int i = 0; i < 10; i++)
        {
            tray.Reset(true, Field<Grid>(board, "_grid"));
            Assert.All(tray.GetCurrentPieces(), shape => Assert.Equal("1", shape));
        }
    }
}
