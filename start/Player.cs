// The start program: plays the Unity player's part. It lays out the Home and InGame scenes and the
// prefabs with the values the inspector would hold, runs the frames in real time, passes typed button
// presses to the scripts and prints the screen as text whenever it changes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Main drives Engine.Frame, and the engine calls Lay back whenever a scene loads. The prefabs and
/// particle are built once in Boot, while roots is replaced by every Lay.
/// </summary>
public static class Player
{
    /// <summary>
    /// Each piece's mino cells (x, y), in units of Game.stepCell.
    /// </summary>
    private static readonly Dictionary<string, int[]> shapes = new Dictionary<string, int[]>
    {
        { "T", new[] { -1, 0, 0, 0, 1, 0, 0, 1 } },
        { "S", new[] { -1, 0, 0, 0, 0, 1, 1, 1 } },
        { "Z", new[] { -1, 1, 0, 1, 0, 0, 1, 0 } },
        { "Square", new[] { 0, 0, 1, 0, 0, 1, 1, 1 } },
        { "Long", new[] { -1, 0, 0, 0, 1, 0, 2, 0 } },
        { "J", new[] { -1, 0, -1, -1, 0, -1, 1, -1 } },
        { "L", new[] { 1, 0, -1, -1, 0, -1, 1, -1 } }
    };

    private static GameObject particle;
    /// <summary>
    /// Top-level objects of the scene being laid out, filled by Obj and entered by Lay only once
    /// the whole layout is built. It is null until the first Lay, so a parentless Obj call belongs
    /// inside a layout.
    /// </summary>
    private static List<GameObject> roots;

    /// <summary>
    /// Optional arguments: the screen's width and height.
    /// </summary>
    public static void Main(string[] args)
    {
        // Any other count keeps the default screen size; a value that is not a number makes
        // int.Parse throw.
        if (args.Length == 2)
        {
            Screen.width = int.Parse(args[0]);
            Screen.height = int.Parse(args[1]);
        }

        Boot();
        // Console input is read on its own background thread, so frames keep running while no line
        // is typed and the thread does not keep the process alive; end of input queues quit.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string typed; (typed = Console.ReadLine()) != null;)
                lines.Add(typed);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        // last is the clock time of the previous frame, readAt holds back commands after a wait,
        // and shown is the screen last printed.
        double last = 0, readAt = 0;
        string shown = null;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // At most one command is taken per frame, and none before readAt: at now = 2, wait 1.5
            // sets readAt to 3.5, and later lines stay queued while frames go on running.
            if (now >= readAt && lines.TryTake(out string line))
            {
                string[] words = line.Trim().Split(' ');
                if (words[0] == "quit")
                    return;
                if (words[0] == "wait" && words.Length == 2 &&
                    double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                    readAt = now + seconds;
                else
                    Command(line);
            }

            // A scene laid out at the end of this frame is shown once its Start has run.
            string scene = Engine.sceneName;
            // The frame's deltaTime is the real time since the previous frame, so game speed does
            // not depend on how long a frame took.
            Engine.Frame((float) (now - last));
            last = now;
            string screen = Draw();
            if (screen != shown && scene == Engine.sceneName)
                Console.WriteLine(shown = screen);
            Thread.Sleep(16);
        }
    }

    /// <summary>
    /// Registers the prefabs; the Home scene is laid out at the end of the next frame.
    /// </summary>
    public static void Boot()
    {
        // Each shape becomes a prefab named Tetromino_NAME with one Mino child per coordinate
        // pair. It is never entered into the scene, so it gets no Awake; only its clones play.
        foreach (KeyValuePair<string, int[]> shape in shapes)
        {
            GameObject piece = new GameObject("Tetromino_" + shape.Key, typeof(RectTransform));
            piece.AddComponent<Tetromino>().canRotate = shape.Key != "Square";
            for (int i = 0; i < 8; i += 2)
            {
                // Cells are scaled to scene units, so Long's pair (2, 0) becomes (2 *
                // Game.stepCell, 0).
                Obj("Mino", piece.transform).transform.localPosition =
                    new Vector3(shape.Value[i], shape.Value[i + 1]) * Game.stepCell;
            }

            Resources.assets["Tetrominos/" + piece.name] = piece;
        }

        foreach (string color in new[] { "Green", "Orange", "Red", "Yellow" })
            Resources.assets["Tetrominos/Mino" + color] = new GameObject("Mino" + color, typeof(RectTransform));

        particle = new GameObject("Particle", typeof(RectTransform));
        particle.AddComponent<AutoDestroy>();
        // Clones copy the inactive flag, so the engine wakes a pooled particle only when it is set
        // active.
        particle.SetActive(false);
        // The loader is set before LoadScene, which only records the name; at the end of the next
        // frame Engine.Frame destroys the roots that are not kept and calls Lay.
        Engine.sceneLoader = Lay;
        SceneManager.LoadScene("Home");
    }

    /// <summary>
    /// Parentless objects are queued in roots for Lay to enter; children attach to their parent and
    /// enter with it.
    /// </summary>
    private static GameObject Obj(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent == null)
            roots.Add(go);
        else
            go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Every button shrinks while pressed; the move buttons are tagged ButtonMove.
    /// </summary>
    private static void AddButton(Transform parent, string name, Action click, Action down = null, Action up = null)
    {
        GameObject button = Obj(name, parent);
        button.AddComponent<Button>().onClick = click;
        ButtonScale scale = button.AddComponent<ButtonScale>();
        EventTrigger trigger = button.AddComponent<EventTrigger>();
        // The cast lets the method group combine with the optional delegate. The shrink runs
        // first, and a null down or up leaves only the shrink.
        trigger.pointerDown = (Action) scale.ButtonKeyDown + down;
        trigger.pointerUp = (Action) scale.ButtonKeyUp + up;
        if (down != null)
            button.tag = "ButtonMove";
    }

    /// <summary>
    /// Roots are entered in the order they were made, Canvas and EventSystem first. On a return to
    /// Home the new SoundManager finds the kept one in Ins and destroys itself in Awake; it is
    /// removed at the end of that frame, before it starts.
    /// </summary>
    private static void Lay(string scene)
    {
        roots = new List<GameObject>();
        GameObject canvas = Obj("Canvas", null);
        canvas.AddComponent<ResolutionDetect>().canvasScale = canvas.AddComponent<CanvasScaler>();
        Obj("EventSystem", null).AddComponent<EventSystem>();
        if (scene == "Home")
            LayHome(canvas.transform);
        else
            LayInGame(canvas.transform);
        foreach (GameObject root in roots)
            Engine.Enter(root);
    }

    private static void LayHome(Transform canvas)
    {
        AdManager ads = Obj("AdManager", null).AddComponent<AdManager>();
        ads.IdGA = "ga-placeholder-id";
        ads.AdmobBanner = "banner-placeholder-id";
        ads.AdmobFull = "interstitial-placeholder-id";
        SoundManager sound = Obj("SoundManager", null).AddComponent<SoundManager>();
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.buttonSound = new AudioClip { name = "Button" };
        sound.levelUpSound = new AudioClip { name = "LevelUp" };
        sound.lineClearSound = new AudioClip { name = "LineClear" };
        Home home = Obj("Home", null).AddComponent<Home>();
        AddButton(canvas, "Normal", home.NormalModeButton);
        AddButton(canvas, "Time", home.TimeModeButton);
        AddButton(canvas, "Rate", home.RateGame);
        AddButton(canvas, "Sound", home.SoundButton);
    }

    private static void LayInGame(Transform canvas)
    {
        Game game = Obj("Game", null).AddComponent<Game>();
        game.talbeTetro = (RectTransform) Obj("Board", canvas).transform;
        game.talbeTetro.localPosition = new Vector3(-40, -420);
        game.preivewTrans = (RectTransform) Obj("Preview", canvas).transform;
        game.preivewTrans.localPosition = new Vector3(420, 700);
        // The pool sits on the Game object, clones the inactive particle prefab and has the board
        // as its parent.
        game.particlePool = game.gameObject.AddComponent<ObjectPool>();
        game.particlePool.pooledObject = particle;
        game.particlePool.parent = game.talbeTetro;
        game.particlePool.isItemDestroy = true;
        // TimeUp lies inside TimePanel, so Draw prints the time only while both the panel and the
        // text are active.
        game.txttimeUp = Obj("TimeUp", Obj("TimePanel", canvas).transform).AddComponent<Text>();
        game.levelUp = Obj("LevelUp", canvas).AddComponent<Animation>();
        game.clearLine = Obj("ClearLine", canvas).AddComponent<Animation>();
        // ClearLine also gets a Text, so Animation.Play prints that text with the name.
        game.clearLine.gameObject.AddComponent<Text>();
        game.hudScore = Obj("Score", canvas).AddComponent<Text>();
        game.highScore = Obj("HighScore", canvas).AddComponent<Text>();
        game.level = Obj("Level", canvas).AddComponent<Text>();
        game.level.text = "0";
        // The move buttons act only on pointer down and up, so they are driven with press and
        // release, or with click for both at once.
        AddButton(canvas, "Left", null, game.MoveLeftDown, game.MoveLeftUp);
        AddButton(canvas, "Right", null, game.MoveRightDown, game.MoveRightUp);
        AddButton(canvas, "Down", null, game.MoveDownDown, game.MoveDownUp);
        AddButton(canvas, "Rotate", game.Rotate);
        AddButton(canvas, "Pause", game.PauseGame);
        // Each panel is built with its buttons, then hidden before the scene is entered. The
        // engine does not wake inactive objects, so behaviours under a panel wake only when it is
        // first shown.
        game.panelPause = Obj("Paused", canvas);
        AddButton(game.panelPause.transform, "Resume", game.Resume);
        AddButton(game.panelPause.transform, "Home", game.HomeButton);
        game.panelPause.SetActive(false);
        game.panelReset = Obj("Game over", canvas);
        AddButton(game.panelReset.transform, "Reset", game.ResetGame);
        AddButton(game.panelReset.transform, "Home", game.HomeButton);
        game.panelReset.SetActive(false);
    }

    /// <summary>
    /// click NAME (pointer down, the button's action, pointer up), press NAME or release NAME (pointer
    /// down or up alone), on a button that is active on screen.
    /// </summary>
    public static void Command(string line)
    {
        // The name is everything after the first space, so a name that contains spaces stays
        // whole.
        string[] words = line.Trim().Split(' ', 2);
        if (words.Length < 2 || !new[] { "click", "press", "release" }.Contains(words[0]))
        {
            Console.WriteLine("Commands: click NAME, press NAME, release NAME, wait SECONDS, quit");
            return;
        }

        // This takes the first active match in scene order. Both panels have a Home button, and
        // only the one in the panel shown is active in the hierarchy.
        GameObject button = Engine.objects.FirstOrDefault(o =>
            o.name == words[1] && o.activeInHierarchy && o.GetComponent<Button>() != null);
        if (button == null)
        {
            Console.WriteLine("No button " + words[1] + " on screen");
            return;
        }

        EventTrigger trigger = button.GetComponent<EventTrigger>();
        PointerEventData pointer = new PointerEventData(Object.FindObjectOfType<EventSystem>());
        if (words[0] != "release")
            trigger.OnPointerDown(pointer);
        // No frame runs between the steps of a click.
        if (words[0] == "click")
            button.GetComponent<Button>().onClick?.Invoke();
        if (words[0] != "press")
            trigger.OnPointerUp(pointer);
    }

    /// <summary>
    /// InGame: the board from Game.grid, top row first, and the texts. Then the panel shown and the
    /// buttons on screen.
    /// </summary>
    public static string Draw()
    {
        StringBuilder screen = new StringBuilder();
        Game game = Object.FindObjectOfType<Game>();
        if (game != null)
        {
            // Rows print from gridHeight - 1 down to 0, so the top of the board is the top of the
            // text; # marks a filled cell.
            for (int y = Game.gridHeight - 1; y >= 0; y--)
            {
                screen.Append('|');
                for (int x = 0; x < Game.gridWidth; x++)
                    screen.Append(Game.grid[x, y] != null ? '#' : '.');
                screen.AppendLine("|");
            }

            screen.AppendLine("Score " + game.hudScore.text + "  High " + game.highScore.text + "  Level " +
                              game.level.text);
            if (game.txttimeUp.gameObject.activeInHierarchy)
                screen.AppendLine("Time " + game.txttimeUp.text);
            // The preview's last child is taken as the next piece, and its name is shown without
            // (Clone): Tetromino_T(Clone) prints as Tetromino_T.
            Transform next = game.preivewTrans.childCount > 0 ? game.preivewTrans.GetChild(game.preivewTrans.childCount - 1) : null;
            if (next != null)
                screen.AppendLine("Next " + next.name.Replace("(Clone)", string.Empty));
            foreach (GameObject panel in new[] { game.panelPause, game.panelReset }.Where(p => p.activeSelf))
                screen.AppendLine("Panel: " + panel.name);
        }

        screen.Append(Engine.sceneName + " (canvas match " + Object.FindObjectOfType<CanvasScaler>().matchWidthOrHeight + "):");
        // Only buttons active in the hierarchy are listed, in scene order; these are the ones
        // Command can reach.
        foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy && o.GetComponent<Button>() != null))
            screen.Append(" [" + o.name + "]");
        return screen.ToString();
    }
}
