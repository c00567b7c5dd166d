/*
 * Checks the rules the jobs rest on by setting Main, spawner and ability state directly, then
 * driving the same commands a player would.
 */
using UnityEngine;
using Xunit;

// The rules and branches the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void SavingIsRefusedWhileSeenOrAlarmed()
    {
        PlayUnseen();
        Run("click Pause");
        // Save is tried once while seen and once during the alarm; neither may write the save flag
        // or leave the pause screen.
        main.playerSeen = true;
        Run("click Save");
        main.playerSeen = false;
        main.playerAlert = true;
        Run("click Save");
        Assert.True(Shown("Save"));
        Assert.Equal(0, PlayerPrefs.GetInt("save"));
    }

    [Fact]
    public void RecoverKeepsRandomPlacementOffForOneSpawn()
    {
        PlayUnseen();
        Run("click Pause", "click Save", "click Play");
        Vector3[] route = Enemies()[0].GetComponent<Unit>().targetLocations;
        // Recover makes only the next SpawnEnemys restore the saved routes; the spawn after it
        // builds a new route array.
        main.spawner.Recover();
        main.spawner.SpawnEnemys();
        Assert.Equal(route, Enemies()[0].GetComponent<Unit>().targetLocations);
        main.spawner.SpawnEnemys();
        Assert.NotSame(route, Enemies()[0].GetComponent<Unit>().targetLocations);
    }

    [Fact]
    public void WithThreeOthersOnThePopupOpensTheDeletePanel()
    {
        PlayUnseen();
        for (int i = 1; i < 4; i++)
            abilities.specials[i].enabled = true;
        abilities.SetIcons();
        // With specials 1 to 3 on, the drawn one is 0 as the asserts show; Use finds no free slot
        // and opens the delete panel, where Delete0 drops special 1.
        for (int i = 0; i < 60 && !Shown("SpecialShower"); i++)
            Run("item");
        Run("click Use");
        Assert.True(Shown("DeleteSpecials") && !Shown("SpecialShower"));
        Assert.False(main.isPlaying);
        Run("click Delete0");
        Assert.False(abilities.specials[1].enabled);
        Assert.True(abilities.specials[0].enabled && main.isPlaying && !Shown("DeleteSpecials"));
    }

    [Fact]
    public void StonesStopAtTen()
    {
        for (int i = 0; i < 11; i++)
            Run("stone");
        Assert.Equal("10", abilities.stoneCountBoard.text);
    }

    [Fact]
    public void ArmorTakesTwoHits()
    {
        PlayUnseen();
        abilities.EnableArmor();
        Face(Enemies()[0]);
        // Armor absorbs the first hit, leaving health 1 and turning itself off; the next hit
        // kills.
        Run("wait 1");
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal(1, main.controller.health);
        Assert.False(abilities.specials[2].enabled);
        Run("wait 1");
        Assert.False(player.gameObject.activeSelf);
    }

    [Fact]
    public void AnObstacleHidesThePlayer()
    {
        PlayUnseen();
        // The enemy goes two tiles east of the player's tile, with the obstacle between them,
        // still facing west from Face.
        Face(Enemies()[0]).transform.position = BeforeObstacle(1) + new Vector3(2f, 0f, 0f);
        player.position = BeforeObstacle(1);
        Run("wait 0.2");
        Assert.False(main.playerSeen);
    }
}
