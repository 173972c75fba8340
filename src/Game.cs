/*
 * Runs the block-stacking board. A static 12×19 grid of mino Transforms, indexed column by row
 * with row 0 at the bottom, records settled pieces. DeleteRow removes full rows, drops the rows
 * above and counts the cleared rows. Each Update, unless the game is over or paused, turns that
 * count into score, level and fall speed, refills the particle pool and, in Time mode, runs a
 * 40-second countdown that pushes a garbage row up from below. SpawnNextTetromino promotes the
 * preview piece to the board and creates a new preview. GameOver, pause and ResetGame drive
 * panels, ads and per-mode high scores; ResetGame also clears the static state, which outlives
 * scene loads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public enum GameMode
    {
        Normal,
        Time
    }

    /// <summary>
    /// Board size in cells; grid below is allocated from these at type initialization, so changing
    /// them later does not resize it.
    /// </summary>
    public static int gridWidth = 12;
    public static int gridHeight = 19;

    /// <summary>
    /// Shared board: grid[x, y] holds the mino Transform in column x, row y (row 0 at the bottom),
    /// or null when the cell is empty.
    /// </summary>
    public static Transform[,] grid = new Transform[gridWidth, gridHeight];
    /// <summary>
    /// Size of one cell in board-local units; column 0 sits at local x -6 * 47 = -282, and row y at
    /// local y = y * 47.
    /// </summary>
    public static float stepCell = 47;

    /// <summary>
    /// Checked at the top of Update; being static, they outlive a scene load and are cleared in
    /// ResetGame.
    /// </summary>
    public static bool isGameOver;
    public static bool isPause;

    public ObjectPool particlePool;

    /// <summary>
    /// Base points for clearing one to four rows at once; ClearedOneLine to ClearedFourLine add a
    /// per-level bonus on top.
    /// </summary>
    public int scoreOneLine = 40;
    public int scoreTwoLine = 100;
    public int scoreThreeLine = 300;
    public int scoreFourLine = 1200;
    /// <summary>
    /// Recomputed every frame by UpdateSpeed from currentLevel, so a value set here is overwritten
    /// once play starts.
    /// </summary>
    public float fallSpeed = 1f;

    public Text txttimeUp;
    /// <summary>
    /// Seconds left in Time mode before PushUp adds a row; it starts at and resets to 40.
    /// </summary>
    private float timeCount;

    /// <summary>
    /// PlayerPrefs keys that keep a separate high score for each mode.
    /// </summary>
    private string NormalHighScore = "NormalH";
    private string TimeHighScore = "TimeH";


    public Animation levelUp;
    public Animation clearLine;
    public RectTransform preivewTrans;
    public RectTransform talbeTetro;
    public GameObject panelReset;
    public GameObject panelPause;
    public int currentLevel = 0;
    /// <summary>
    /// Last level already announced; UpdateLevel compares against it so the level-up effect plays
    /// once per change.
    /// </summary>
    private int levelCheck;
    private int numLinesCleared = 0;

    public AudioClip clearedLineSound;
    public AudioClip levelUpEffect;

    public Text hudScore;
    public Text highScore;
    public Text level;

    /// <summary>
    /// Rows found full by IsFullRowAt since the last Update; UpdateScore turns this count into
    /// points and resets it.
    /// </summary>
    private int numberOfRowsThisTurn = 0;
    /// <summary>
    /// Static, so it stays across scene loads until ResetGame sets it back to 0.
    /// </summary>
    public static int currentScore = 0;
    private GameObject previewTetromino;
    private GameObject nextTetromino;
    private Tetromino tetrominoScript;
    private bool gameStarted = false;

    public bool moveRight = false;
    public bool moveLeft = false;
    public bool doneMoveLeft = false;
    public bool doneMoveRight = false;
    public bool moveDown = false;
    public bool rotate = false;

    private void Start()
    {
        // The first call finds gameStarted false and creates both the playing piece and the
        // preview.
        SpawnNextTetromino();

        // set high score text
        highScore.text = PlayerPrefs.GetInt(Home.GameModeSelected == Game.GameMode.Normal ? NormalHighScore : TimeHighScore)
            .ToString();

        if (Home.GameModeSelected == GameMode.Time)
            txttimeUp.transform.parent.gameObject.SetActive(true);
        else
            txttimeUp.transform.parent.gameObject.SetActive(false);

        timeCount = 40;

        // Fills the particle pool before any row can be cleared, since DeleteMinoAt obtains one
        // particle per cell.
        particlePool.InitPool();
    }

    private void Update()
    {
        // While the game is over or paused, scoring, levels, the timer and the pool refill all
        // stop.
        if (isGameOver || isPause)
            return;

        // update score and UI
        UpdateScore();
        UpdateUI();
        UpdateLevel();
        UpdateSpeed();
        UpdateTimeUp();

        UpdateParticle();
    }

    /// <summary>
    /// Seconds until the next pool check; UpdateParticle counts it down and resets it to 5.
    /// </summary>
    private float timeUpdate = 5;
    private void UpdateParticle()
    {
        timeUpdate -= Time.deltaTime;
        if (timeUpdate <= 0)
        {
            // If the pool has shrunk below startCount, add gridWidth (12) objects, one per cell of
            // a cleared row.
            if (particlePool.GetPoolSize() < particlePool.startCount)
                particlePool.HandleCreateObjects(gridWidth);
            timeUpdate = 5;
        }
    }
    private void UpdateTimeUp()
    {
        if (Home.GameModeSelected == GameMode.Normal)
            return;


        // Example: at 39.7 seconds the text shows 39, since the cast truncates.
        timeCount -= Time.deltaTime;
        txttimeUp.text = string.Empty + (int) timeCount;
        if (timeCount <= 0)
        {
            // The counter restarts at 40 before PushUp, so a garbage row arrives every 40 seconds.
            timeCount = 40;
            PushUp();
        }
    }

    private void UpdateLevel()
    {
        // Integer division: 23 cleared lines give level 2, so the level rises every 10 lines.
        currentLevel = numLinesCleared / 10;
        if (levelCheck != currentLevel)
        {
            SoundManager.Ins.PlaySingle(SoundManager.SoundType.LevelUp);

            levelCheck = currentLevel;
            levelUp.Play();
            level.text = string.Empty + currentLevel;
        }
    }

    private void UpdateSpeed()
    {
        // Each level takes 0.1 off the base of 1; level 3 gives 0.7.
        fallSpeed = 1f - currentLevel * 0.1f;
    }

    public void UpdateUI()
    {
        hudScore.text = string.Empty + currentScore;
    }

    public void UpdateScore()
    {
        // Handles 1 to 4 rows; a count above 4 still plays the sound and resets the counter but
        // adds no score.
        if (numberOfRowsThisTurn > 0)
        {
            if (numberOfRowsThisTurn == 1)
                ClearedOneLine();

            else if (numberOfRowsThisTurn == 2)
                ClearedTwoLine();

            else if (numberOfRowsThisTurn == 3)
                ClearedThreeLine();

            else if (numberOfRowsThisTurn == 4)
                ClearedFourLine();

            // play sound
            PlayLineClearedSound();

            // reset for next turn
            numberOfRowsThisTurn = 0;
        }
    }

    private void PushUp()
    {
        // One slot per column; a non-null slot marks a column already filled, so the loop keeps
        // drawing columns until total distinct ones are used.
        GameObject[] newMinos = new GameObject[gridWidth];
        // Integer Random.Range excludes the max, so 5 to 8 of the 12 columns get a mino and at
        // least four stay open.
        int total = Random.Range(gridWidth - 7, gridWidth - 3);
        while (true)
        {
            int column = Random.Range(0, gridWidth);
            if (newMinos[column] == null)
            {
                newMinos[column] = (GameObject) Instantiate(Resources.Load(GetRandomMino(), typeof(GameObject)),
                    Vector3.zero, Quaternion.identity);
                newMinos[column].transform.SetParent(talbeTetro);
                newMinos[column].transform.localScale = Vector3.one;
                // Local x -282 + column * 47 matches the column mapping used by UpdateGrid; local
                // y 0 is row 0.
                newMinos[column].transform.localPosition = new Vector3(-6 * stepCell + column * stepCell, 0);

                total--;
            }

            if (total <= 0)
                break;
        }

        // Shift the board up first; the new minos are not in grid yet, so they stay at row 0 while
        // everything else moves.
        MoveAllRowUp();

        // Only columns that got a mino are written; the rest of row 0 was left null by
        // MoveAllRowUp.
        for (int i = 0; i < gridWidth; i++)
        {
            if (newMinos[i] != null)
                grid[i, 0] = newMinos[i].transform;
        }
    }

    private void ShowTextClearLine(int totalLine)
    {
        // Only clears of two to four lines show this text; ClearedOneLine does not call it.
        clearLine.GetComponent<Text>().text = totalLine + " Line";
        clearLine.Play();
    }

    public void ClearedOneLine()
    {
        // Example: at level 2, one line adds 40 + 40 = 80.
        currentScore += scoreOneLine + currentLevel * 20;
        numLinesCleared++;
    }

    public void ClearedTwoLine()
    {
        currentScore += scoreTwoLine + currentLevel * 25;
        numLinesCleared += 2;
        ShowTextClearLine(2);
    }

    public void ClearedThreeLine()
    {
        currentScore += scoreThreeLine + currentLevel * 30;
        numLinesCleared += 3;
        ShowTextClearLine(3);
    }

    public void ClearedFourLine()
    {
        // Example: at level 2, four lines add 1200 + 80 = 1280.
        currentScore += scoreFourLine + currentLevel * 40;
        numLinesCleared += 4;
        ShowTextClearLine(4);
    }

    public void PlayLineClearedSound()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.LineClear);
    }

    /// <summary>
    /// Converts each mino to a cell the same way UpdateGrid does and returns true if any lands at
    /// row 18 or higher, the top row of the board or above it.
    /// </summary>
    public bool CheckIsAboveGrid(Tetromino tetromino)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            foreach (Transform mino in tetromino.transform)
            {
                float posX = (Mathf.Abs(stepCell * 6) + tetromino.transform.localPosition.x) / stepCell +
                             mino.localPosition.x / stepCell;
                float posY = tetromino.transform.localPosition.y / stepCell + mino.localPosition.y / stepCell;
                Vector2 pos = Round(new Vector2(posX, posY));
                if (pos.y > gridHeight - 2)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Side effect: a full row also increments numberOfRowsThisTurn, which is why DeleteRow's
    /// retest after a drop counts only a row that has newly become full.
    /// </summary>
    public bool IsFullRowAt(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] == null)
            {
                return false;
            }
        }

        numberOfRowsThisTurn++;
        return true;
    }

    /// <summary>
    /// Expects every cell in row y to be filled, as IsFullRowAt checks; each mino spawns a pooled
    /// particle at its world position before it is destroyed.
    /// </summary>
    public void DeleteMinoAt(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            GameObject particle = particlePool.Obtain();
            particle.transform.position = grid[x, y].position;
            particle.SetActive(true);
            Destroy(grid[x, y].gameObject);
            grid[x, y] = null;
        }
    }

    /// <summary>
    /// Moves both the grid entry and the on-screen mino one cell down; the caller must have emptied
    /// row y - 1.
    /// </summary>
    public void MoveRowDown(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null)
            {
                grid[x, y - 1] = grid[x, y];
                grid[x, y] = null;
                grid[x, y - 1].localPosition += new Vector3(0, -stepCell, 0);
            }
        }
    }

    /// <summary>
    /// Moves row y one cell up, both in grid and on screen.
    /// </summary>
    public void MoveRowUp(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null)
            {
                grid[x, y + 1] = grid[x, y];
                grid[x, y] = null;
                grid[x, y + 1].localPosition += new Vector3(0, stepCell, 0);
            }
        }
    }

    /// <summary>
    /// Rows are moved bottom-up, starting just above the removed row, so each row lands in the one
    /// emptied just before it.
    /// </summary>
    private void MoveAllRowDown(int y)
    {
        for (int i = y; i < gridHeight; i++)
        {
            MoveRowDown(i);
        }
    }

    /// <summary>
    /// Runs from row 17 down to 0, so each row moves into a slot that has already been shifted
    /// away.
    /// </summary>
    private void MoveAllRowUp()
    {
        for (int i = gridHeight - 2; i >= 0; i--)
        {
            MoveRowUp(i);
        }
    }

    /// <summary>
    /// Scans rows bottom-up. After a full row is removed and everything above drops, y-- retests
    /// the same index, so stacked full rows are all cleared; for example, if rows 3 and 4 are full,
    /// row 4 drops into row 3 and is found again.
    /// </summary>
    public void DeleteRow()
    {
        for (int y = 0; y < gridHeight; y++)
        {
            if (IsFullRowAt(y))
            {
                DeleteMinoAt(y);
                MoveAllRowDown(y + 1);
                y--;
            }
        }
    }

    /// <summary>
    /// Removes every grid entry owned by this piece (its minos are its children), then writes each
    /// mino at its rounded cell, so a moved piece leaves no stale cells.
    /// </summary>
    public void UpdateGrid(Tetromino tetromino)
    {
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y].parent == tetromino.transform)
                    {
                        grid[x, y] = null;
                    }
                }
            }
        }

        foreach (Transform mino in tetromino.transform)
        {
            // Example: a piece at local x 0 with a mino at local x 47 gives (282 + 0) / 47 + 1 =
            // 7, which is column 7.
            float posX = (Mathf.Abs(stepCell * 6) + tetromino.transform.localPosition.x) / stepCell +
                         mino.localPosition.x / stepCell;
            float posY = tetromino.transform.localPosition.y / stepCell + mino.localPosition.y / stepCell;
            Vector2 pos = Round(new Vector2(posX, posY));
            // Minos above the top row are not written, since the array stops at row 18.
            if (pos.y < gridHeight)
            {
                grid[(int) pos.x, (int) pos.y] = mino;
            }
        }
    }

    private void ClearGrid()
    {
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                grid[x, y] = null;
            }
        }

        // Destroy takes effect at the end of the frame, so the children stay in place while the
        // loop walks them by index.
        for (int i = 0; i < talbeTetro.childCount; i++)
        {
            Destroy(talbeTetro.GetChild(i).gameObject);
        }

        if (preivewTrans.childCount >= 1)
        {
            Destroy(preivewTrans.GetChild(0).gameObject);
        }
    }

    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Rows above the board count as empty and return null instead of indexing past the array.
        if (pos.y > gridHeight - 1)
        {
            return null;
        }
        return grid[(int) pos.x, (int) pos.y];
    }

    public void SpawnNextTetromino()
    {
        // The first call (at start or after ResetGame) creates both pieces; later calls promote
        // the preview.
        if (!gameStarted)
        {
            gameStarted = true;

            nextTetromino = (GameObject)Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)), 
                Vector3.zero, Quaternion.identity);
            nextTetromino.transform.SetParent(talbeTetro);
            // Spawn at row 17 (17 * 47 = 799), at local x 0, which is column 6.
            nextTetromino.transform.localPosition = new Vector2(0, gridHeight * stepCell - 2 * stepCell);
            nextTetromino.transform.localScale = Vector3.one;
            tetrominoScript = nextTetromino.GetComponent<Tetromino>();

            previewTetromino = (GameObject) Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)),
                preivewTrans.position, Quaternion.identity);
            // The preview's Tetromino component is disabled so the displayed piece does not act;
            // it is enabled again when promoted.
            previewTetromino.GetComponent<Tetromino>().enabled = false;
            previewTetromino.transform.SetParent(preivewTrans);
            previewTetromino.transform.localScale = new Vector3(0.6f, 0.6f);
        }
        else
        {
            // Promote the preview: reparent it to the board at the spawn point at full scale and
            // make it the controlled piece.
            previewTetromino.transform.SetParent(talbeTetro);
            previewTetromino.transform.localPosition = new Vector3(0, gridHeight * stepCell - 2 * stepCell);
            nextTetromino = previewTetromino;
            nextTetromino.GetComponent<Tetromino>().enabled = true;
            nextTetromino.transform.localScale = Vector3.one;
            tetrominoScript = nextTetromino.GetComponent<Tetromino>();

            previewTetromino = (GameObject) Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)),
                preivewTrans.position, Quaternion.identity);
            previewTetromino.GetComponent<Tetromino>().enabled = false;
            previewTetromino.transform.SetParent(preivewTrans);
            previewTetromino.transform.localScale = new Vector3(0.6f, 0.6f);
        }

        // Adjusts spawn and preview placement per shape, which the fixed positions above do not
        // account for.
        ChangePosNextByTetromino(nextTetromino);
        ChangePosPreviewByTetromino(previewTetromino);
    }

    /// <summary>
    /// Matches the names Unity gives instantiated clones, which carry the "(Clone)" suffix. Long, J
    /// and L spawn one row higher at row 18, Square spawns one column left, and other shapes keep
    /// the default.
    /// </summary>
    private void ChangePosNextByTetromino(GameObject next)
    {
        if (next.name == "Tetromino_Long(Clone)" || next.name == "Tetromino_J(Clone)" ||
            next.name == "Tetromino_L(Clone)")
        {
            next.transform.localPosition = new Vector2(0, gridHeight * stepCell - 1 * stepCell);
        }
        else if (next.name == "Tetromino_Square(Clone)")
        {
            next.transform.localPosition = new Vector2(-1 * stepCell, gridHeight * stepCell - 2 * stepCell);
        }
    }

    /// <summary>
    /// Sets the previewTetromino field, which is the object SpawnNextTetromino passes in; the Long
    /// piece is also shrunk to 0.55 to fit.
    /// </summary>
    private void ChangePosPreviewByTetromino(GameObject preview)
    {
        if (preview.name == "Tetromino_Long(Clone)")
        {
            previewTetromino.transform.localScale = new Vector3(0.55f, 0.55f);
            previewTetromino.transform.localPosition = new Vector2(11.5f, 0);
        }
        else if (preview.name == "Tetromino_Square(Clone)")
        {
            previewTetromino.transform.localPosition = new Vector2(-12.03f, -10.6f);
        }
        else if (preview.name == "Tetromino_J(Clone)" || preview.name == "Tetromino_L(Clone)")
        {
            previewTetromino.transform.localPosition = new Vector2(0, 13.9f);
        }
        else
        {
            previewTetromino.transform.localPosition = new Vector3(0, -8.31f, 0);
        }
    }

    /// <summary>
    /// There is no upper bound on y, so cells above the top still count as inside; only the side
    /// walls and the floor limit a piece.
    /// </summary>
    public bool CheckIsInsideGrid(Vector2 pos)
    {
        return ((int) pos.x >= 0 && (int) pos.x < gridWidth && (int) pos.y >= 0);
    }

    /// <summary>
    /// Cell coordinates come from float division, so rounding turns a value like 6.9999 into 7
    /// before it is cast to int.
    /// </summary>
    public Vector2 Round(Vector2 pos)
    {
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
    }

    private string GetRandomTetromino()
    {
        // Range(0, 8) yields 0 to 7; 0 matches no case and keeps the T default, so T comes from
        // two of the eight values.
        int randomTetromino = Random.Range(0, 8);

        string randomTetrominoName = "Tetrominos/Tetromino_T";

        switch (randomTetromino)
        {
            case 1:
                randomTetrominoName = "Tetrominos/Tetromino_T";
                break;
            case 2:
                randomTetrominoName = "Tetrominos/Tetromino_Long";
                break;
            case 3:
                randomTetrominoName = "Tetrominos/Tetromino_Square";
                break;
            case 4:
                randomTetrominoName = "Tetrominos/Tetromino_J";
                break;
            case 5:
                randomTetrominoName = "Tetrominos/Tetromino_L";
                break;
            case 6:
                randomTetrominoName = "Tetrominos/Tetromino_S";
                break;
            case 7:
                randomTetrominoName = "Tetrominos/Tetromino_Z";
                break;
        }

        return randomTetrominoName;
    }


    private string GetRandomMino()
    {
        // 0 keeps the green default; 1 to 3 pick the other colours, so each colour comes up a
        // quarter of the time.
        int rand = Random.Range(0, 4);

        string randomMino = "Tetrominos/MinoGreen";

        switch (rand)
        {
            case 1:
                randomMino = "Tetrominos/MinoOrange";
                break;
            case 2:
                randomMino = "Tetrominos/MinoRed";
                break;
            case 3:
                randomMino = "Tetrominos/MinoYellow";
                break;
        }

        return randomMino;
    }


    public void GameOver()
    {
        // Releases the move buttons before stopping play, so a button held at game over does not
        // stay pressed.
        ClearEventTrigger();
        isGameOver = true;
        // get current high score
        int savedHighScore = PlayerPrefs.GetInt(Home.GameModeSelected == Game.GameMode.Normal ? NormalHighScore : TimeHighScore);

        // save new score as highscore if it beats the original high score
        if (savedHighScore < currentScore)
        {
            PlayerPrefs.SetInt(Home.GameModeSelected == Game.GameMode.Normal ? NormalHighScore : TimeHighScore, currentScore);
        }

        // The reset panel appears half a second after the full-screen ad is requested.
        StartCoroutine(DelayShowAdReset());
    }

    private System.Collections.IEnumerator DelayShowAdReset()
    {
        AdManager.Ins.ShowFull();
        yield return new WaitForSeconds(0.5f);
        panelReset.SetActive(true);
    }

    private System.Collections.IEnumerator DelayShowAdPause()
    {
        AdManager.Ins.ShowFull();
        yield return new WaitForSeconds(0.5f);
        panelPause.SetActive(true);
    }

    /// <summary>
    /// Clears the board and the statics and sets gameStarted false so SpawnNextTetromino builds a
    /// fresh piece and preview. ClearGrid must run first, as it destroys the old preview.
    /// </summary>
    public void ResetGame()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);

        panelReset.SetActive(false);
        panelPause.SetActive(false);

        // reset hud score and high sore
        hudScore.text = "0";
        highScore.text = PlayerPrefs.GetInt(Home.GameModeSelected == Game.GameMode.Normal ? NormalHighScore : TimeHighScore)
            .ToString();

        // clear grid
        ClearGrid();
        isGameOver = false;
        isPause = false;
        gameStarted = false;

        // reset score
        currentScore = 0;
        currentLevel = 0;
        numLinesCleared = 0;
        levelCheck = 0;
        level.text = "0";
        timeCount = 40;
        SpawnNextTetromino();
    }

    /// <summary>
    /// Finds every object tagged ButtonMove and invokes its EventTrigger's pointer-up entries with
    /// a reset event, as if the finger had lifted.
    /// </summary>
    private void ClearEventTrigger()
    {
        GameObject[] moveButtons = GameObject.FindGameObjectsWithTag("ButtonMove");
        var eventSystem = FindObjectOfType<EventSystem>();
        for (int i = 0; i < moveButtons.Length; i++)
        {
            var trigger = moveButtons[i].GetComponent<EventTrigger>();
            var eventData = new PointerEventData(eventSystem);
            eventData.Reset();
            trigger.OnPointerUp(eventData);
        }
    }

    public void PauseGame()
    {
        StartCoroutine(DelayShowAdPause());
        // isPause stops Update at once; the pause panel shows after the 0.5 s delay.
        isPause = true;

        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
    }

    public void HomeButton()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        // ResetGame clears the static grid, score and flags, which would otherwise carry into the
        // next game after the scene change.
        ResetGame();
        SceneManager.LoadScene("Home");
    }

    public void Resume()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        isPause = false;
        panelPause.SetActive(false);
    }

    /// <summary>
    /// Pressing either side clears both done flags; releasing sets only that side's done flag.
    /// </summary>
    public void MoveLeftDown()
    {
        moveLeft = true;
        doneMoveLeft = false;
        doneMoveRight = false;
    }

    public void MoveLeftUp()
    {
        moveLeft = false;
        doneMoveLeft = true;
        doneMoveRight = false;
    }

    public void MoveRightDown()
    {
        moveRight = true;
        doneMoveLeft = false;
        doneMoveRight = false;
    }

    public void MoveRightUp()
    {
        moveRight = false;
        doneMoveRight = true;
        doneMoveLeft = false;
    }

    public void MoveDownDown()
    {
        moveDown = true;
    }

    public void MoveDownUp()
    {
        moveDown = false;
    }

    public void Rotate()
    {
        // Acts on the piece most recently spawned by SpawnNextTetromino.
        tetrominoScript.Rotate();
    }
}
