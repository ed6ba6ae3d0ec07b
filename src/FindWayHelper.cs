/*
 * Builds a path-finding grid from the world's wall blocks and runs path searches on it. OnInit
 * must run before FindPath, because FindPath uses the stored grid.
 */
using System.Collections.Generic;

public class FindWayHelper : Singleton<FindWayHelper>
{
    private PathGrid _pathGrid;

    public void OnInit()
    {
        List<Point2> walls = new List<Point2>();
        for (int x = 0; x < GlobalDefine.MapWidth; ++x)
        {
            for (int y = 0; y < GlobalDefine.MapHeight; ++y)
            {
                // Called with y first and x second, while the Point2 is built as (x, y).
                bool wall = WorldMgr.Instance.CheckBlockWall(y, x);
                if (wall)
                {
                    walls.Add(new Point2(x, y));
                }

            }
        }

        _pathGrid = new PathGrid(GlobalDefine.MapWidth, GlobalDefine.MapHeight, walls);
    }

    public List<Point2> FindPath(Point2 beginPos, Point2 endPos)
    {
        // The one stored grid is reset before each search, so repeated calls reuse it.
        _pathGrid.ResetFindPath();
        return _pathGrid.FindPath(beginPos, endPos);
    }

    /// <summary>
    /// Scans the map again and returns a new grid on each call, leaving the stored grid unchanged.
    /// </summary>
    public PathGrid GetPathGrid()
    {
        List<Point2> walls = new List<Point2>();
        for (int x = 0; x < GlobalDefine.MapWidth; ++x)
        {
            for (int y = 0; y < GlobalDefine.MapHeight; ++y)
            {
                bool wall = WorldMgr.Instance.CheckBlockWall(y, x);
                if (wall)
                {
                    walls.Add(new Point2(x, y));
                }

            }
        }
        return new PathGrid(GlobalDefine.MapWidth, GlobalDefine.MapHeight, walls);
    }
}
