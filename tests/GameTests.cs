/*
 * Drives the game end to end through the test engine, sending input with Player.Command and
 * advancing time with Engine.Frame, then reading the scene, the static Game fields, PlayerPrefs
 * and the text the engine writes to the console. The engine, Game's grid, score and flags, and the
 * manager singletons are static, so the constructor tears down whatever an earlier test left,
 * boots Home afresh and zeroes that state, and Dispose restores the console and screen size. Play
 * reaches a running game. Place and Fill put minos straight into the grid, Land drops the falling
 * piece, and EndGame packs the board until the game ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the player does, then the rules they rest on. Each test starts at the
/// Home scene as the start program lays it out, presses its buttons as the start program does and
/// runs frames of 0.125 s.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Every Run step advances this many seconds, so one second is eight frames and timings such as
    /// 39 - 2 * Frame are whole frame counts.
    /// </summary>
    private const float Frame = 0.125f;
    /// <summary>
    /// Collects everything written to the console during a test; Printed hands it out and empties
    /// it, so each check sees only what happened since the last call.
    /// </summary>
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// The real console writer, kept so Dispose can put it back.
    /// </summary>
    private readonly TextWriter console = Console.Out;

    public GameTests()
    {
        // A temp prefs file, deleted here and again in Dispose, so every test starts with no
        // stored high scores.
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "brickgame-tests-prefs.txt");
        File.Delete(PlayerPrefs.file);
        // Redirected before Boot, so Home's startup output is captured too.
        Console.SetOut(output);
        // What an earlier test left stops and goes; then Home is laid out anew.
        Game.isGameOver = true;
        // Loops over a copy of the object list, so destroying objects during the loop cannot
        // disturb it.
        foreach (GameObject o in Engine.objects.ToList())
            Object.Destroy(o);
        // These static instances outlive the objects just destroyed, so they are cleared before
        // Boot creates new ones.
        SoundManager.Ins = null;
        AdManager.Ins = null;
        // No ad load fails unless a test sets this.
        Ad.failLoads = 0;
        Player.Boot();
        // A zero-length frame lays Home out without letting any time pass.
        Engine.Frame(0);
        // Undoes the isGameOver set above and clears the score and grid, which are static and
        // outlive the scene.
        Game.isGameOver = Game.isPause = false;
        Game.currentScore = 0;
        Array.Clear(Game.grid);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Restores the size that CanvasMatchesTheScreenRatio changes.
        Screen.width = 1080;
        Screen.height = 1920;
        File.Delete(PlayerPrefs.file);
    }

    private static Game Game
    {
        // Looked up on every use, because each test and each scene load builds a new Game.
        get { return Object.FindObjectOfType<Game>(); }
    }

    /// <summary>The falling piece: the one Tetromino that is enabled.</summary>
    private static Tetromino Piece
    {
        // Throws when no piece is enabled, for example once the game is over.
        get { return Engine.objects.Select(o => o.GetComponent<Tetromino>()).First(t => t != null && t.enabled); }
    }

    private static void Run(float seconds)
    {
        // Runs frames until the elapsed time reaches seconds: Run(1) runs 8 frames and Run(39 - 2
        // * Frame) runs 310, and 0.125 adds up exactly, so no frame is gained or lost.
        for (float t = 0; t < seconds; t += Frame)
            Engine.Frame(Frame);
    }

    private static void Click(string button)
    {
        // The click only takes effect during a frame, so one is run straight away.
        Player.Command("click " + button);
        Engine.Frame(Frame);
    }

    private string Printed()
    {
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    /// <summary>Starts a game of the mode; its first frame has run.</summary>
    private static Game Play(string mode)
    {
        // The first frame lets Home start, Click's frame handles the button, and the extra frame
        // is the game's first.
        Run(Frame);
        Click(mode);
        Engine.Frame(Frame);
        return Game;
    }

    /// <summary>The grid's cells that hold the piece's minos.</summary>
    private static List<(int x, int y)> Cells(Tetromino piece)
    {
        // Counts only grid cells whose transform is a child of the piece, so other pieces and
        // placed minos are left out.
        List<(int, int)> cells = new List<(int, int)>();
        for (int x = 0; x < Game.gridWidth; x++)
            for (int y = 0; y < Game.gridHeight; y++)
                if (Game.grid[x, y] != null && Game.grid[x, y].parent == piece.transform)
                    cells.Add((x, y));
        return cells;
    }

    private static List<(float, float)> Minos(Tetromino piece)
    {
        // Child local positions in child order, so two lists compare equal only when every mino is
        // in the same place.
        return piece.transform.Cast<Transform>().Select(m => (m.localPosition.x, m.localPosition.y)).ToList();
    }

    /// <summary>Places a single mino on the board as Game.PushUp does.</summary>
    private static Transform Place(int x, int y)
    {
        // Column 6 sits at local x 0, so column 0 lands at -6 * stepCell; the mino is also written
        // into the grid so the game treats it as landed.
        GameObject mino = (GameObject) Object.Instantiate(Resources.Load("Tetrominos/MinoRed", typeof(GameObject)));
        mino.transform.SetParent(Game.talbeTetro);
        mino.transform.localPosition = new Vector3((x - 6) * Game.stepCell, y * Game.stepCell);
        return Game.grid[x, y] = mino.transform;
    }

    /// <summary>Fills every empty cell of the bottom rows, but for one column if a gap is given.</summary>
    private static void Fill(int rows, int gap = -1)
    {
        // Cells that are already filled are skipped, so a mino Place put there earlier stays.
        for (int y = 0; y < rows; y++)
            for (int x = 0; x < Game.gridWidth; x++)
                if (x != gap && Game.grid[x, y] == null)
                    Place(x, y);
    }

    /// <summary>Holds Down until the falling piece lands, then one more frame for the score.</summary>
    private static void Land()
    {
        // Taken before pressing, because Piece moves on to the next piece as soon as this one
        // lands.
        Tetromino piece = Piece;
        Player.Command("press Down");
        while (piece.enabled)
            Engine.Frame(Frame);
        Player.Command("release Down");
        Engine.Frame(Frame);
    }

    private static void EndGame()
    {
        // Fills all but the top two rows and leaves the last column empty, so no row is complete;
        // frames run until the game reports game over.
        Fill(Game.gridHeight - 2, Game.gridWidth - 1);
        while (!Game.isGameOver)
            Engine.Frame(Frame);
    }

    [Fact]
    public void StartNormalGame()
    {
        // A stored high score of 70 must show on the HUD when the game starts.
        PlayerPrefs.SetInt("NormalH", 70);
        Game game = Play("Normal");
        Assert.Contains("Sound: Button", Printed());
        Assert.Equal("InGame", Engine.sceneName);
        Assert.False(game.txttimeUp.gameObject.activeInHierarchy);
        Assert.Equal("70", game.highScore.text);
        Assert.Same(game.talbeTetro, Piece.transform.parent);
        Assert.False(game.preivewTrans.GetChild(0).GetComponent<Tetromino>().enabled);
        Run(1);
        // One second in, the piece's highest mino is one row below the top row.
        Assert.Equal(Game.gridHeight - 2, Cells(Piece).Max(c => c.y));
    }

    [Fact]
    public void TimeGamePushesUpARowEvery40Seconds()
    {
        Game game = Play("Time");
        Assert.True(game.txttimeUp.gameObject.activeInHierarchy);
        Run(1);
        // Reads 38 one second in and 39 just after the push, so the countdown starts over at each
        // push.
        Assert.Equal("38", game.txttimeUp.text);
        Transform mino = Place(0, 0);
        // 310 frames leave the placed mino on row 0; the push comes on the very next frame.
        Run(39 - 2 * Frame);
        Assert.Same(mino, Game.grid[0, 0]);
        Run(Frame);
        Assert.Same(mino, Game.grid[0, 1]);
        Assert.Equal(Game.stepCell, mino.localPosition.y);
        // The pushed-in bottom row holds between 5 and 8 minos.
        Assert.InRange(Enumerable.Range(0, Game.gridWidth).Count(x => Game.grid[x, 0] != null), 5, 8);
        Run(Frame);
        Assert.Equal("39", game.txttimeUp.text);
    }

    [Fact]
    public void RateGameOpensTheStorePage()
    {
        Run(Frame);
        Click("Rate");
        string printed = Printed();
        Assert.Contains("Sound: Button", printed);
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=", printed);
    }

    [Fact]
    public void SoundButtonSwitchesSoundOffAndOn()
    {
        Run(Frame);
        Click("Sound");
        Assert.Contains("Sound: Button", Printed());
        Click("Rate");
        Click("Sound");
        // With sound switched off, the Rate click prints no sound line; switching it back on
        // restores the line.
        Assert.DoesNotContain("Sound:", Printed());
        Click("Rate");
        Assert.Contains("Sound: Button", Printed());
    }

    [Fact]
    public void PieceFallsEverySecondAndLands()
    {
        Game game = Play("Normal");
        Tetromino piece = Piece;
        Transform preview = game.preivewTrans.GetChild(0);
        float top = piece.transform.localPosition.y;
        // Seven frames leave the piece in place and the eighth moves it down one cell.
        Run(1 - Frame);
        Assert.Equal(top, piece.transform.localPosition.y);
        Run(Frame);
        Assert.Equal(top - Game.stepCell, piece.transform.localPosition.y);
        while (piece.enabled)
            Engine.Frame(Frame);
        Assert.Equal(0, Cells(piece).Min(c => c.y));
        // The preview piece becomes the falling piece under talbeTetro, and a single new preview
        // replaces it.
        Assert.Same(preview, Piece.transform);
        Assert.Same(game.talbeTetro, preview.parent);
        Assert.Equal(1, game.preivewTrans.childCount);
    }

    [Fact]
    public void MoveButtonsMoveUntilReleasedOrAtTheWall()
    {
        Play("Normal");
        Tetromino piece = Piece;
        float x = piece.transform.localPosition.x;
        Player.Command("press Left");
        Engine.Frame(Frame);
        Assert.Equal(x - Game.stepCell, piece.transform.localPosition.x);
        Run(1);
        Assert.Equal(0, Cells(piece).Min(c => c.x));
        // Released, the next press moves at once.
        Player.Command("release Left");
        // Frames of 0.01 s keep a held button from repeating: the press moves Right one cell at
        // once, and the half second after release moves it no further.
        Engine.Frame(0.01f);
        Player.Command("press Right");
        Engine.Frame(0.01f);
        Player.Command("release Right");
        Run(0.5f);
        Assert.Equal(1, Cells(piece).Min(c => c.x));
    }

    [Fact]
    public void SoftDropFallsFasterWhileHeld()
    {
        Play("Normal");
        Transform piece = Piece.transform;
        float y = piece.localPosition.y;
        Player.Command("press Down");
        Run(0.5f);
        // Holding Down for 8 frames drops 4 cells; after release, half a second passes without a
        // fall because the normal interval is one second.
        Assert.Equal(y - 4 * Game.stepCell, piece.localPosition.y);
        Player.Command("release Down");
        Run(0.5f);
        Assert.Equal(y - 4 * Game.stepCell, piece.localPosition.y);
    }

    [Fact]
    public void RotateTurnsThePieceButNotTheSquare()
    {
        // Seed 7 brings the square first, then the S.
        UnityEngine.Random.InitState(7);
        Play("Normal");
        Tetromino square = Piece;
        List<(float, float)> before = Minos(square);
        Click("Rotate");
        // The name confirms the seed gave the square, whose minos do not move.
        Assert.Equal("Tetromino_Square(Clone)", square.name);
        Assert.Equal(before, Minos(square));
        Land();
        Tetromino piece = Piece;
        before = Minos(piece);
        Click("Rotate");
        // A turn maps every local (x, y) to (-y, x).
        Assert.Equal(before.Select(m => (-m.Item2, m.Item1)), Minos(piece));
    }

    [Fact]
    public void ATurnIntoAMinoIsUndone()
    {
        Play("Normal");
        // Keeps landing pieces until one that can rotate is falling.
        while (!Piece.canRotate)
            Land();
        Tetromino piece = Piece;
        List<(float, float)> before = Minos(piece);
        // Every empty cell is filled, so any turned mino would overlap one.
        Fill(Game.gridHeight);
        Click("Rotate");
        Assert.Equal(before, Minos(piece));
    }

    [Fact]
    public void TwoFullRowsClearAndScore()
    {
        Game game = Play("Normal");
        Fill(2);
        Transform above = Place(0, 2);
        Printed();
        Land();
        // Two rows score 100, and the mino above them falls two rows to row 0 at local y 0.
        Assert.Equal("100", game.hudScore.text);
        Assert.Same(above, Game.grid[0, 0]);
        Assert.Equal(0, above.localPosition.y);
        string printed = Printed();
        Assert.Contains("Animation: ClearLine 2 Line", printed);
        Assert.Contains("Sound: LineClear", printed);
    }

    [Fact]
    public void TenLinesRaiseTheLevelAndItsBonus()
    {
        Game game = Play("Normal");
        foreach (int rows in new[] { 4, 4, 2 })
        {
            Fill(rows);
            Land();
        }

        // The three landings clear 4 + 4 + 2 = 10 lines, for 2500 points, level 1 and a fall
        // interval of 0.9 s.
        Assert.Equal("2500", game.hudScore.text);
        Assert.Equal("1", game.level.text);
        Assert.Equal(0.9f, game.fallSpeed, 4);
        string printed = Printed();
        Assert.Contains("Sound: LevelUp", printed);
        Assert.Contains("Animation: LevelUp", printed);
        Fill(1);
        Land();
        // A single line now scores 60, against 40 at level 0 in PlayAgainClearsTheGame.
        Assert.Equal("2560", game.hudScore.text);
    }

    [Fact]
    public void ClearedMinosLeaveParticlesThatAResetMakesAgain()
    {
        Game game = Play("Normal");
        Fill(1);
        Vector3 cell = Game.grid[3, 0].position;
        Land();
        List<GameObject> particles = Engine.objects.Where(o => o.name == "Particle(Clone)").ToList();
        // One cleared row leaves 12 active particles, and one of them sits where a cleared mino
        // was.
        Assert.Equal(12, particles.Count(p => p.activeSelf));
        Assert.Contains(particles, p => p.activeSelf && p.transform.position.x == cell.x && p.transform.position.y == cell.y);
        Run(1);
        Assert.DoesNotContain(particles, p => p.activeSelf);
        EndGame();
        Run(0.5f);
        Click("Reset");
        // Reset destroys every particle; five seconds later there are gridWidth of them again.
        Assert.DoesNotContain(Engine.objects, o => o.name == "Particle(Clone)");
        Run(5);
        Assert.Equal(Game.gridWidth, Engine.objects.Count(o => o.name == "Particle(Clone)"));
    }

    [Fact]
    public void GameOverSavesABeatenHighScore()
    {
        PlayerPrefs.SetInt("NormalH", 60);
        Game game = Play("Normal");
        Fill(2);
        Land();
        Player.Command("press Left");
        Printed();
        EndGame();
        // Game over releases a held Left.
        Assert.False(game.moveLeft);
        Assert.Contains("Ad shown: interstitial", Printed());
        // 100 beats the stored 60 and is saved, but the reset panel waits half a second.
        Assert.Equal(100, PlayerPrefs.GetInt("NormalH"));
        Assert.False(game.panelReset.activeSelf);
        Run(0.5f);
        Assert.True(game.panelReset.activeSelf);
    }

    [Fact]
    public void HighScoresStayUnlessBeatenAndEachModeKeepsItsOwn()
    {
        PlayerPrefs.SetInt("NormalH", 500);
        Play("Time");
        Fill(2);
        Land();
        EndGame();
        Run(0.5f);
        Click("Reset");
        EndGame();
        // The Time game's 100 survives a second game that scores 0, and Normal's 500 is left as it
        // was.
        Assert.Equal(100, PlayerPrefs.GetInt("TimeH"));
        Assert.Equal(500, PlayerPrefs.GetInt("NormalH"));
    }

    [Fact]
    public void PauseStopsEverythingUntilResume()
    {
        Game game = Play("Time");
        Printed();
        Click("Pause");
        // Pausing shows an interstitial, and the pause panel appears only later.
        Assert.Contains("Ad shown: interstitial", Printed());
        Transform piece = Piece.transform;
        float y = piece.localPosition.y;
        string time = game.txttimeUp.text;
        Assert.False(game.panelPause.activeSelf);
        Run(2);
        Assert.True(game.panelPause.activeSelf);
        Assert.Equal(y, piece.localPosition.y);
        Assert.Equal(time, game.txttimeUp.text);
        Click("Resume");
        Assert.False(game.panelPause.activeSelf);
        Run(1);
        Assert.NotEqual(y, piece.localPosition.y);
        Assert.NotEqual(time, game.txttimeUp.text);
    }

    [Fact]
    public void PlayAgainClearsTheGame()
    {
        PlayerPrefs.SetInt("NormalH", 60);
        Game game = Play("Normal");
        foreach (int rows in new[] { 4, 4, 2 })
        {
            Fill(rows);
            Land();
        }

        EndGame();
        Run(0.5f);
        Click("Reset");
        Assert.False(game.panelReset.activeSelf);
        // The score and level start over, and the high score keeps the 2500 saved at game over.
        Assert.Equal(new[] { "0", "2500", "0" }, new[] { game.hudScore.text, game.highScore.text, game.level.text });
        Assert.DoesNotContain(Game.grid.Cast<Transform>(), t => t != null);
        // talbeTetro holds only the new falling piece.
        Assert.Equal(new[] { Piece.transform }, game.talbeTetro.Cast<Transform>());
        Assert.Equal(1, game.preivewTrans.childCount);
        Fill(1);
        Land();
        Assert.Equal("40", game.hudScore.text);
    }

    [Fact]
    public void HomeButtonResetsTheGameAndLoadsHome()
    {
        Play("Normal");
        Fill(2);
        Land();
        Click("Pause");
        Run(0.5f);
        Printed();
        Click("Home");
        Assert.Equal("Home", Engine.sceneName);
        Assert.Contains("Sound: Button", Printed());
        Assert.Equal(0, Game.currentScore);
        Assert.False(Game.isPause);
        Assert.DoesNotContain(Game.grid.Cast<Transform>(), t => t != null);
        Click("Normal");
        Assert.Equal("InGame", Engine.sceneName);
        // Home's second AdManager is gone before its Start: no second banner or analytics start.
        Assert.DoesNotContain("Analytics started", Printed());
    }

    [Fact]
    public void AdsAndAnalyticsStart()
    {
        Run(Frame);
        string printed = Printed();
        // Home's first frame shows the banner, starts analytics and loads an interstitial.
        Assert.Contains("Ad shown: banner at Bottom banner-placeholder-id", printed);
        Assert.Contains("Analytics started: ga-placeholder-id", printed);
        Assert.True(AdManager.Ins.interstitial.IsLoaded());
        Click("Normal");
        Click("Pause");
        Assert.Contains("Ad shown: interstitial interstitial-placeholder-id", Printed());
        // After being shown, the interstitial is loaded again.
        Assert.True(AdManager.Ins.interstitial.IsLoaded());
    }

    [Fact]
    public void FailedAdLoadsAreRetried()
    {
        // The next ad load fails and is retried, so the banner still shows.
        Ad.failLoads = 1;
        Run(Frame);
        string printed = Printed();
        Assert.Contains("Ad failed to load: banner", printed);
        Assert.Contains("Ad shown: banner", printed);
        Ad.failLoads = 1;
        // ShowFull meets a failed load and retries it until the ad is loaded.
        AdManager.Ins.ShowFull();
        Assert.Contains("Ad failed to load: interstitial", Printed());
        Assert.True(AdManager.Ins.interstitial.IsLoaded());
    }

    [Theory]
    [InlineData(1080, 1920, 0f)]
    [InlineData(1536, 2048, 0.717f)]
    [InlineData(600, 1000, 1f)]
    public void CanvasMatchesTheScreenRatio(int width, int height, float match)
    {
        Screen.width = width;
        Screen.height = height;
        Run(Frame);
        // 1080 x 1920 gives 0, 600 x 1000 gives 1, and 1536 x 2048 gives 0.717.
        Assert.Equal(match, Object.FindObjectOfType<CanvasScaler>().matchWidthOrHeight);
    }

    [Fact]
    public void PressedButtonShrinks()
    {
        // The press scales the button to 0.9 at once, with no frame run, and the release restores
        // it.
        Player.Command("press Normal");
        Transform button = Engine.objects.First(o => o.name == "Normal").transform;
        Assert.Equal(0.9f, button.localScale.x);
        Player.Command("release Normal");
        Assert.Equal(1f, button.localScale.x);
    }
}
