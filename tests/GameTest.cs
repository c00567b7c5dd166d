using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene from empty, with PlayerPrefs of its own, and fails when a script throws.
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    readonly StringWriter log = new StringWriter();
    protected Main main;
    protected PlayerAbilities abilities;
    protected Transform player;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
        Console.SetOut(log);
        Start();
    }

    // Starts the program again; PlayerPrefs stay.
    protected void Start()
    {
        Scene.Build();
        Commands.Frames(20);
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        abilities = main.playerAbilities;
        player = main.controller.transform;
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
            Assert.Equal("", Commands.Run(command));
    }

    // Plays with enemies that see nothing, for jobs that don't need them to.
    protected void PlayUnseen()
    {
        Run("click Play");
        Enemies().ForEach(e => e.GetComponent<FieldOfView>().viewRadius = -1f);
    }

    // Places an enemy three open tiles east of the player, looking at him.
    protected Enemy Face(Enemy enemy)
    {
        enemy.transform.position = BeforeObstacle(4);
        player.position = enemy.transform.position - new Vector3(3f, 0f, 0f);
        enemy.transform.eulerAngles = new Vector3(0f, 270f, 0f);
        enemy.GetComponent<FieldOfView>().viewRadius = 6f;
        return enemy;
    }

    protected bool Shown(string name)
    {
        return Scene.panels.Exists(p => p.name == name && p.activeInHierarchy) || Scene.buttons.Exists(b => b.gameObject.name == name && b.gameObject.activeInHierarchy);
    }

    protected List<Enemy> Enemies()
    {
        List<Enemy> enemies = new List<Enemy>();
        foreach (Transform enemy in main.spawner.transform)
            enemies.Add(enemy.GetComponent<Enemy>());
        return enemies;
    }

    // The last tile of a row of `length` open tiles that an obstacle ends on +x.
    protected Vector3 BeforeObstacle(int length)
    {
        bool[,] open = main.grid.walkable;
        for (int y = 0; y < open.GetLength(1); y++)
            for (int x = 0, run = 0; x + 1 < open.GetLength(0); x++)
            {
                run = open[x, y] ? run + 1 : 0;
                if (run >= length && !open[x + 1, y])
                    return new Vector3(x, 1f, y);
            }
        throw new InvalidOperationException("no such row");
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
