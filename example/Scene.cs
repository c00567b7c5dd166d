// The host's part: builds the scene that Unity would load, with the fields set as the editor would set them.
// Art is a blank placeholder: empty sprites, plain renderers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Creates every object by hand, in an order where each field is given an object made earlier. The
/// panels and buttons lists decide what the status report shows and what click can find.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer: the player alone is 256, obstacles alone are 512, and
    /// both together are 768.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int ObstacleLayer = 9;
    /// <summary>
    /// The "item" command instantiates this template at the player's position.
    /// </summary>
    public static GameObject specialItem;
    /// <summary>
    /// Holds every object made through Panel, plus the description text added by hand; status lists
    /// the active ones.
    /// </summary>
    public static List<GameObject> panels = new List<GameObject>();
    public static List<Button> buttons = new List<Button>();

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        if (parent != null)
            gameObject.transform.parent = parent;
        return gameObject;
    }

    static GameObject Panel(string name, Transform parent, params Type[] components)
    {
        // RectTransform always comes first, ahead of any components the caller adds.
        GameObject panel = Make(name, parent, [typeof(RectTransform), .. components]);
        panels.Add(panel);
        return panel;
    }

    static GameObject Button(string name, Transform parent, Action onClick)
    {
        // A null onClick adds no listener here, so clicking such a button from the command line
        // does nothing unless something else adds a listener.
        GameObject button = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        if (onClick != null)
            button.GetComponent<Button>().onClick.AddListener(onClick);
        // Every button is registered, with or without a listener, so each one can appear in status
        // and be clicked.
        buttons.Add(button.GetComponent<Button>());
        return button;
    }

    static Text Text(string name, Transform parent) => Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

    /// <summary>
    /// The sprite is blank, and only its name is used; status prints it for the play icon.
    /// </summary>
    static Sprite Sprite(string name) => new Sprite { name = name };

    public static void Build()
    {
        // Resetting the host and clearing both lists first lets a second Build start without the
        // objects of the first.
        Host.Reset();
        panels.Clear();
        buttons.Clear();
        Transform prefabs = Make("Prefabs", null).transform;
        // Templates under this inactive holder stay out of play. Copies made from them at the root
        // are active, because each template's own active flag is still set.
        prefabs.gameObject.SetActive(false);

        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(Blur));
        camera.tag = "MainCamera";
        // Pitched 90 degrees, so the camera looks straight down on the map.
        camera.transform.eulerAngles = new Vector3(90f, 0f, 0f);

        Collider ground = Make("Ground", null, typeof(Collider)).GetComponent<Collider>();
        // With its center at -0.5 and a height of 1, the ground's top face sits at y = 0 across
        // 200 by 200 units.
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(200f, 1f, 200f);

        // Prefabs
        GameObject obstacle = Make("Obstacle", prefabs, typeof(Collider), typeof(Renderer));
        obstacle.layer = ObstacleLayer;
        // The obstacle box spans y = 0 to 2 around the tile position.
        obstacle.GetComponent<Collider>().center = new Vector3(0f, 1f, 0f);
        obstacle.GetComponent<Collider>().size = new Vector3(1f, 2f, 1f);
        GameObject projectile = Make("Projectile", prefabs, typeof(TrailRenderer), typeof(Projectile));
        projectile.GetComponent<TrailRenderer>().time = 0.2f;
        // Projectiles collide with the player and with obstacles, a mask of 256 | 512 = 768.
        projectile.GetComponent<Projectile>().collisionMask = 1 << PlayerLayer | 1 << ObstacleLayer;
        Stone stone = Make("Stone", prefabs, typeof(Stone)).GetComponent<Stone>();
        // Stones land only on obstacles, so they fly through enemies and the player.
        stone.obstacleMask = 1 << ObstacleLayer;
        ParticleSystem deathEffect = Make("DeathEffect", prefabs, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        deathEffect.startLifetime = 2f;
        Transform ring = Make("Ring", prefabs, typeof(Renderer)).transform;
        specialItem = Make("SpecialItem", prefabs, typeof(SpecialItem), typeof(Collider));
        specialItem.GetComponent<Collider>().isTrigger = true;
        GameObject enemy = Make("Enemy", prefabs, typeof(Enemy), typeof(FieldOfView), typeof(Collider), typeof(Animator));
        Transform arrow = Make("Arrow", enemy.transform, typeof(TrailRenderer)).transform;
        // Unit.Start stores this 1-second trail time and restores it whenever future sight draws
        // the path ahead.
        arrow.GetComponent<TrailRenderer>().time = 1f;
        enemy.GetComponent<Enemy>().waitTime = 2f;
        enemy.GetComponent<Enemy>().anim = enemy.GetComponent<Animator>();
        enemy.GetComponent<Unit>().arrow = arrow;
        enemy.GetComponent<GunController>().projectile = projectile.GetComponent<Projectile>();
        FieldOfView enemyView = enemy.GetComponent<FieldOfView>();
        // The 90-degree cone reaches 45 degrees either side of the heading, out to 6 units, and
        // obstacles block sight.
        enemyView.viewRadius = 6f;
        enemyView.viewAngle = 90f;
        enemyView.obstacleMask = 1 << ObstacleLayer;

        // Main, map and spawner
        GameObject mainObject = Make("Main", null, typeof(Main), typeof(MapMaker), typeof(Grid));
        mainObject.tag = "Main";
        Main main = mainObject.GetComponent<Main>();
        MapMaker mapMaker = mainObject.GetComponent<MapMaker>();
        // 16 by 12 tiles make 192, so OpenTiles aims to close (int)(192 * 0.2) = 38 tiles. A tile
        // stays open where closing it would cut off the open area.
        mapMaker.currentMap = new MapMaker.Map { mapSize = new MapMaker.Coord(16, 12), obstaclePercent = 0.2f };
        mapMaker.obstaclePrefab = obstacle.transform;
        Spawner spawner = Make("Spawner", mainObject.transform, typeof(Spawner)).GetComponent<Spawner>();
        spawner.enemy = enemy.GetComponent<Enemy>();
        spawner.enemyAmount = 3;
        spawner.locationRange = 8f;
        spawner.enemyRange = 3f;
        spawner.waitTime = 3f;
        spawner.map = mapMaker;
        main.grid = mainObject.GetComponent<Grid>();
        main.mapMaker = mapMaker;
        main.spawner = spawner;

        // The player
        GameObject playerObject = Make("Player", null, typeof(Controller), typeof(PlayerAbilities), typeof(FieldOfView), typeof(Rigidbody), typeof(Collider));
        // The "Player" tag is how FieldOfView and Unit find this object, and PlayerLayer is what
        // lets projectiles hit it.
        playerObject.tag = "Player";
        playerObject.layer = PlayerLayer;
        playerObject.GetComponent<Collider>().size = new Vector3(1f, 2f, 1f);
        // AimTarget and LookTarget are children of LookRot, so both turn whenever LookRot turns.
        Transform lookRot = Make("LookRot", playerObject.transform).transform;
        Transform aimTarget = Make("AimTarget", lookRot).transform;
        aimTarget.localPosition = new Vector3(0.3f, 0f, 1f);
        Transform lookTarget = Make("LookTarget", lookRot).transform;
        lookTarget.localPosition = new Vector3(0f, 0.5f, 2f);
        GameObject model = Make("Model", playerObject.transform, typeof(Animator), typeof(AimIK));
        AimIK aimIK = model.GetComponent<AimIK>();
        aimIK.aimPos = aimTarget;
        aimIK.lookObj = lookTarget;
        aimIK.aimLerp = 1f;
        SoundVisualizer soundVisualizer = Make("SoundVisualizer", playerObject.transform, typeof(SoundVisualizer)).GetComponent<SoundVisualizer>();
        soundVisualizer.circlePrefab = ring;
        soundVisualizer.mapMaker = mapMaker;
        Controller controller = playerObject.GetComponent<Controller>();
        controller.moveSpeed = 6f;
        controller.deathEffect = deathEffect;
        controller.soundVisualizer = soundVisualizer;
        controller.anim = model.GetComponent<Animator>();
        controller.lookRot = lookRot;
        controller.player = model.transform;
        controller.aimIK = aimIK;
        PlayerAbilities abilities = playerObject.GetComponent<PlayerAbilities>();
        abilities.adjHearRange = 1f;
        abilities.throwableStone = stone.transform;
        // Unit reads specials[0].enabled as future sight, so Future sight has to stay first in
        // this array.
        abilities.specials = new[]
        {
            new PlayerAbilities.Special(false, 0.25f, "Future sight", Sprite("FutureSightIcon"), null, new Vector2(40f, 40f), "See where the enemies will walk."),
            new PlayerAbilities.Special(false, 0.25f, "Pick", Sprite("PickIcon"), null, new Vector2(40f, 40f), "Pick one of three specials."),
            new PlayerAbilities.Special(false, 0.25f, "Armor", Sprite("ArmorIcon"), null, new Vector2(40f, 40f), "Take two more hits."),
            new PlayerAbilities.Special(false, 0.25f, "Mute", Sprite("MuteIcon"), null, new Vector2(40f, 40f), "Your steps are heard a quarter as far."),
        };
        main.controller = controller;
        main.playerAbilities = abilities;
        GameObject dots = Make("Dots", null, typeof(Renderer));
        abilities.dots = dots.transform;

        // The game canvas
        GameObject gameCanvas = Panel("GameCanvas", null);
        gameCanvas.tag = "MainCanvas";
        abilities.GameUI = gameCanvas;
        Transform joyStickParent = Make("JoyStickParent", gameCanvas.transform, typeof(RectTransform)).transform;
        GameObject leftJoystick = Make("LeftJoystick", joyStickParent, typeof(RectTransform), typeof(Image));
        // The right joystick is a panel, so status reports whether it is shown; the left one is
        // not listed.
        GameObject rightJoystick = Panel("RightJoystick", joyStickParent, typeof(Image));
        // The controller gets the knobs, which move and look set, while the abilities get the
        // joystick bases. Both knobs share the name "Knob".
        controller.leftJoystick = Make("Knob", leftJoystick.transform, typeof(RectTransform), typeof(Image)).transform;
        controller.rightJoystick = Make("Knob", rightJoystick.transform, typeof(RectTransform), typeof(Image)).transform;
        abilities.joystickLeft = leftJoystick.transform;
        abilities.joystickRight = rightJoystick.transform;
        GameObject stoneImage = Panel("StoneImage", gameCanvas.transform, typeof(Image));
        abilities.stoneImage = (RectTransform)stoneImage.transform;
        abilities.stoneCountBoard = Text("StoneCount", stoneImage.transform);
        abilities.buttons = new GameObject[3];
        // The three special slot buttons are added with no listener.
        for (int i = 0; i < 3; i++)
            abilities.buttons[i] = Button("Special" + i, gameCanvas.transform, null);

        // The popup, the delete panel and the pick panel
        GameObject shower = Panel("SpecialShower", null);
        abilities.SpecialShowerParent = shower;
        abilities.SpecialShowerIcon = Make("Icon", shower.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        abilities.SpecialShowerHeader = Text("Header", shower.transform);
        abilities.SpecialShowerDescription = Text("Description", shower.transform);
        abilities.SpecialShowerUseButton = Button("Use", shower.transform, null).GetComponent<Button>();
        Button("Trash", shower.transform, abilities.TrashButton);
        GameObject deletePanel = Panel("DeleteSpecials", null);
        abilities.deleteSpecials = deletePanel;
        abilities.deleteButtons = new GameObject[3];
        for (int i = 0; i < 3; i++)
            abilities.deleteButtons[i] = Button("Delete" + i, deletePanel.transform, null);
        // Only the delete panel is hidden here; every other panel starts active.
        deletePanel.SetActive(false);
        GameObject specialPick = Panel("SpecialPick", null);
        Button("FutureSight", specialPick.transform, abilities.EnableFutureSight);
        Button("Armor", specialPick.transform, abilities.EnableArmor);
        Button("Mute", specialPick.transform, abilities.EnableMute);

        // The main menu
        GameObject menuObject = Make("MainMenu", null, typeof(RectTransform), typeof(CanvasMainMenu));
        CanvasMainMenu menu = menuObject.GetComponent<CanvasMainMenu>();
        main.canvasMainMenu = menu;
        menu.playerAbilities = abilities;
        menu.mapMaker = mapMaker;
        menu.specialPick = specialPick;
        menu.joyStickParent = joyStickParent;
        menu.secondJoyStick = rightJoystick;
        menu.arcademodeDescription = "Sneak past the guards as long as you can.";
        menu.playButtonIcon = Sprite("PlayIcon");
        menu.restartButtonIcon = Sprite("RestartIcon");
        menu.pauseButtonIcon = Sprite("PauseIcon");
        menu.normalButton = Sprite("NormalButton");
        menu.pressedButton = Sprite("PressedButton");
        // The Play button's Image is the menu's playImage, starting on the play icon that status
        // reports.
        menu.playImage = Button("Play", menuObject.transform, menu.Play).GetComponent<Image>();
        menu.playImage.sprite = menu.playButtonIcon;
        Button("Settings", menuObject.transform, menu.ToggleSettingsMenu);
        Transform quitParent = Make("QuitSave", menuObject.transform, typeof(RectTransform)).transform;
        Button("Quit", quitParent, menu.Quit);
        menu.saveButton = Button("Save", quitParent, menu.Quit);
        menu.arcademodeBox = Panel("ArcadeBox", menuObject.transform);
        menu.highscoreText = Text("Highscore", menu.arcademodeBox.transform);
        menu.storymodeBox = Panel("StoryBox", menuObject.transform);
        menu.descriptionBox = Text("Description", menuObject.transform);
        // The description is a text, not a panel, so it is added to the list by hand for status to
        // see.
        panels.Add(menu.descriptionBox.gameObject);
        menu.scoreShower = Panel("ScoreShower", menuObject.transform);
        menu.settingsMenu = Panel("SettingsMenu", menuObject.transform);
        Transform settings = menu.settingsMenu.transform;
        menu.buttonOn = Button("DualOn", settings, menu.DualOn);
        menu.buttonOff = Button("DualOff", settings, menu.DualOff);
        menu.buttonAuto = Button("DualAuto", settings, menu.DualAuto);
        menu.buttonLeft = Button("JoyLeft", settings, menu.JoyLeft);
        menu.buttonRight = Button("JoyRight", settings, menu.JoyRight);
        Button("Remove", settings, menu.RemoveProgression);
        // Its purchase would be the store's, and there is no store here.
        menu.removeAdsButton = Button("RemoveAds", settings, null);
        // Pause is made last, on the game canvas, because its listener needs the menu built above.
        Button("Pause", gameCanvas.transform, menu.Pause);
    }
}
