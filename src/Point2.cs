/*
 * A cell on the board in whole grid units: x counts columns from the left, y counts rows from the
 * bottom edge (row 0), so up is +y. A value type, so copies such as CalSize's parameter can be
 * changed without touching the caller's.
 */
[System.Serializable]
public struct Point2
{
    public int x;
    public int y;

    public Point2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Point2 zero { get { return new Point2(0, 0); } }
    public static Point2 up { get { return new Point2(0, 1); } }
    public static Point2 down { get { return new Point2(0, -1); } }
    public static Point2 left { get { return new Point2(-1, 0); } }
    public static Point2 right { get { return new Point2(1, 0); } }

    public static Point2 operator +(Point2 a, Point2 b)
    {
        return new Point2(a.x + b.x, a.y + b.y);
    }

    public static bool operator ==(Point2 a, Point2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point2 a, Point2 b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Point2 && this == (Point2)obj;
    }

    public override int GetHashCode()
    {
        return x ^ (y << 16);
    }
}
