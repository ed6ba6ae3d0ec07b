/*
 * A grid cell with value equality, so a path list can be compared by coordinates.
 */
using System;

public class Point2
{
    public int x;
    public int y;

    public Point2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool IsValid()
    {
        // Valid cells are x from 0 to 45 and y from 0 to 10.
        return !(x < 0 || x >= GlobalDefine.MapWidth || y < 0 || y >= GlobalDefine.MapHeight);
    }

    public int GetId()
    {
        // Row-major id: (3,2) gives 3 + 2*46 = 95.
        return (x + y * GlobalDefine.MapWidth);
    }

    public static bool operator ==(Point2 a, Point2 b)
    {
        // Two null operands are equal, and a null operand is never equal to a non-null one.
        if (ReferenceEquals(a, null))
        {
            return ReferenceEquals(b, null);
        }
        return a.Equals(b);
    }
    public static bool operator !=(Point2 a, Point2 b)
    {
        return !(a == b);
    }
    public override bool Equals(object obj)
    {
        Point2 other = obj as Point2;
        return !ReferenceEquals(other, null) && x == other.x && y == other.y;
    }
    public override int GetHashCode()
    {
        return (x ^ (y * 256));
    }

    public override string ToString()
    {
        return x + "," + y ;
    }
}
