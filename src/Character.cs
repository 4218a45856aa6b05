/*
 * Represents one piece on the board: its min corner, size and id, plus the shared MapSave grid
 * that every piece edits. Each canMove property checks the board edge and the strip of cells just
 * past one side of the piece for the empty marker. The matching private Move shifts the piece one
 * cell by moving one edge row or column to the far side, then updates _position. Move picks the
 * right one by direction and reports whether anything moved.
 */
using UnityEngine;

public class Character
{
    private Point2 _position;
    private Point2 _size;
    private MapSave _map;

    private string _id;

    public Character(MapSave map, Point2 position, Point2 size, string id)
    {
        _map = map;
        _position = position;
        _size = size;
        _id = id;
    }

    public string id {
        get {
            return _id;
        }
    }

    public bool isKing {
        get {
            return id == "曹";
        }
    }

    public Point2 position
    {
        get
        {
            return _position;
        }
    }

    public bool Move(Direction dir)
    {
        // Any value other than the four directions leaves the piece where it is and returns false.
        bool result = false;

        if (dir == Direction.Right)
        {
            result = MoveRight();
        }
        else if (dir == Direction.Left)
        {
            result = MoveLeft();
        }
        else if (dir == Direction.Up)
        {
            result = MoveUp();
        }
        else if (dir == Direction.Down)
        {
            result = MoveDown();
        }
        return result;
    }

    public bool canMoveRight
    {
        get {
            var cw = _map.data.GetLength(0);
            
            // max is exclusive, so max.x equal to the grid width means the piece already touches
            // the right border.
            if (max.x == cw)
            {
                return false;
            }

            int y = 0 ;

            for (y = min.y; y < max.y; y++)
            {
               // Every cell of column max.x across the piece's rows must be empty; a single
               // blocked cell stops the move.
               if (_map.data[max.x, y] != "空")
               {
                   return false;
               }
            }

            return true;
        }
    }

    private bool MoveRight()
    {
        if (!canMoveRight)
        {
            return false;
        }

        int y = 0;

        // Only the trailing column moves: copying column min.x to max.x and clearing min.x shifts
        // the whole footprint. For example, a 2x2 piece at x=1 fills column 3 and empties column
        // 1.
        for (y = min.y; y < max.y; y++)
        {
            _map.data[max.x, y] = _map.data[min.x, y];
            _map.data[min.x, y] = "空";
        }

        _position += new Point2(1, 0);

        return true;
    }

    public bool canMoveLeft
    {
        get {
            if (min.x == 0)
            {
                return false;
            }

            for (int y = min.y; y < max.y; y++)
            {
                if (_map.data[min.x - 1, y] != "空")
                {
                    return false;
                }
            }

            return true;
        }
    }

    private bool MoveLeft()
    {
        if (!canMoveLeft)
        {
            return false;
        }

        for (int y = min.y; y < max.y; y++)
        {
            // Mirror of MoveRight: the rightmost column, max.x - 1, moves to min.x - 1.
            _map.data[min.x - 1, y] = _map.data[max.x - 1, y];
            _map.data[max.x - 1, y] = "空";
        }

        _position += new Point2(-1, 0);

        return true;
    }

    /// <summary>
    /// Up means increasing y; the strip checked is row max.y across the piece's columns.
    /// </summary>
    public bool canMoveUp
    {
        get
        {
            var ch = _map.data.GetLength(1);

            if (max.y == ch)
            {
                return false;
            }

            int x = 0;

            for (x = min.x; x < max.x; x++)
            {
                if (_map.data[x, max.y] != "空")
                {
                    return false;
                }
            }

            return true;
        }
    }

    private bool MoveUp()
    {
        if (!canMoveUp)
        {
            return false;
        }

        int x = 0;

        for (x = min.x; x < max.x; x++)
        {
            // The bottom row min.y moves to row max.y, so a 1x2 piece at y=0 ends up covering rows
            // 1 and 2.
            _map.data[x, max.y] = _map.data[x, min.y];
            _map.data[x, min.y] = "空";
        }

        _position += new Point2(0, 1);

        return true;
    }

    public bool canMoveDown
    {
        get
        {

            // Row 0 is the board's lower edge; the grid has no row below it.
            if (min.y == 0)
            {
                return false;
            }

            for (int x = min.x; x < max.x; x++)
            {
                if (_map.data[x, min.y - 1] != "空")
                {
                    return false;
                }
            }

            return true;
        }
    }

    private bool MoveDown()
    {
        if (!canMoveDown)
        {
            return false;
        }

        int x = 0;

        for (x = min.x; x < max.x; x++)
        {
            // The top row, max.y - 1, is copied into min.y - 1 and then cleared.
            _map.data[x, min.y - 1] = _map.data[x, max.y - 1];
            _map.data[x, max.y - 1] = "空";
        }

        _position += new Point2(0, -1);

        return true;
    }

    public Point2 min
    {
        get
        {
            return _position;
        }
    }

    /// <summary>
    /// Exclusive upper corner; for example, position (1,3) with size (2,2) gives (3,5).
    /// </summary>
    public Point2 max
    {
        get
        {
            return _position + _size;
        }
    }

    public Point2 size
    {
        get
        {
            return _size;
        }
    }
}
