// The host's part: starts the scene and turns typed commands into taps, drags and frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene and runs ten frames before the first status report. It then reads commands from
/// standard input until input ends or Host.quit is set, printing only non-empty results.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Commands.Frames(10);
        Console.WriteLine(Commands.Run("status"));
        string line;
        // Host.quit is checked before each read, so a command that ends the game stops the loop
        // before the next line is read.
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            // Commands that only change state return an empty string, so only errors and status
            // reports are printed.
            if (output != "")
                Console.WriteLine(output);
        }
    }
}

public static class Commands
{
    /// <summary>
    /// Steps the host up to count times and stops early once Host.quit is set; a count of zero or
    /// less runs no frame.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Host.quit; i++)
            Host.Step();
    }

    // Every command but wait and status takes one frame, as a tap or a drag would.
    public static string Run(string line)
    {
        // Repeated spaces give no empty words, so a blank line returns at once and no frame
        // passes.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // Holds every argument after the command word. Parsing uses the invariant culture, so
        // "move 0.5 -1" gives {0.5, -1} in any locale. Parsing is skipped for click, whose
        // argument is a button name, so its slots stay 0.
        float[] numbers = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (words[0] != "click" && !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
                return "not a number: " + words[i];
        Main main = GameObject.FindWithTag("Main").GetComponent<Main>();
        // Fewer than two numbers give (0, 0), so "move" alone puts the knob back at the center;
        // numbers past the second are ignored.
        Vector2 point = numbers.Length >= 2 ? new Vector2(numbers[0], numbers[1]) : Vector2.zero;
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
                // The knob's local position is set directly and stays until the next move; look
                // does the same to the right knob.
                main.controller.leftJoystick.localPosition = point;
                break;
            case "look":
                main.controller.rightJoystick.localPosition = point;
                break;
            case "mouse":
                // A mouse drag is mouse, then any number of drag commands, then release; drag only
                // moves the held pointer.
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
                // Each touch command replaces the whole touch list with one touch, so only a
                // single finger is ever down.
                Input.touches = new[] { new Touch { position = point, phase = TouchPhase.Began } };
                break;
            case "touchmove":
                Input.touches = new[] { new Touch { position = point, phase = TouchPhase.Moved } };
                break;
            case "touchend":
                // touchend keeps the first touch's position. With no touch down it changes
                // nothing, but a frame still passes.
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
                // Seconds become frames at the current frame time. "wait" alone waits 1 second,
                // and "wait 2" with a deltaTime of 0.02 runs 100 frames.
                Frames(Mathf.RoundToInt((numbers.Length > 0 ? numbers[0] : 1f) / Time.deltaTime));
                return "";
            case "status":
                return Status(main);
            default:
                return "unknown command: " + words[0];
        }
        Frames(1);
        return "";
    }

    /// <summary>
    /// Only buttons that are active in the hierarchy match, so a button inside a hidden panel
    /// reports as not shown.
    /// </summary>
    static Button Find(string name) => Scene.buttons.Find(b => b.gameObject.name == name && b.gameObject.activeInHierarchy);

    /// <summary>
    /// Builds a multi-line report of the shown panels and buttons, menu and popup texts, camera,
    /// player, enemies and enabled specials. Enemies are the spawner's child transforms, listed by
    /// position.
    /// </summary>
    static string Status(Main main)
    {
        PlayerAbilities abilities = main.playerAbilities;
        Camera camera = Camera.main;
        return "shown: " + string.Join(", ", Scene.panels.Where(p => p.activeInHierarchy).Select(p => p.name)) + "\n"
            + "buttons: " + string.Join(", ", Scene.buttons.Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject.name)) + "\n"
            + "highscore: " + main.canvasMainMenu.highscoreText.text + ", play icon: " + main.canvasMainMenu.playImage.sprite.name
            + ", stones: " + abilities.stoneCountBoard.text + ", popup: " + abilities.SpecialShowerHeader.text + " - " + abilities.SpecialShowerDescription.text + "\n"
            + "camera: " + camera.transform.position + " size " + camera.orthographicSize + (camera.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled ? " blurred" : "") + "\n"
            + "player: " + main.controller.transform.position + (main.controller.gameObject.activeSelf ? "" : " gone") + ", health " + main.controller.health
            + (abilities.isWalking ? ", walking" : "") + ", hear range " + abilities.hearRange.ToString("0.##", CultureInfo.InvariantCulture) + "\n"
            + "enemies: " + string.Join(" ", main.spawner.transform.Cast<Transform>().Select(e => e.position)) + (main.playerSeen ? ", player seen" : "") + (main.playerAlert ? ", alarm" : "") + "\n"
            + "playing: " + main.isPlaying + ", specials on: " + string.Join(", ", abilities.specials.Where(s => s.enabled).Select(s => s.name));
    }
}
