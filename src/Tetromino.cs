using UnityEngine;

/// <summary>
/// The falling piece; its four children are its minos. It falls, moves and turns as Game's buttons
/// ask, writes itself to Game.grid after each move or turn that stands, and lands when a fall is
/// blocked.
/// </summary>
public class Tetromino : MonoBehaviour
{
    /// <summary>
    /// Off on Tetromino_Square, which does not turn.
    /// </summary>
    public bool canRotate = true;

    // Seconds between drops while soft drop is held, and between moves while left or right is held.
    private const float softDropSpeed = 0.05f;
    private const float moveRepeat = 0.1f;

    private Game game;
    private float fallTime;
    private float moveTime;

    private void Awake()
    {
        game = FindObjectOfType<Game>();
    }

    private void Update()
    {
        if (Game.isGameOver || Game.isPause)
            return;

        // A released button means the next press moves at once.
        if (game.doneMoveLeft || game.doneMoveRight)
            moveTime = 0;

        if (game.moveLeft || game.moveRight)
        {
            moveTime -= Time.deltaTime;
            if (moveTime <= 0)
            {
                Move(new Vector3(game.moveLeft ? -Game.stepCell : Game.stepCell, 0));
                moveTime = moveRepeat;
            }
        }

        fallTime += Time.deltaTime;
        if (fallTime >= (game.moveDown ? softDropSpeed : game.fallSpeed))
        {
            fallTime = 0;
            if (!Move(new Vector3(0, -Game.stepCell)))
                Land();
        }
    }

    /// <summary>
    /// Turns the piece 90 degrees; a turn that lands in an invalid place is turned back.
    /// </summary>
    public void Rotate()
    {
        if (!canRotate || Game.isGameOver || Game.isPause)
            return;

        Turn(1);
        if (IsValidPosition())
            game.UpdateGrid(this);
        else
            Turn(-1);
    }

    /// <summary>
    /// Turns each mino about the piece's origin, counterclockwise for 1 and back for -1. The piece's
    /// own rotation stays, since Game computes cells from the minos' localPosition.
    /// </summary>
    private void Turn(int direction)
    {
        foreach (Transform mino in transform)
        {
            mino.localPosition = new Vector3(-direction * mino.localPosition.y, direction * mino.localPosition.x);
        }
    }

    private bool Move(Vector3 step)
    {
        transform.localPosition += step;
        if (IsValidPosition())
        {
            game.UpdateGrid(this);
            return true;
        }

        transform.localPosition -= step;
        return false;
    }

    /// <summary>
    /// Every mino's cell, computed as Game.UpdateGrid does, is inside the grid and empty or this
    /// piece's own. Inside is checked first, since GetTransformAtGridPosition indexes the grid.
    /// </summary>
    private bool IsValidPosition()
    {
        foreach (Transform mino in transform)
        {
            float posX = (Mathf.Abs(Game.stepCell * 6) + transform.localPosition.x) / Game.stepCell +
                         mino.localPosition.x / Game.stepCell;
            float posY = transform.localPosition.y / Game.stepCell + mino.localPosition.y / Game.stepCell;
            Vector2 pos = game.Round(new Vector2(posX, posY));
            if (!game.CheckIsInsideGrid(pos))
                return false;

            Transform cell = game.GetTransformAtGridPosition(pos);
            if (cell != null && cell.parent != transform)
                return false;
        }

        return true;
    }

    /// <summary>
    /// The piece stays where it is and stops; then full rows clear, and either the game ends or the
    /// preview piece comes in.
    /// </summary>
    private void Land()
    {
        enabled = false;
        game.DeleteRow();
        if (game.CheckIsAboveGrid(this))
            game.GameOver();
        else
            game.SpawnNextTetromino();
    }
}
