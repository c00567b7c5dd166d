/*
 * Runs the menu canvas and moves the camera between the menu view and play. Start restores the
 * dual-joystick mode and joystick side from PlayerPrefs and frames the whole map with blur. Play
 * zooms in to the player, while Pause and Died ease back to the blurred map view. The two camera
 * coroutines are started by name and each stops the other first, so only one drives the camera at
 * a time. isPaused is set by Pause and cleared by Play, RemoveProgression and a successful Quit.
 * It decides whether Play resumes or starts a level, and what Quit and the settings toggle do.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CanvasMainMenu : MonoBehaviour
{
    public string arcademodeDescription;
    public GameObject arcademodeBox;
    public GameObject storymodeBox;
    public Text descriptionBox;
    public Image playImage;
    public GameObject buttonOn;
    public GameObject buttonOff;
    public GameObject buttonAuto;
    public GameObject buttonLeft;
    public GameObject buttonRight;
    public GameObject settingsMenu;
    public GameObject scoreShower;
    public GameObject saveButton;
    public GameObject removeAdsButton;
    public Sprite playButtonIcon;
    public Sprite restartButtonIcon;
    public Sprite pauseButtonIcon;
    public Sprite normalButton;
    public Sprite pressedButton;
    public GameObject secondJoyStick;
    private Main main;
    public Text highscoreText;
    private GameObject gameCanvas;
    private Camera cam;

    private Transform player;

    public PlayerAbilities playerAbilities;
    public GameObject specialPick;
    public MapMaker mapMaker;
    private bool isPaused;
    public Transform joyStickParent;
    // Use this for initialization
    void Start ()
    {
        player = GameObject.FindWithTag("Player").transform;
        cam = Camera.main;
        gameCanvas = GameObject.FindWithTag("MainCanvas");
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        highscoreText.text = main.highscore.ToString();
        descriptionBox.text = arcademodeDescription;
        // DualState stores 0 for off, 1 for on and 2 for auto; any other value, or a missing key,
        // falls back to off. Each handler writes the key again, so restoring also re-saves the
        // same value.
        if (PlayerPrefs.HasKey("DualState"))
        {
            switch (PlayerPrefs.GetInt("DualState"))
            {
                case 0:
                    DualOff();
                    break;
                case 1:
                    DualOn();
                    break;
                case 2:
                    DualAuto();
                    break;
                default:
                    DualOff();
                    break;
            }
        }
        else
        {
            DualOff();
        }

        // joySide stores 0 for left and 1 for right; an unknown value or a missing key falls back
        // to left.
        if (PlayerPrefs.HasKey("joySide"))
        {
            switch (PlayerPrefs.GetInt("joySide"))
            {
                case 0:
                    JoyLeft();
                    break;
                case 1:
                    JoyRight();
                    break;
                default:
                    JoyLeft();
                    break;
            }
        }
        else
        {
            JoyLeft();
        }
        // Hides the in-game canvas and the pause-only elements so that only the main menu shows at
        // launch.
        settingsMenu.SetActive(false);
        saveButton.SetActive(false);
        gameCanvas.SetActive(false);
        scoreShower.SetActive(false);
        StartCoroutine("Startcam");
    }
	
    void Update()
    {
        // Checked every frame: while specials[1] is enabled the picker shows and main.isPlaying is
        // forced false each frame. Play therefore stays halted until that special is switched off,
        // and nothing here sets isPlaying back to true.
        if (playerAbilities.specials[1].enabled)
        {
            specialPick.SetActive(true);
            main.isPlaying = false;
        }
        else
        {
            specialPick.SetActive(false);
        }
    }

    IEnumerator Startcam()
    {
        yield return new WaitForSeconds(0.1f);
        // Places the camera over the grid centre: x is half the grid width minus 1.5, the height
        // is 11, and z is half the grid depth minus 5. For a 30 by 20 grid that gives (13.5, 11,
        // 5).
        cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2f - 1.5f, 11f, main.grid.gridWorldSize.y / 2f - 5f);
        // With xOffset 1 the view shifts right by vector3Offset.x. Otherwise it also subtracts the
        // map width in world units and adds back one tile; for example, offset 10, width 8 and
        // tile 1 give 10 - 8 + 1 = 3.
        if (mapMaker.xOffset == 1)
        {
            cam.transform.position += Vector3.right * mapMaker.vector3Offset.x;
        }
        else
        {
            cam.transform.position += Vector3.right * (mapMaker.vector3Offset.x - (mapMaker.currentMap.mapSize.x * mapMaker.tileSize) + mapMaker.tileSize);
        }
        // Half the grid depth plus 7.5, so a depth of 20 gives an orthographic half-height of
        // 17.5.
        cam.orthographicSize = main.grid.gridWorldSize.y / 2f + 7.5f;
        cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;
        cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations = 2;
    }

    /// <summary>
    /// Shows the menu after a death. The play button shows the play icon when a save exists (save
    /// == 1) and the restart icon otherwise. All in-game UI is hidden, and in the row holding
    /// saveButton every sibling is shown except saveButton itself, the reverse of Pause.
    /// </summary>
    public void Died()
    {
        StartCoroutine("camToMap");
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("save") == 1)
        {
            playImage.sprite = playButtonIcon;
        }
        else
        {
            playImage.sprite = restartButtonIcon;
        }
        gameCanvas.SetActive(false);
        settingsMenu.SetActive(false);
        scoreShower.SetActive(false);
        foreach (Transform child in gameCanvas.transform)
        {
            child.gameObject.SetActive(false);
        }
        specialPick.SetActive(false);
        foreach (Transform child in saveButton.transform.parent)
        {
            child.gameObject.SetActive(true);
        }
        saveButton.SetActive(false);
        highscoreText.text = main.highscore.ToString();
    }

    /// <summary>
    /// Eases the camera to the same framing Startcam uses. lerpPercent climbs toward 1 each frame,
    /// and the camera covers that fraction of the remaining gap. At 60 fps the step is 2/60 ≈
    /// 0.033, so lerpPercent runs 0.033, 0.066 and so on, reaching 0.5 after about 21 frames (0.35
    /// s). At that point the gap is snapped shut and the loop ends.
    /// </summary>
    IEnumerator camToMap()
    {
        // StopCoroutine with a string only stops coroutines that were started by the same string,
        // which is how camToPlayer is started.
        StopCoroutine("camToPlayer");
        float lerpPercent = 0f;
        // Blur is switched on at the start because camToPlayer turns it off when it arrives.
        cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = true;
        while (true)
        {
            lerpPercent = Mathf.Lerp(lerpPercent, 1f, Time.deltaTime * 2f);
            if (mapMaker.xOffset == 1)
            {
                cam.transform.position = Vector3.Lerp(cam.transform.position, 
                    new Vector3(main.grid.gridWorldSize.x / 2f - 1.5f, 11f, main.grid.gridWorldSize.y / 2f - 5f) + Vector3.right * mapMaker.vector3Offset.x, lerpPercent);
            }
            else
            {
                cam.transform.position = Vector3.Lerp(cam.transform.position,
                    new Vector3(main.grid.gridWorldSize.x / 2f - 1.5f, 11f, main.grid.gridWorldSize.y / 2f - 5f) + Vector3.right * (mapMaker.vector3Offset.x - (mapMaker.currentMap.mapSize.x * mapMaker.tileSize) + mapMaker.tileSize), lerpPercent);
            }
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, main.grid.gridWorldSize.y / 2f + 7.5f, lerpPercent);
            // Iterations is an int, so the eased value is rounded; the snap below sets exactly 2.
            cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations = Mathf.RoundToInt(Mathf.Lerp(
                cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations, 2, lerpPercent));
            if (lerpPercent >= .5f)
            {
                if (mapMaker.xOffset == 1)
                {
                    cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2f - 1.5f, 11f, main.grid.gridWorldSize.y / 2f - 5f) +
                    Vector3.right * mapMaker.vector3Offset.x;
                }
                else
                {
                    cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2f - 1.5f, 11f, main.grid.gridWorldSize.y / 2f - 5f) +
                    Vector3.right * (mapMaker.vector3Offset.x - (mapMaker.currentMap.mapSize.x * mapMaker.tileSize) + mapMaker.tileSize);
                }
                cam.orthographicSize = main.grid.gridWorldSize.y / 2f + 7.5f;
                cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations = 2;
                break;
            }
            yield return null;
        }
        
    }

    /// <summary>
    /// Zooms in on the player. Menu children are hidden at once; position, a size of 9 and a blur
    /// of 0 are then eased on the same schedule as camToMap and snapped at 0.5, after which blur is
    /// switched off. Controller.LateUpdate follows the player from then on while playing.
    /// </summary>
    IEnumerator camToPlayer()
    {
        StopCoroutine("camToMap");
        float lerpPercent = 0f;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        while (true)
        {
            lerpPercent = Mathf.Lerp(lerpPercent, 1f, Time.deltaTime * 2f);
            // Only x and z track the player, read afresh each frame so that a moving player is
            // followed; the height stays at 11.
            cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(player.position.x, 11f, player.position.z), lerpPercent);
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 9f, lerpPercent);
            cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations = Mathf.RoundToInt(Mathf.Lerp(
                cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations, 0, lerpPercent));
            if (lerpPercent >= .5f)
            {
                cam.transform.position = new Vector3(player.position.x, 11f, player.position.z);
                cam.orthographicSize = 9f;
                cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().iterations = 0;
                cam.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Opening hides the mode boxes, the description and the score. Closing restores the main-menu
    /// boxes when not paused, or only the score display when paused. The remove-ads button is
    /// hidden once ads are removed and is not shown again here.
    /// </summary>
    public void ToggleSettingsMenu()
    {
        if (!settingsMenu.activeInHierarchy)
        {
            settingsMenu.SetActive(true);
            if (main.adsRemoved)
            {
                removeAdsButton.SetActive(false);
            }
            arcademodeBox.SetActive(false);
            storymodeBox.SetActive(false);
            scoreShower.SetActive(false);
            descriptionBox.gameObject.SetActive(false);
        }
        else
        {
            settingsMenu.SetActive(false);
            if (!isPaused)
            {
                arcademodeBox.SetActive(true);
                storymodeBox.SetActive(true);
                descriptionBox.gameObject.SetActive(true);
            }
            else
            {
                scoreShower.SetActive(true);
            }
        }
    }

    /// <summary>
    /// All three dual-mode handlers highlight the chosen button, store the mode in
    /// playerAbilities.dualState and PlayerPrefs, and show the second joystick only for on and
    /// auto. Controller.Update aims with the right stick always in mode 1, and in mode 2 only while
    /// that stick is off centre.
    /// </summary>
    public void DualOn()
    {
        buttonOn.GetComponent<Image>().sprite = pressedButton;
        buttonOff.GetComponent<Image>().sprite = normalButton;
        buttonAuto.GetComponent<Image>().sprite = normalButton;

        playerAbilities.dualState = 1;
        PlayerPrefs.SetInt("DualState", 1);
        secondJoyStick.SetActive(true);
    }

    public void DualOff()
    {
        buttonOn.GetComponent<Image>().sprite = normalButton;
        buttonOff.GetComponent<Image>().sprite = pressedButton;
        buttonAuto.GetComponent<Image>().sprite = normalButton;

        playerAbilities.dualState = 0;
        PlayerPrefs.SetInt("DualState", 0);
        secondJoyStick.SetActive(false);
    }

    public void DualAuto()
    {
        buttonOn.GetComponent<Image>().sprite = normalButton;
        buttonOff.GetComponent<Image>().sprite = normalButton;
        buttonAuto.GetComponent<Image>().sprite = pressedButton;

        playerAbilities.dualState = 2;
        PlayerPrefs.SetInt("DualState", 2);
        secondJoyStick.SetActive(true);
    }

    public void JoyLeft()
    {
        buttonLeft.GetComponent<Image>().sprite = pressedButton;
        buttonRight.GetComponent<Image>().sprite = normalButton;

        PlayerPrefs.SetInt("joySide", 0);
        joyStickParent.localScale = Vector3.one;
        foreach (Transform child in joyStickParent)
        {
            child.localScale = Vector3.one * 2f;
        }
    }

    /// <summary>
    /// Mirrors the joystick group by flipping the parent's x scale to -1. The children get -2, so
    /// their net horizontal scale is (-1)(-2) = 2: their positions are mirrored but each stick
    /// keeps the same size and facing as in the left layout.
    /// </summary>
    public void JoyRight()
    {
        buttonLeft.GetComponent<Image>().sprite = normalButton;
        buttonRight.GetComponent<Image>().sprite = pressedButton;

        PlayerPrefs.SetInt("joySide", 1);
        joyStickParent.localScale = new Vector3(-1f, 1f, 1f);
        foreach (Transform child in joyStickParent)
        {
            child.localScale = new Vector3(-2f, 2f, 2f);
        }
    }

    /// <summary>
    /// Pauses without leaving the level. The camera returns to the map view, the menu children show
    /// with the pause icon, and in the saveButton row only saveButton stays visible. The mode boxes
    /// are hidden and the score display is shown.
    /// </summary>
    public void Pause()
    {
        StartCoroutine("camToMap");
        main.isPlaying = false;
        isPaused = true;
        gameCanvas.SetActive(false);
		playImage.sprite = pauseButtonIcon;
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
        foreach (Transform child in saveButton.transform.parent)
        {
            child.gameObject.SetActive(false);
        }
        saveButton.SetActive(true);
		settingsMenu.SetActive(false);
        arcademodeBox.SetActive(false);
        storymodeBox.SetActive(false);
        descriptionBox.gameObject.SetActive(false);
        scoreShower.SetActive(true);
    }

    /// <summary>
    /// Outside a pause this exits the application. While paused it saves and returns to the main
    /// menu only if the player is neither seen nor alerted; otherwise nothing happens and the game
    /// stays paused.
    /// </summary>
    public void Quit()
    {
        if (!isPaused)
        {
            Application.Quit();
        }
        else if (!main.playerSeen && !main.playerAlert)
        {
            main.Save();
            main.ToMainMenu();
            isPaused = false;
        }
    }

    public void RemoveProgression()
    {
        // The save flag is cleared before Died runs, so Died sees save 0 and shows the restart
        // icon.
        PlayerPrefs.SetInt("save", 0);
        main.mapMaker.StartGenerating(true);
        main.canvasMainMenu.Died();
        main.Reset();
        isPaused = false;
    }

	/// <summary>
	/// Resumes from a pause, or otherwise starts a new level; in both cases the camera zooms to the
	/// player, every game-canvas child is shown and this canvas's children are hidden.
	/// </summary>
	public void Play()
	{
        StartCoroutine("camToPlayer");
		main.isPlaying = true;
		main.inMenu = false;
        // isPaused must be read here, before it is cleared on the next line.
        if (!isPaused)
        {
            main.StartLevel();
        }
        isPaused = false;
		gameCanvas.SetActive(true);
		foreach(Transform child in gameCanvas.transform)
		{
			child.gameObject.SetActive(true);
		}
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}
}
