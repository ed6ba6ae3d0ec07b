using System;
using System.Collections.Generic;

/// <summary>
/// A* over a width x height grid of cells (x = column, y = row, as Point2), stepping to the four
/// neighbours at cost 1.
/// </summary>
public class PathGrid
{
    private readonly int _width;
    private readonly int _height;
    private readonly bool[] _walkable;
    private readonly int[] _cost;
    private readonly int[] _from;
    private readonly bool[] _closed;

    /// <summary>
    /// walls lists the cells a path may not cross: FindWayHelper fills it with the cells
    /// WorldMgr.CheckBlockWall calls walls. Every other cell is walkable. Points outside the grid are
    /// ignored.
    /// </summary>
    public PathGrid(int width, int height, List<Point2> walls)
    {
        _width = width;
        _height = height;
        _walkable = new bool[width * height];
        _cost = new int[width * height];
        _from = new int[width * height];
        _closed = new bool[width * height];
        Array.Fill(_walkable, true);
        foreach (var p in walls)
        {
            if (Inside(p))
            {
                _walkable[p.x + p.y * width] = false;
            }
        }
        ResetFindPath();
    }

    /// <summary>
    /// Clears the previous search. FindPath clears it too, so calling this first is harmless.
    /// </summary>
    public void ResetFindPath()
    {
        Array.Fill(_cost, int.MaxValue);
        Array.Fill(_from, -1);
        Array.Fill(_closed, false);
    }

    /// <summary>
    /// The shortest path from begin to end, both included, as new points in walking order; empty when
    /// either end is null or outside the grid, or no path exists. The two ends may be walls (a path
    /// may start on or lead into a market block); the cells between them must be walkable.
    /// </summary>
    public List<Point2> FindPath(Point2 begin, Point2 end)
    {
        var path = new List<Point2>();
        if (!Inside(begin) || !Inside(end))
        {
            return path;
        }
        ResetFindPath();
        int start = begin.x + begin.y * _width;
        int goal = end.x + end.y * _width;
        var open = new PriorityQueue<int, int>();
        _cost[start] = 0;
        open.Enqueue(start, Estimate(start, goal));
        while (open.TryDequeue(out int cell, out _))
        {
            if (cell == goal)
            {
                for (int c = goal; c != -1; c = _from[c])
                {
                    path.Add(new Point2(c % _width, c / _width));
                }
                path.Reverse();
                return path;
            }
            if (_closed[cell])
            {
                continue;
            }
            _closed[cell] = true;
            int x = cell % _width, y = cell / _width;
            TryStep(cell, x + 1, y, goal, open);
            TryStep(cell, x - 1, y, goal, open);
            TryStep(cell, x, y + 1, goal, open);
            TryStep(cell, x, y - 1, goal, open);
        }
        return path;
    }

    private void TryStep(int cell, int x, int y, int goal, PriorityQueue<int, int> open)
    {
        if (x < 0 || x >= _width || y < 0 || y >= _height)
        {
            return;
        }
        int next = x + y * _width;
        if (_closed[next] || (!_walkable[next] && next != goal) || _cost[cell] + 1 >= _cost[next])
        {
            return;
        }
        _cost[next] = _cost[cell] + 1;
        _from[next] = cell;
        open.Enqueue(next, _cost[next] + Estimate(next, goal));
    }

    private int Estimate(int cell, int goal)
    {
        return Math.Abs(cell % _width - goal % _width) + Math.Abs(cell / _width - goal / _width);
    }

    private bool Inside(Point2 p)
    {
        return !ReferenceEquals(p, null) && p.x >= 0 && p.x < _width && p.y >= 0 && p.y < _height;
    }
}
