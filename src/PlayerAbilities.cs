/*
 * Drives the player's stone throwing and a set of collectible specials with their UI. Update turns
 * a press near the stone icon into an Aim coroutine that draws a dotted guide line and throws a
 * stone when aiming ends, and it applies the ongoing effects of specials 0, 2 and 3 every frame.
 * StartSpecial draws a disabled special by weighted chance and opens the shower panel with play
 * paused through main.isPlaying; its use button enables the special and either resumes play or
 * opens the delete panel, where TrashButton discards one. SetIcons keeps the button slots in step
 * with the enabled flags, and Save and Recover keep flags and stone count in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerAbilities : MonoBehaviour
{

    //Player view
    public float playerViewRadius;
    [Range(0, 360)]
    public float playerViewAngle;

    //Player Hear
    [HideInInspector]
    public float hearRange;
    /// <summary>
    /// Effective hearing range, rewritten every frame by Update from the value captured in Start,
    /// so during play it is a quarter of the inspector value while specials[3] is enabled.
    /// </summary>
    public float adjHearRange;
    float beginHearRange;
    public bool isWalking;


    /// <summary>
    /// Value type: copies made by foreach or assignment don't affect the array, so state changes
    /// must go through specials[index].
    /// </summary>
    [System.Serializable]
    public struct Special
    {

        public string name;
        public bool enabled;
        [Range(0, 1)]
        public float chance;
        public Sprite icon;
        /// <summary>
        /// Slot in buttons currently showing this special, or null when it has none; SetIcons
        /// relies on it to know which slot to clear.
        /// </summary>
        public GameObject attachedButton;
        public Vector2 iconSize;
        public string description;

        public Special(bool _enabled, float _chance, string _name, Sprite _icon, GameObject _attachedButton, Vector2 _iconSize, string _description)
        {
            enabled = _enabled;
            chance = _chance;
            name = _name;
            icon = _icon;
            attachedButton = _attachedButton;
            iconSize = _iconSize;
            description = _description;
        }
        public void Enable() { enabled = true; }
    }
    public Special[] specials;
    public GameObject[] buttons;
    public GameObject[] deleteButtons;

    /// <summary>
    /// At 1 or 2 Update shows the right joystick, at 0 it hides it, and other values leave it as it
    /// was.
    /// </summary>
    public int dualState;
    public bool invincable;

    Main main;

    //References
    public Transform joystickLeft;
    public Transform joystickRight;

    public Text stoneCountBoard;
    public RectTransform stoneImage;
    public int stoneCount;
    bool leftSet;
    bool rightSet;

    public float throwWaitTime;
    float throwCurrentTime;
    bool throwWait;

    bool aiming;
    public Transform dots;

    public Transform throwableStone;

    bool cancelAiming;
    int touchIndex;

    //SHOWER
    [Header("Special Shower")]
    public GameObject GameUI;

    public GameObject SpecialShowerParent;
    public Image SpecialShowerIcon;
    public Text SpecialShowerHeader;
    public Text SpecialShowerDescription;
    public Button SpecialShowerUseButton;
    public GameObject deleteSpecials;

    void Start()
    {
        // Captured once so the per-frame quartering in Update always starts from the inspector
        // value instead of compounding.
        beginHearRange = adjHearRange;
        joystickLeft.gameObject.SetActive (true);
        // Needs an object tagged "Main" with a Main component when Start runs; main is used to
        // pause and resume play.
        main = GameObject.FindWithTag ("Main").GetComponent<Main> ();
        SpecialShowerParent.SetActive(false);
    }

    public void Save()
    {
        for (int i = 0; i < specials.Length; i++)         {
            // Keys are "special0", "special1" and so on by array index, the same keys Recover
            // reads.
            PlayerPrefs.SetInt ("special" + i, specials[i].enabled ? 1 : 0);
        }
        PlayerPrefs.SetInt ("stoneCount", stoneCount);
    }

    public void Recover()
    {
        // Nothing is restored unless a "save" key holds 1, so otherwise the current values stay.
        if (PlayerPrefs.HasKey ("save")) {
            if (PlayerPrefs.GetInt ("save") == 1) {
                for (int i = 0; i < specials.Length; i++) {
                    specials [i].enabled = PlayerPrefs.GetInt ("special" + i) == 1;
                }
                stoneCount = PlayerPrefs.GetInt ("stoneCount");

                stoneCountBoard.text = stoneCount.ToString ();
            }
        }
    }

    public void Reset()
    {
        for (int i = 0; i < specials.Length; i++)
           specials [i].enabled = false;
        dots.localScale = Vector3.zero;
        aiming = false;
        stoneImage.anchoredPosition = new Vector2 (1202, 315);
        stoneCount = 0;
        stoneCountBoard.text = stoneCount.ToString ();
        SpecialShowerParent.SetActive (false);
        // Recover runs after everything is cleared, so without a save the player starts with no
        // specials and no stones; SetIcons then syncs the button slots.
        Recover ();
        SetIcons ();
    }

    public void StartSpecial()
    {
        float pickIndex = Random.Range (0f, 100f);
        float lastIndex = 0;
        int specialsIndex = 0;
        while (true)
        {
            // A disabled special wins when pickIndex lies within its band [lastIndex, lastIndex +
            // chance*100], and each disabled special passed over pushes lastIndex up by its band,
            // so enabled ones take no share. With disabled chances 0.2 and 0.3 and a roll of 35:
            // index 0 covers 0–20 and misses, lastIndex becomes 20 and the roll moves to 36; index
            // 1 covers 20–50 and is shown.
            if (pickIndex >= lastIndex && pickIndex <= specials[specialsIndex].chance * 100 + lastIndex && specials[specialsIndex].enabled == false)
            {
                ShowSpecialShower (specialsIndex);
                break;
            }
            else if (specials[specialsIndex].enabled == false) { lastIndex += specials[specialsIndex].chance * 100; }
            if (lastIndex > 1)
                pickIndex += 1;


            int specialsEnabledCurrent = 0;
            for (int i = 0; i < specials.Length; i++) { if (specials [i].enabled == true) { specialsEnabledCurrent++; } }
            // Stops without a pick once at most one special is still disabled; this is tested
            // after the current index, so when entered in that state only special 0 can be shown.
            if (specialsEnabledCurrent >= (specials.Length - 1)) { break; }

            specialsIndex += 1;
            if (specialsIndex == specials.Length)
                specialsIndex = 0;
        }
    }

    int activeShowerSpecial;
    void ShowSpecialShower(int i)
    {
        // Disabled first so the count below covers only the other specials, and so a special
        // reopened from its own slot button stays inactive until use is pressed again.
        specials [i].enabled = false;
        int _numberOfEnabledSpecials = 0;
        foreach (Special s in specials)
            if (s.enabled == true) { _numberOfEnabledSpecials +=1; }
        Debug.Log ("Special Shower special index: " + i);
        // Play stays paused until the use button resumes it, or until TrashButton when the delete
        // panel is opened.
        main.isPlaying = false;

        activeShowerSpecial = i;
        // Recentres both joystick knobs so neither keeps its last offset while the game UI is
        // hidden.
        joystickLeft.GetChild (0).localPosition = Vector3.zero;
        joystickRight.GetChild (0).localPosition = Vector3.zero;
        foreach (Transform t in GameUI.transform)
            t.gameObject.SetActive (false);
        SpecialShowerParent.SetActive (true);
        SpecialShowerIcon.sprite = specials [i].icon;
        SpecialShowerIcon.GetComponent<RectTransform> ().sizeDelta = specials [i].iconSize * 2;
        SpecialShowerHeader.text = specials [i].name;
        SpecialShowerDescription.text = specials [i].description;
        Debug.Log (_numberOfEnabledSpecials);
        // Clearing first keeps one handler per opening, so a press enables only the special shown
        // now.
        SpecialShowerUseButton.onClick.RemoveAllListeners ();
        SpecialShowerUseButton.onClick.AddListener (() => {
            specials [i].Enable ();
            // The count was taken when the panel opened. With fewer than 3 other specials enabled
            // play resumes; otherwise the delete panel opens with play still paused.
            if (_numberOfEnabledSpecials < 3) {
                main.isPlaying = true;
                foreach (Transform t in GameUI.transform)
                    t.gameObject.SetActive (true);
                SpecialShowerParent.SetActive (false);
                deleteSpecials.SetActive (false);
                SetIcons ();
            } else {
                SpecialShowerParent.SetActive (false);
                deleteSpecials.SetActive (true);
            }
        });
    }

    public void TrashButton()
    {
        // activeShowerSpecial is the special last shown in the shower or set by a delete button's
        // handler; disabling it lets SetIcons free its slot.
        specials [activeShowerSpecial].enabled = false;
        main.isPlaying = true;
        foreach (Transform t in GameUI.transform)
            t.gameObject.SetActive (true);
        SpecialShowerParent.SetActive (false);
        deleteSpecials.SetActive (false);
        SetIcons ();
    }


    //SHOWER END 

    void Update()
    {
        //THROW STONE
        if (stoneCount > 0 && !aiming) {
            // Icon and pointer share a 1280x720 reference space: pixels are scaled by
            // 1280/Screen.width and 720/Screen.height. On a 1920x1080 screen a click at (1800,
            // 416) maps to (1200, 277.3), within the 50-unit radius.
            stoneImage.anchoredPosition = new Vector2 (1200, 277);
            stoneImage.gameObject.SetActive (true);
            var droppedPos = new Vector2 (Input.mousePosition.x /Screen.width * 1280, Input.mousePosition.y /Screen.height * 720);
            if ((droppedPos - stoneImage.anchoredPosition).magnitude < 50 && Input.GetMouseButtonDown(0)) {
                aiming = true;
                // Index -1 marks mouse aiming.
                StartCoroutine (Aim (-1, false));
            }
            for (var i = 0; i < Input.touchCount; i++) {
                // Only a touch that begins this frame inside the radius starts aiming, and its
                // index is handed to Aim for tracking.
                if ((new Vector2 (Input.touches [i].position.x / Screen.width * 1280, Input.touches [i].position.y / Screen.height * 720) - stoneImage.anchoredPosition).magnitude < 50 && aiming == false && Input.touches[i].phase == TouchPhase.Began && !aiming) {
                    aiming = true;
                    StartCoroutine (Aim (i, true));
                    break;
                } else
                if (aiming) { break; }
            }
        } else
            stoneImage.gameObject.SetActive (false);
        // For mouse aiming touchIndex is -1, which the uint cast turns into 4294967295, so this
        // test is false and only releasing the button ends the Aim loop; for touch, the tracked
        // finger lifting sets cancelAiming.
        if (Input.touches.Length > (uint)touchIndex && aiming && Input.touches [touchIndex].phase == TouchPhase.Ended) {
            cancelAiming = true;
        }
        if (!aiming) { dots.localScale = Vector3.zero; }

        //END THROW STONE

        if (main.playerSeen == true) {
            // While main reports the player seen, specials[0] is switched off every frame and
            // SetIcons frees its slot.
            specials [0].enabled = false;
            SetIcons ();
        }

        if (dualState == 1 || dualState == 2)
            joystickRight.gameObject.SetActive (true);
        if (dualState == 0)
            joystickRight.gameObject.SetActive (false);

        // While specials[2] is enabled, health that drops to exactly 1 is put back to 3 on the
        // next Update.
        if (specials [2].enabled && this.GetComponent<Controller> ().health == 1) {
            this.GetComponent<Controller> ().health = 3;
        }
        // specials[3] quarters the hearing range, e.g. 8 becomes 2; disabling it restores the
        // start value.
        adjHearRange = specials [3].enabled ? beginHearRange / 4 : beginHearRange;
    }


    IEnumerator Aim(int _touchIndex, bool withTouch)
    {
        // Stored for Update, which watches this touch's end phase to cancel.
        touchIndex = _touchIndex;
        Debug.Log ("aiming");
        aiming = true;

        Vector3 throwDir = Vector3.zero;

        // Runs while the mouse is held or any touch remains, ending early on cancelAiming; either
        // way the stone is thrown below.
        while (Input.GetMouseButton (0) || Input.touchCount > 0) {
            if (cancelAiming)
                break;
            if (!withTouch) {
                Ray camRay = Camera.main.ScreenPointToRay (Input.mousePosition);
                stoneImage.anchoredPosition = new Vector2 (Input.mousePosition.x / Screen.width * 1280, Input.mousePosition.y / Screen.height * 720);
                RaycastHit camHit;
                if (Physics.Raycast (camRay, out camHit)) {
                    Vector3 newPoint = camHit.point;
                    throwDir = (newPoint - this.transform.position).normalized;
                    // The height component is zeroed so the throw stays horizontal.
                    throwDir = new Vector3 (throwDir.x, 0, throwDir.z);
                }
            }

            if (withTouch) {

                Ray camRay = Camera.main.ScreenPointToRay (Input.touches [touchIndex].position);            
                // Touch input sets the icon's position directly in screen pixels, unlike the mouse
                // branch's reference-space anchoredPosition.
                stoneImage.transform.position = Input.touches [touchIndex].position;
                RaycastHit camHit;
                if (Physics.Raycast (camRay, out camHit)) {
                    Vector3 newPoint = camHit.point;
                    throwDir = (newPoint - this.transform.position).normalized;
                    throwDir = new Vector3 (throwDir.x, 0, throwDir.z);
                }
            }
            // A second ray from the player along the throw direction measures how far the guide
            // line reaches.
            Ray ray = new Ray (this.transform.position, throwDir);
            Quaternion targetDirection = Quaternion.LookRotation(throwDir);
            RaycastHit hit;
            if (Physics.Raycast (ray, out hit)) {
                // The guide is stretched to the hit distance with its texture tiled 3 times per
                // unit, e.g. a 4-unit ray gives 12 repeats; it sits at the midpoint, turned to the
                // throw's yaw and tilted 90 degrees to lie flat.
                dots.localScale = new Vector3 (0.3f, hit.distance, 1);
                dots.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (1, dots.localScale.y * 3);
                dots.position = this.transform.position + throwDir * hit.distance / 2;
                dots.eulerAngles = Vector3.up * targetDirection.eulerAngles.y + Vector3.right * 90;
            }
            yield return null;
        }
        dots.localScale = Vector3.zero;
        // The stone faces the last direction found; if no raycast hit occurred, that is still
        // Vector3.zero.
        Instantiate (throwableStone, this.transform.position, Quaternion.LookRotation (throwDir));
        stoneCount -= 1;
        stoneCountBoard.text = stoneCount.ToString ();
        aiming = false;
        // Both flags are reset so the next press can aim again.
        cancelAiming = false;
    }

    void SetSpecialButtonProps(GameObject[] specialButtons, int i, bool isDelete)
    {
        for (int j = 0; j < specialButtons.Length; j++)              //scroll through buttons
        {
            bool _alreadyExist = false;
            if (isDelete) {
                Sprite _sprite = specialButtons [j].GetComponent<Image> ().sprite;
                for (int k = 0; k < specials.Length; k++) {
                    if (specials [k].enabled == false && _sprite == specials [k].icon)
                        _alreadyExist = true;
                }
            }
            // A slot is free when it has no sprite; among delete buttons, a slot still showing the
            // icon of a disabled special also counts as free, since DeleteButtonsProps never
            // clears delete slots.
            if (specialButtons [j].GetComponent<Image> ().sprite == null || _alreadyExist) {   //check if button is not set
                specialButtons [j].GetComponent<Image> ().sprite = specials [i].icon;
                specialButtons [j].GetComponent<Image> ().color = Color.white;
                // Main slots use iconSize and delete slots three times it.
                if (!isDelete)
                    specialButtons [j].GetComponent<RectTransform> ().sizeDelta = specials [i].iconSize;
                else
                    specialButtons [j].GetComponent<RectTransform> ().sizeDelta = specials [i].iconSize * 3;
                // Only main slots are recorded, so attachedButton always points into buttons.
                if (!isDelete)
                    specials [i].attachedButton = buttons [j];
                Debug.Log ("special.i: " + i);
                specialButtons [j].GetComponent<Button> ().onClick.RemoveAllListeners ();
                if (!isDelete)
                    specialButtons [j].GetComponent<Button> ().onClick.AddListener (() => {
                        ShowSpecialShower (i);
                    });
                else
                    specialButtons [j].GetComponent<Button> ().onClick.AddListener (() => {
                        activeShowerSpecial = i;
                        TrashButton ();
                    });
                // Fills only the first free slot; if none is free the special gets no button in
                // that array.
                break;
            }
        }
    }

    void DeleteButtonsProps(int i)     //Delete Buttons Parameters
    {
        // Needs a non-null attachedButton; clearing sprite, colour and listeners makes the slot
        // free again for SetSpecialButtonProps.
        specials [i].attachedButton.GetComponent<Image> ().color = Color.clear;
        specials [i].attachedButton.GetComponent<Image> ().sprite = null;
        specials [i].attachedButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
        specials[i].attachedButton = null;
    }

    public void SetIcons()
    {
        for (int i = 0; i < specials.Length; i++)       //scroll through specials
        {
            // First pass frees slots, starting with any special no longer enabled.
            if (specials [i].attachedButton != null && specials [i].enabled == false) {
                DeleteButtonsProps (i);
            }

            if (specials [i].attachedButton != null) {

                // Also frees an attached special while buttons[0] is empty, or while buttons[1] is
                // empty and the special is not on buttons[0], so the second pass can reassign it
                // to the first empty slot; needs at least two buttons.
                if (buttons [0].GetComponent<Image> ().sprite == null || (buttons [1].GetComponent<Image> ().sprite == null && specials [i].attachedButton != buttons [0])) {
                    DeleteButtonsProps (i);
                }
            }

        }
        for ( int i = 0; i < specials.Length; i++)       //scroll through specials
        {
            
            // Second pass gives each enabled special with an icon and no slot one main slot and
            // one delete slot.
            if (specials [i].icon != null && specials [i].enabled == true && specials [i].attachedButton == null) {             //checking if special has an icon

                SetSpecialButtonProps (buttons, i, false);
                SetSpecialButtonProps (deleteButtons, i, true);
                // parameters for setting buttons on enable
            }

        }
    }

    public void EnableFutureSight()
    {
        // Each of these enable methods switches on one special, clears specials[1] and resumes
        // play.
        specials [0].enabled = true;
        specials [1].enabled = false;
        main.isPlaying = true;
    }
    public void EnableArmor()
    {
        specials [2].enabled = true;
        specials [1].enabled = false;
        main.isPlaying = true;
    }
    public void EnableMute()
    {
        specials [3].enabled = true;
        specials [1].enabled = false;
        main.isPlaying = true;
    }

    public void AddStone()
    {
        // Stones are capped at 10; further pickups are ignored.
        if (stoneCount < 10)
        {
            stoneCount += 1;
            stoneCountBoard.text = stoneCount.ToString();
        }
    }
}
