/*
 * Plays the game through the GameTest base, which builds the scene from empty with a fresh
 * PlayerPrefs file for each test and fails when console output mentions an exception. Each test
 * clicks, moves the sticks and waits through command strings that must each return an empty
 * string, then reads Main, PlayerAbilities, the enemies' Unit data and which panels show. Calling
 * Start mid-test rebuilds the scene while PlayerPrefs stay, which is how the tests check what
 * survives a restart. PlayUnseen and Face decide which enemies can see the player.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// One test a job of shared/JOBS.md, driven as a player would.
public class JobTests : GameTest
{
    [Fact]
    public void StartsOnTheMainMenu()
    {
        // The highscore is written before Start rebuilds the scene, so the menu's 7 can only come
        // from what the rebuilt menu reads at startup.
        PlayerPrefs.SetInt("highscore", 7);
        Start();
        Assert.True(Shown("Play") && Shown("Settings") && Shown("Quit") && Shown("ArcadeBox") && Shown("StoryBox") && Shown("Description"));
        Assert.False(Shown("GameCanvas") || Shown("Save"));
        Assert.Equal("7", main.canvasMainMenu.highscoreText.text);
        Assert.Equal(new Vector3(6.5f, 11f, 1f), Camera.main.transform.position);
        Assert.True(Camera.main.GetComponent<Blur>().enabled);
        Assert.Equal(new Vector3(16f, 12f, 0f), (Vector3)main.grid.gridWorldSize);
    }

    [Fact]
    public void PlayMovesTheCameraToThePlayerAndStartsTheEnemies()
    {
        Run("click Play");
        // The player is sent far off after Play, so a camera x near -40 after 0.6 s shows the
        // camera follows him.
        player.position = new Vector3(-40f, 1f, -40f);
        Run("wait 0.6");
        Assert.True(Shown("Pause") && !Shown("Play") && !Shown("RightJoystick"));
        Assert.Equal(-40f, Camera.main.transform.position.x, 1);
        Assert.False(Camera.main.GetComponent<Blur>().enabled);
        foreach (Enemy enemy in Enemies())
        {
            MapMaker.Coord tile = main.mapMaker.PositionToCoord(enemy.transform.position);
            Assert.True(main.grid.walkable[tile.x, tile.y]);
            Assert.InRange(enemy.GetComponent<Unit>().targetLocations.Length, 3, 4);
        }
        // 0.6 s after Play only the first enemy walks at speed 2; a second later all three do, so
        // the other two start late.
        Assert.Equal(new[] { 2f, 0f, 0f }, Enemies().ConvertAll(e => e.GetComponent<Unit>().speed));
        Run("wait 1");
        Assert.Equal(new[] { 2f, 2f, 2f }, Enemies().ConvertAll(e => e.GetComponent<Unit>().speed));
    }

    [Fact]
    public void TheJoystickWalksThePlayer()
    {
        PlayUnseen();
        player.position = new Vector3(0f, 1f, -2f);
        Run("move 80 0", "wait 1");
        // One second of full right stick from x = 0 ends near x = 6, checked to whole units, so
        // the walk covers about six units a second.
        Assert.Equal(6f, player.position.x, 0);
        Assert.Equal(90f, player.eulerAngles.y);
        Assert.Equal(player.position.x, Camera.main.transform.position.x, 1);
        Assert.True(abilities.isWalking);
        Assert.Equal(6f, abilities.hearRange, 0);
        Assert.Contains(main.controller.soundVisualizer.transform.Cast<Transform>(), ring => ring.localScale.x > 0f);
        Run("move 0 0");
        // The position is read right after the stick is released and must not change over 0.2 s,
        // so the player stops without gliding.
        Vector3 stop = player.position;
        Run("wait 0.2");
        Assert.Equal(stop, player.position);
        Assert.False(abilities.isWalking);
    }

    [Fact]
    public void TheSecondStickTurnsTheLook()
    {
        Run("click Settings", "click DualOn", "click Settings");
        PlayUnseen();
        Assert.True(Shown("RightJoystick"));
        // Pulling the look stick down turns the look to yaw 180, and the player's view cone
        // follows through angleOffset.
        Run("look 0 -80", "wait 0.5");
        Assert.Equal(180f, main.controller.lookRot.eulerAngles.y, 0);
        Assert.Equal(180f, player.GetComponent<FieldOfView>().angleOffset, 0);
        Assert.Equal(1f, main.controller.aimIK.lookWeight);
        // With DualAuto and the look stick released, the view goes with the walk: moving east sets
        // angleOffset to 90 and the aim weight to 0.
        Run("click Pause", "click Settings", "click DualAuto", "click Play", "look 0 0", "move 80 0", "wait 0.5");
        Assert.Equal(0f, main.controller.aimIK.lookWeight);
        Assert.Equal(90f, player.GetComponent<FieldOfView>().angleOffset, 0);
        Run("click Pause", "click Settings", "click DualOff", "click Play");
        Assert.False(Shown("RightJoystick"));
    }

    [Fact]
    public void TheJoystickSideAndTheDualStateAreKept()
    {
        // Start rebuilds the scene but keeps PlayerPrefs, so the mirrored stick (x scale -1) and
        // dualState 1 must come back from them.
        Run("click Settings", "click JoyRight", "click DualOn");
        Start();
        Assert.Equal(new Vector3(-1f, 1f, 1f), main.canvasMainMenu.joyStickParent.localScale);
        Assert.Equal(1, abilities.dualState);
        Run("click Settings", "click JoyLeft");
        Assert.Equal(Vector3.one, main.canvasMainMenu.joyStickParent.localScale);
    }

    [Fact]
    public void SettingsOpensAndClosesOverWhatWasThere()
    {
        Run("click Settings");
        Assert.True(Shown("SettingsMenu") && Shown("RemoveAds") && !Shown("ArcadeBox") && !Shown("Description"));
        Run("click Settings");
        Assert.True(!Shown("SettingsMenu") && Shown("ArcadeBox") && Shown("StoryBox") && Shown("Description"));
        PlayUnseen();
        // Opened and closed from the pause screen, Settings must return to that screen, with the
        // score and without the main menu's boxes.
        Run("click Pause", "click Settings", "click Settings");
        Assert.True(Shown("ScoreShower") && !Shown("ArcadeBox"));
    }

    [Fact]
    public void PauseStopsPlayAndPlayResumesIt()
    {
        PlayUnseen();
        Run("wait 2", "click Pause", "wait 1");
        Assert.False(main.isPlaying);
        Assert.True(Shown("Save") && Shown("ScoreShower") && !Shown("Quit") && !Shown("GameCanvas"));
        Assert.Equal(new Vector3(6.5f, 11f, 1f), Camera.main.transform.position);
        Vector3[] route = Enemies()[0].GetComponent<Unit>().targetLocations;
        Run("click Play");
        Assert.True(main.isPlaying && Shown("Pause"));
        // Assert.Same demands the very same route array, so resuming keeps the enemies' routes
        // instead of spawning anew.
        Assert.Same(route, Enemies()[0].GetComponent<Unit>().targetLocations);
    }

    [Fact]
    public void SaveKeepsTheGameForContinue()
    {
        PlayUnseen();
        // The stone is taken before saving so that a stoneCount of 1 after the restart shows the
        // save holds it.
        Run("stone", "wait 2", "click Pause", "click Save");
        Assert.Equal(1, PlayerPrefs.GetInt("save"));
        Assert.True(Shown("Quit") && Shown("ArcadeBox") && !Shown("Save"));
        Assert.Equal("PlayIcon", main.canvasMainMenu.playImage.sprite.name);
        Vector3 position = Enemies()[2].transform.position;
        Vector3[] route = Enemies()[2].GetComponent<Unit>().targetLocations;
        bool[,] map = main.grid.walkable;
        // Enemy 2's spot and route and the map are taken before the rebuild and compared by value
        // afterwards.
        Start();
        Assert.Equal(map, main.grid.walkable);
        Run("click Play");
        Assert.Equal(position, Enemies()[2].transform.position);
        Assert.Equal(route, Enemies()[2].GetComponent<Unit>().targetLocations);
        Assert.Equal(1, abilities.stoneCount);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Run("click Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void RemoveDropsTheSaveAndMakesANewMap()
    {
        PlayUnseen();
        Run("stone", "move 80 0", "wait 0.5", "move 0 0", "click Pause", "click Save");
        int seed = main.mapMaker.currentMap.seed;
        // Remove must clear the save flag and start a map with a new seed at once, while
        // generation is still running.
        Run("click Settings", "click Remove");
        Assert.Equal(0, PlayerPrefs.GetInt("save"));
        Assert.NotEqual(seed, main.mapMaker.currentMap.seed);
        Assert.True(main.mapMaker.Generating);
        main.controller.soundVisualizer.Footstep(5f, 1.5f, false);
        Run("wait 0.1");
        Assert.All(main.controller.soundVisualizer.transform.Cast<Transform>(), ring => Assert.Equal(Vector3.zero, ring.localScale));
        Assert.Equal("RestartIcon", main.canvasMainMenu.playImage.sprite.name);
        Assert.Equal(new Vector3(0f, 1f, 0f), player.position);
        Assert.Equal(0, abilities.stoneCount);
    }

    [Fact]
    public void EnemiesPatrolTheirRoutesAndStandStillWhenPaused()
    {
        PlayUnseen();
        Unit unit = Enemies()[0].GetComponent<Unit>();
        MapMaker.Coord tile = main.mapMaker.PositionToCoord(unit.transform.position);
        // Point 0 is the enemy's own spot one unit lower, at tile height, and point 1 the second
        // key Grid.Search gives from its tile, a route short enough to loop within the waits.
        Vector3 next = main.mapMaker.CoordToPosition(Grid.Search(tile, main.grid.walkable).Keys.ElementAt(1).x, Grid.Search(tile, main.grid.walkable).Keys.ElementAt(1).y);
        unit.targetLocations = new[] { unit.transform.position - Vector3.up, next };
        Run("wait 0.8");
        // After 0.8 s the enemy heads for point 1, and 0.5 s later it has wrapped round to index
        // 0.
        Assert.Equal(1, unit.targetLocationIndex);
        Run("wait 0.5");
        Assert.Equal(0, unit.targetLocationIndex);
        Assert.True(Enemies()[0].anim.GetFloat("Speed") > 0f);
        Run("click Pause");
        Vector3 position = unit.transform.position;
        Run("wait 1");
        Assert.Equal(position, unit.transform.position);
    }

    [Fact]
    public void AnEnemyHearsThePlayerWalkAndTurnsToHim()
    {
        PlayUnseen();
        Run("wait 2");
        Unit unit = Enemies()[0].GetComponent<Unit>();
        player.position = new Vector3(0f, 1f, -3f);
        // The enemy stands two units west of the player on his row; a still player is not heard,
        // so it keeps speed 2.
        unit.transform.position = new Vector3(-2f, 1f, -3f);
        Run("wait 0.2");
        Assert.Equal(2f, unit.speed);
        Run("move 0 -80", "wait 0.3");
        Assert.True(unit.heardSth);
        Assert.Equal(0f, unit.speed);
        // Within 0.3 s of the player's first steps the enemy stops and faces him, checked to whole
        // degrees; 2.1 s after he stops it walks on.
        Assert.Equal(0f, Vector3.Angle(unit.transform.forward, player.position - unit.transform.position), 0);
        Run("move 0 0", "wait 2.1");
        Assert.False(unit.heardSth);
        Assert.Equal(2f, unit.speed);
    }

    [Fact]
    public void ASeenPlayerIsShotAndChasedUntilTheAlarm()
    {
        Run("click Play");
        abilities.invincable = true;
        Face(Enemies()[0]);
        Run("wait 0.4");
        Assert.True(main.playerSeen);
        Assert.True(main.controller.health < 1);
        Assert.Equal(new[] { 4f, 4f, 4f }, Enemies().ConvertAll(e => e.GetComponent<Unit>().speed));
        // Moving the player far away ends the sighting; 3.2 s later the alarm is on, and 1.5 s
        // after that all enemies are back at speed 2.
        player.position = new Vector3(-40f, 1f, -40f);
        Run("wait 3.2");
        Assert.True(main.playerAlert);
        Assert.False(main.playerSeen);
        Run("wait 1.5");
        Assert.Equal(new[] { 2f, 2f, 2f }, Enemies().ConvertAll(e => e.GetComponent<Unit>().speed));
    }

    [Fact]
    public void AHitKillsThePlayerAndTheMenuKeepsTheBest()
    {
        PlayUnseen();
        Run("wait 2");
        // PlayUnseen blinds every enemy, but Face gives enemy 0 a view radius of 6 again, so only
        // it can shoot.
        Face(Enemies()[0]);
        Run("wait 0.5");
        Assert.False(player.gameObject.activeSelf);
        Assert.False(Shown("Play"));
        Run("wait 1");
        Assert.True(Shown("Play") && !Shown("GameCanvas"));
        Assert.Equal("RestartIcon", main.canvasMainMenu.playImage.sprite.name);
        // This round's score, 3, becomes the best and is both shown and written to PlayerPrefs.
        Assert.Equal("3", main.canvasMainMenu.highscoreText.text);
        Assert.Equal(3, PlayerPrefs.GetInt("highscore"));
        Run("click Play");
        Assert.True(player.gameObject.activeSelf);
    }

    [Fact]
    public void ASpecialItemOffersASpecialToUse()
    {
        PlayUnseen();
        Run("item");
        Assert.True(Shown("SpecialShower") && !Shown("Pause"));
        Assert.False(main.isPlaying);
        int drawn = Array.FindIndex(abilities.specials, s => s.name == abilities.SpecialShowerHeader.text);
        Assert.Equal(abilities.specials[drawn].description, abilities.SpecialShowerDescription.text);
        Run("click Use");
        Assert.True(abilities.specials[drawn].enabled && Shown("Pause"));
        // Play resumes after Use except for special 1, the pick special, which keeps play stopped
        // until a choice is made.
        Assert.Equal(drawn != 1, main.isPlaying);
        Assert.Same(abilities.specials[drawn].icon, abilities.buttons[0].GetComponent<Image>().sprite);
        Run("click Special0", "click Trash");
        Assert.False(abilities.specials[drawn].enabled || Shown("SpecialShower"));
        Assert.True(main.isPlaying);
    }

    [Fact]
    public void ThePickSpecialWaitsForAChoice()
    {
        PlayUnseen();
        // Each pass turns special 1 on again, so the pick works repeatedly and each button enables
        // its own special.
        foreach ((string button, int special) in new[] { ("FutureSight", 0), ("Armor", 2), ("Mute", 3) })
        {
            abilities.specials[1].enabled = true;
            Run("wait 0.1");
            Assert.True(Shown("SpecialPick"));
            Assert.False(main.isPlaying);
            Run("click " + button);
            Assert.True(abilities.specials[special].enabled && !abilities.specials[1].enabled && main.isPlaying && !Shown("SpecialPick"));
        }
    }

    [Fact]
    public void FutureSightRunsTheArrowsAheadAndMuteQuartersTheHearing()
    {
        PlayUnseen();
        abilities.specials[0].enabled = true;
        abilities.specials[3].enabled = true;
        player.position = new Vector3(0f, 1f, -3f);
        Run("move 0 -80", "wait 2");
        Assert.Contains(Enemies(), e => e.GetComponent<Unit>().arrow.position != e.transform.position && e.GetComponent<Unit>().arrow.GetComponent<TrailRenderer>().time == 1f);
        // Mute cuts the walking hearing range of 6 to a quarter, 1.5.
        Assert.Equal(1.5f, abilities.hearRange, 1);
        main.playerSeen = true;
        Run("wait 0.1");
        Assert.All(Enemies(), e => Assert.Equal(e.transform.position, e.GetComponent<Unit>().arrow.position));
    }

    [Fact]
    public void AThrownStoneLuresTheEnemies()
    {
        PlayUnseen();
        Run("wait 2");
        // The player stands on an open tile with an obstacle just east, and enemy 0 goes 3 to 5
        // units away, one unit above an open tile.
        player.position = BeforeObstacle(1);
        Unit unit = Enemies()[0].GetComponent<Unit>();
        unit.transform.position = main.mapMaker.GetRandomOpenTile(player.position, 5f, 3f) + Vector3.up;
        Run("stone");
        Assert.True(Shown("StoneImage"));
        Assert.Equal("1", abilities.stoneCountBoard.text);
        Run("mouse 1200 277", "drag 1200 360");
        Assert.Equal(0.5f, abilities.dots.localScale.y, 2);
        Assert.Equal(player.position.x + 0.25f, abilities.dots.position.x, 2);
        Run("release", "wait 0.2");
        Assert.Equal("0", abilities.stoneCountBoard.text);
        Assert.Equal(4f, unit.speed);
        // Up to 300 steps of 0.02 s, 6 s in all, are allowed for the lured enemy to reach the
        // player's exact spot.
        for (int i = 0; i < 300 && unit.transform.position != player.position; i++)
            Run("wait 0.02");
        Assert.Equal(player.position, unit.transform.position);
        Run("stone", "touch 1200 277", "touchmove 1200 360", "touchend");
        Assert.Equal(0, abilities.stoneCount);
        Screen.height = 960;
        Run("stone", "touch 1200 369", "touchend");
        Assert.Equal(0, abilities.stoneCount);
    }

    [Fact]
    public void TheAnimatorGetsAimIKsGoals()
    {
        PlayUnseen();
        Run("move 0 80", "wait 0.5");
        Animator anim = main.controller.anim;
        Assert.Equal(main.controller.aimIK.aimPos.position, anim.ikPosition);
        Assert.Equal(main.controller.aimIK.lookObj.position, anim.lookAtPosition);
        Assert.Equal(AvatarIKGoal.RightHand, anim.goal);
        Assert.Equal(1f, anim.ikPositionWeight);
    }

    [Fact]
    public void StopCosAndStartCosStopAndRestartTheFootsteps()
    {
        PlayUnseen();
        player.position = new Vector3(0f, 1f, -3f);
        main.controller.StopCos();
        Run("move 0 -80", "wait 1");
        Assert.All(main.controller.soundVisualizer.transform.Cast<Transform>(), ring => Assert.Equal(Vector3.zero, ring.localScale));
        Assert.Equal(0f, main.controller.anim.GetFloat("Speed"));
        // StartCos brings footsteps back: rings grow and Speed reads about 6, the same as the
        // joystick walk speed.
        main.controller.StartCos();
        Run("wait 1");
        Assert.Contains(main.controller.soundVisualizer.transform.Cast<Transform>(), ring => ring.localScale.x > 0f);
        Assert.Equal(6f, main.controller.anim.GetFloat("Speed"), 0);
    }
}
