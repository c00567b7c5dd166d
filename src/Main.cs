/*
 * Holds the game's shared flags and scene references, counts seconds survived while playing and
 * not dead, and keeps the highscore in PlayerPrefs. StartLevel clears the run's flags and resets
 * the player before the spawner recovers and spawns enemies. Save, ToMainMenu and the death path
 * pass the work on to the abilities, spawner and menu.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    public bool isPlaying;
    public bool dead;
    public bool playerSeen;
    public bool playerAlert;
    public bool inMenu = true;
    public int highscore;
    public bool adsRemoved;
    public Grid grid;
    public MapMaker mapMaker;
    public CanvasMainMenu canvasMainMenu;
    public PlayerAbilities playerAbilities;
    public Controller controller;
    public Spawner spawner;
    float secondsSurvived;

    void Awake()
    {
        // Read in Awake, so it is set before any Start runs; with no stored key it is 0.
        highscore = PlayerPrefs.GetInt("highscore");
    }

    void Start()
    {
        // Passing false rebuilds the kept map and draws a fresh seed only when none is stored yet.
        mapMaker.StartGenerating(false);
    }

    void Update()
    {
        if (isPlaying && !dead)
        {
            secondsSurvived += Time.deltaTime;
        }
    }

    public void StartLevel()
    {
        Reset();
        spawner.Recover();
        spawner.SpawnEnemys();
    }

    public void Reset()
    {
        dead = false;
        playerSeen = false;
        playerAlert = false;
        secondsSurvived = 0f;
        controller.gameObject.SetActive(true);
        controller.Reset();
    }

    public void Save()
    {
        PlayerPrefs.SetInt("save", 1);
        playerAbilities.Save();
        spawner.Save();
    }

    public void ToMainMenu()
    {
        isPlaying = false;
        inMenu = true;
        canvasMainMenu.Died();
    }

    void Died()
    {
        dead = true;
        isPlaying = false;
        inMenu = true;
        PlayerPrefs.SetInt("save", 0);
        // Seconds are truncated, so a run of 12.9 seconds counts as 12 against the highscore.
        if ((int)secondsSurvived > highscore)
        {
            highscore = (int)secondsSurvived;
            PlayerPrefs.SetInt("highscore", highscore);
        }
        canvasMainMenu.Died();
    }
}
