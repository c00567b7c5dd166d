// The host's part: starts the scene and turns typed commands into taps, drags and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Commands.Frames(10);
        Console.WriteLine(Commands.Run("status"));
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output != "")
                Console.WriteLine(output);
        }
    }
}

public static class Commands
{
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Host.quit; i++)
            Host.Step();
    }

    // Every command but wait and status takes one frame, as a tap or a drag would.
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        float[] numbers = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (words[0] != "click" && !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
                return "not a number: " + words[i];
        Main main = GameObject.FindWithTag("Main").GetComponent<Main>();
        Vector2 point = numbers.Length >= 2 ? new Vector2(numbers[0], numbers[1]) : Vector2.zero;
        string output = "";
        switch (words[0])
        {
            case "click":
                if (words.Length < 2)
                    return "click what?";
                Button button = Find(words[1]);
                if (button == null)
                    return "no button " + words[1] + " is shown";
                button.onClick.Invoke();
                break;
            case "move":
                main.controller.leftJoystick.localPosition = point;
                break;
            case "look":
                main.controller.rightJoystick.localPosition = point;
                break;
            case "mouse":
                Input.mousePosition = point;
                Input.mouseHeld = true;
                break;
            case "drag":
                Input.mousePosition = point;
                break;
            case "release":
                Input.mouseHeld = false;
                break;
            case "touch":
                Input.touches = new[] { new Touch { position = point, phase = TouchPhase.Began } };
                break;
            case "touchmove":
                Input.touches = new[] { new Touch { position = point, phase = TouchPhase.Moved } };
                break;
            case "touchend":
                if (Input.touchCount > 0)
                    Input.touches = new[] { new Touch { position = Input.touches[0].position, phase = TouchPhase.Ended } };
                break;
            case "item":
                UnityEngine.Object.Instantiate(Scene.specialItem, main.controller.transform.position, Quaternion.identity);
                break;
            case "stone":
                main.playerAbilities.AddStone();
                break;
            case "wait":
                Frames(Mathf.RoundToInt((numbers.Length > 0 ? numbers[0] : 1f) / Time.deltaTime));
                return "";
            case "status":
                return Status(main);
            default:
                return "unknown command: " + words[0];
        }
        Frames(1);
        return output;
    }

    static Button Find(string name)
    {
        foreach (Button button in Scene.buttons)
            if (button.gameObject.name == name && button.gameObject.activeInHierarchy)
                return button;
        return null;
    }

    static string Status(Main main)
    {
        List<string> shown = new List<string>();
        foreach (GameObject panel in Scene.panels)
            if (panel.activeInHierarchy)
                shown.Add(panel.name);
        List<string> buttons = new List<string>();
        foreach (Button button in Scene.buttons)
            if (button.gameObject.activeInHierarchy)
                buttons.Add(button.gameObject.name);
        PlayerAbilities abilities = main.playerAbilities;
        List<string> specials = new List<string>();
        foreach (PlayerAbilities.Special special in abilities.specials)
            if (special.enabled)
                specials.Add(special.name);
        List<string> enemies = new List<string>();
        foreach (Transform enemy in main.spawner.transform)
            enemies.Add(enemy.position.ToString());
        Camera camera = Camera.main;
        return "shown: " + string.Join(", ", shown) + "\n"
            + "buttons: " + string.Join(", ", buttons) + "\n"
            + "highscore: " + main.canvasMainMenu.highscoreText.text + ", play icon: " + main.canvasMainMenu.playImage.sprite.name
            + ", stones: " + abilities.stoneCountBoard.text + ", popup: " + abilities.SpecialShowerHeader.text + " - " + abilities.SpecialShowerDescription.text + "\n"
            + "camera: " + camera.transform.position + " size " + camera.orthographicSize + (camera.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled ? " blurred" : "") + "\n"
            + "player: " + main.controller.transform.position + (main.controller.gameObject.activeSelf ? "" : " gone") + ", health " + main.controller.health
            + (abilities.isWalking ? ", walking" : "") + ", hear range " + abilities.hearRange.ToString("0.##", CultureInfo.InvariantCulture) + "\n"
            + "enemies: " + string.Join(" ", enemies) + (main.playerSeen ? ", player seen" : "") + (main.playerAlert ? ", alarm" : "") + "\n"
            + "playing: " + main.isPlaying + ", specials on: " + string.Join(", ", specials);
    }
}
