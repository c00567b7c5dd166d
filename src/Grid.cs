using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The open tiles that MapMaker decided, and the shortest walk over them between two world points.
/// </summary>
public class Grid : MonoBehaviour
{
    public Vector2 gridWorldSize;
    public bool[,] walkable;

    /// <summary>
    /// Every open tile reachable from start, each with the tile it is first reached from.
    /// </summary>
    public static Dictionary<MapMaker.Coord, MapMaker.Coord> Search(MapMaker.Coord start, bool[,] open)
    {
        Dictionary<MapMaker.Coord, MapMaker.Coord> cameFrom = new Dictionary<MapMaker.Coord, MapMaker.Coord>();
        Queue<MapMaker.Coord> queue = new Queue<MapMaker.Coord>();
        int[] steps = { 1, 0, -1, 0, 0, 1, 0, -1 };
        queue.Enqueue(start);
        cameFrom[start] = start;
        while (queue.Count > 0)
        {
            MapMaker.Coord tile = queue.Dequeue();
            for (int i = 0; i < steps.Length; i += 2)
            {
                MapMaker.Coord neighbour = new MapMaker.Coord(tile.x + steps[i], tile.y + steps[i + 1]);
                if (neighbour.x >= 0 && neighbour.y >= 0 && neighbour.x < open.GetLength(0) && neighbour.y < open.GetLength(1)
                    && open[neighbour.x, neighbour.y] && !cameFrom.ContainsKey(neighbour))
                {
                    cameFrom[neighbour] = tile;
                    queue.Enqueue(neighbour);
                }
            }
        }
        return cameFrom;
    }

    /// <summary>
    /// The tiles' positions after the start's tile up to the target's, or none when the target can't be reached.
    /// </summary>
    public Vector3[] FindPath(Vector3 startPosition, Vector3 targetPosition)
    {
        MapMaker mapMaker = GetComponent<MapMaker>();
        MapMaker.Coord start = mapMaker.PositionToCoord(startPosition);
        MapMaker.Coord tile = mapMaker.PositionToCoord(targetPosition);
        Dictionary<MapMaker.Coord, MapMaker.Coord> cameFrom = Search(start, walkable);
        List<Vector3> path = new List<Vector3>();
        if (!cameFrom.ContainsKey(tile))
            return path.ToArray();
        for (; !tile.Equals(start); tile = cameFrom[tile])
            path.Insert(0, mapMaker.CoordToPosition(tile.x, tile.y));
        return path.ToArray();
    }
}
