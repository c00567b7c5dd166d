/*
 * Checks map generation and grid search on the 16 by 12 grid: seeds repeat or change maps, open
 * tiles stay joined, random tiles keep their distances and paths detour.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    [Fact]
    public void TheSameSeedGivesTheSameMapAndANewOneAnother()
    {
        bool[,] first = main.grid.walkable;
        // false must rebuild the same map from the current seed; true must give another.
        main.mapMaker.StartGenerating(false);
        Assert.Equal(first, main.grid.walkable);
        main.mapMaker.StartGenerating(true);
        Assert.NotEqual(first, main.grid.walkable);
    }

    [Fact]
    public void TheOpenTilesAreAllJoinedToTheOpenOrigin()
    {
        for (int i = 0; i < 20; i++)
        {
            main.mapMaker.StartGenerating(true);
            bool[,] open = main.grid.walkable;
            int openCount = open.Cast<bool>().Count(tile => tile);
            Assert.True(open[0, 0]);
            // A fifth of 192 tiles, 38 by integer division, are obstacles, so 154 stay open and
            // Grid.Search from (0, 0) must reach them all.
            Assert.Equal(16 * 12 - 16 * 12 / 5, openCount);
            Assert.Equal(openCount, Grid.Search(new MapMaker.Coord(0, 0), open).Count);
        }
        Commands.Frames(20);
        Assert.False(main.mapMaker.Generating);
        // After 20 frames generation is over and the main object's last child has 38 children, one
        // per obstacle.
        Assert.Equal(16 * 12 / 5, main.transform.Cast<Transform>().Last().childCount);
    }

    [Fact]
    public void ARandomOpenTileKeepsToItsDistances()
    {
        for (int i = 0; i < 50; i++)
        {
            Vector3 tile = main.mapMaker.GetRandomOpenTile(new Vector3(5f, 0f, 5f), 4f, 2f);
            float distance = (tile - new Vector3(5f, 0f, 5f)).magnitude;
            MapMaker.Coord coord = main.mapMaker.PositionToCoord(tile);
            Assert.InRange(distance, 2f, 4f);
            Assert.True(main.grid.walkable[coord.x, coord.y]);
        }
        // A 90 to 100 range reaching past the map must still yield an open tile.
        Vector3 anyTile = main.mapMaker.GetRandomOpenTile(Vector3.zero, 100f, 90f);
        MapMaker.Coord anyCoord = main.mapMaker.PositionToCoord(anyTile);
        Assert.True(main.grid.walkable[anyCoord.x, anyCoord.y]);
    }

    [Fact]
    public void APathGoesRoundAnObstacle()
    {
        bool[,] open = new bool[3, 3];
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 3; y++)
                open[x, y] = !(x == 1 && y < 2);
        main.grid.walkable = open;
        Vector3[] path = main.grid.FindPath(Vector3.zero, new Vector3(2f, 0f, 0f));
        // With (1, 0) and (1, 1) blocked, the path climbs column 0, crosses row 2 and comes down;
        // the start is left out, the goal kept.
        Assert.Equal(new[] { new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 2f), new Vector3(1f, 0f, 2f), new Vector3(2f, 0f, 2f), new Vector3(2f, 0f, 1f), new Vector3(2f, 0f, 0f) }, path);
    }
}
