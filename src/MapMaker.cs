using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Decides the open tiles from the seed at once, hands them to the Grid and builds the obstacles one
/// column a frame. Tile (x, y) stands at vector3Offset + (xOffset * x * tileSize, 0, y * tileSize).
/// </summary>
public class MapMaker : MonoBehaviour
{
    [System.Serializable]
    public struct Coord
    {
        public int x;
        public int y;

        public Coord(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
    }

    [System.Serializable]
    public class Map
    {
        public Coord mapSize;
        [Range(0, 1)]
        public float obstaclePercent;
        public int seed;
    }

    public Map currentMap;
    public Transform obstaclePrefab;
    public float tileSize = 1f;
    public int xOffset = 1;
    public Vector3 vector3Offset;
    public bool Generating;
    bool[,] openTiles;
    Transform mapHolder;

    /// <summary>
    /// A new seed is drawn and kept when newMap is set or none is kept yet; otherwise the kept map is built again.
    /// </summary>
    public void StartGenerating(bool newMap)
    {
        if (newMap || !PlayerPrefs.HasKey("mapSeed"))
        {
            PlayerPrefs.SetInt("mapSeed", Random.Range(0, int.MaxValue));
        }
        currentMap.seed = PlayerPrefs.GetInt("mapSeed");
        Generating = true;
        openTiles = OpenTiles();
        Grid grid = GetComponent<Grid>();
        grid.walkable = openTiles;
        grid.gridWorldSize = new Vector2(currentMap.mapSize.x * tileSize, currentMap.mapSize.y * tileSize);
        StopCoroutine("BuildObstacles");
        StartCoroutine("BuildObstacles");
    }

    /// <summary>
    /// Closes tiles in an order drawn from the seed, never the origin tile, and keeps a tile open
    /// where closing it would cut the open tiles apart.
    /// </summary>
    bool[,] OpenTiles()
    {
        bool[,] open = new bool[currentMap.mapSize.x, currentMap.mapSize.y];
        List<Coord> tiles = new List<Coord>();
        for (int x = 0; x < currentMap.mapSize.x; x++)
        {
            for (int y = 0; y < currentMap.mapSize.y; y++)
            {
                open[x, y] = true;
                tiles.Add(new Coord(x, y));
            }
        }
        System.Random prng = new System.Random(currentMap.seed);
        Coord origin = PositionToCoord(Vector3.zero);
        int openCount = tiles.Count;
        int obstacleCount = (int)(openCount * currentMap.obstaclePercent);
        while (obstacleCount > 0 && tiles.Count > 0)
        {
            int index = prng.Next(tiles.Count);
            Coord tile = tiles[index];
            tiles.RemoveAt(index);
            if (tile.Equals(origin))
                continue;
            open[tile.x, tile.y] = false;
            if (Grid.Search(origin, open).Count == openCount - 1)
            {
                openCount--;
                obstacleCount--;
            }
            else
                open[tile.x, tile.y] = true;
        }
        return open;
    }

    IEnumerator BuildObstacles()
    {
        if (mapHolder != null)
            Destroy(mapHolder.gameObject);
        mapHolder = new GameObject("Generated Map").transform;
        mapHolder.parent = transform;
        for (int x = 0; x < openTiles.GetLength(0); x++)
        {
            for (int y = 0; y < openTiles.GetLength(1); y++)
            {
                if (!openTiles[x, y])
                {
                    Transform obstacle = Instantiate(obstaclePrefab, CoordToPosition(x, y), Quaternion.identity);
                    obstacle.localScale = Vector3.one * tileSize;
                    obstacle.parent = mapHolder;
                }
            }
            yield return null;
        }
        Generating = false;
    }

    public Vector3 CoordToPosition(int x, int y)
    {
        return vector3Offset + new Vector3(xOffset * x * tileSize, 0f, y * tileSize);
    }

    public Coord PositionToCoord(Vector3 position)
    {
        int x = Mathf.RoundToInt((position.x - vector3Offset.x) / (xOffset * tileSize));
        int y = Mathf.RoundToInt((position.z - vector3Offset.z) / tileSize);
        return new Coord((int)Mathf.Clamp(x, 0, currentMap.mapSize.x - 1), (int)Mathf.Clamp(y, 0, currentMap.mapSize.y - 1));
    }

    /// <summary>
    /// A random open tile between minDistance and maxDistance from center, or any open tile when none is.
    /// </summary>
    public Vector3 GetRandomOpenTile(Vector3 center, float maxDistance, float minDistance)
    {
        List<Vector3> inRange = new List<Vector3>();
        List<Vector3> all = new List<Vector3>();
        for (int x = 0; x < openTiles.GetLength(0); x++)
        {
            for (int y = 0; y < openTiles.GetLength(1); y++)
            {
                if (openTiles[x, y])
                {
                    Vector3 tile = CoordToPosition(x, y);
                    float distance = new Vector3(tile.x - center.x, 0f, tile.z - center.z).magnitude;
                    all.Add(tile);
                    if (distance >= minDistance && distance <= maxDistance)
                        inRange.Add(tile);
                }
            }
        }
        if (inRange.Count == 0)
            inRange = all;
        return inRange[Random.Range(0, inRange.Count)];
    }
}
