// The player: starts the game on the bootstrap scene and runs the loop on typed commands, one a line,
// from standard input or a file; PlayerPrefs are kept in prefs.json in the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string PrefsFile = "prefs.json";

    public static void Main(string[] args)
    {
        // Reset clears PlayerPrefs, so Start loads the saved ones after it.
        Scenes.Start(PrefsFile);
        using (var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
        {
            string line;
            while ((line = input.ReadLine()) != null && Run(line))
            {
                Host.SavePrefs(PrefsFile);
            }
        }
        Host.SavePrefs(PrefsFile);
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    Host.Wait(F(1));
                    break;
                case "click":
                    var target = Find(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    Console.WriteLine(target == null ? $"no {words[1]} on screen" : Covered(target) ? $"{words[1]} is covered" : Host.Click(target) ? $"clicked {words[1]}" : $"{words[1]} did not respond");
                    Host.Step();
                    break;
                case "drag":
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)));
                    break;
                case "tap":
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)));
                    break;
                case "key":
                    Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Host.Step();
                    break;
                case "pause":
                case "resume":
                    Host.Pause(words[0] == "pause");
                    Host.Step();
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "set":
                    // Moves a slider or picks a dropdown option, as dragging it or choosing from its list does.
                    var control = Find(words[1]);
                    if (control?.GetComponent<Slider>() is Slider slider) slider.value = F(2);
                    else if (control?.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) dropdown.value = int.Parse(words[2]);
                    else Console.WriteLine($"no slider or dropdown {words[1]} on screen");
                    Host.Step();
                    break;
                case "tools":
                    SceneManager.LoadScene("ToolsScene", LoadSceneMode.Additive);
                    Host.Step();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: wait S, click NAME [N (default: the last)], drag X1 Y1 X2 Y2, tap X Y, key K, set NAME VALUE, pause, resume, show, tools, quit");
                    break;
            }
        }
        catch (Exception e)
        {
            // As in the player, an exception in a script is logged and the game goes on.
            Console.WriteLine($"{line}: {e}");
        }
        return true;
    }

    /// <summary>Pointer down at from, a few moving frames, up at to (screen pixels).</summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        const int steps = 5;
        for (var i = 0; i <= steps; i++)
        {
            Host.SetPointer(Vector2.Lerp(from, to, i / (float)steps), true);
            Host.Step();
        }
        Host.SetPointer(to, false);
        Host.Step();
    }

    /// <summary>The n-th object of that name now on screen in hierarchy order; n 0: the last one (the topmost popup's).</summary>
    public static GameObject Find(string name, int n = 0)
    {
        var found = OnScreen().Where(go => go.name == name).ToList();
        return n <= 0 ? found.LastOrDefault() : found.Skip(n - 1).FirstOrDefault();
    }

    /// <summary>Whether a popup that PopupManager showed after go's own popup (after any, for a scene object) covers go.</summary>
    public static bool Covered(GameObject go)
    {
        var manager = UnityEngine.Object.FindObjectOfType<GarnoNo.Popup.PopupManager>()?.transform;
        var shown = Enumerable.Range(0, manager?.childCount ?? 0).Select(i => manager.GetChild(i))
            .Where(p => p.gameObject.activeInHierarchy && p.localScale.x != 0).ToList();
        return shown.Count > shown.IndexOf(go.GetComponentInParent<GarnoNo.Popup.PopupBase>()?.transform) + 1;
    }

    /// <summary>Active objects not hidden by a transparent CanvasGroup or graphic or a zero scale, depth first.</summary>
    public static IEnumerable<GameObject> OnScreen()
    {
        // Popups are drawn over the scenes, so they come last.
        var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .OrderBy(t => t.GetComponent<GarnoNo.Popup.PopupManager>() != null).ToList();
        var stack = new Stack<Transform>(Enumerable.Reverse(roots));
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            var group = t.GetComponent<CanvasGroup>();
            var graphic = t.GetComponent<Graphic>();
            if (!t.gameObject.activeInHierarchy || t.localScale.x == 0 || (group != null && group.alpha == 0) || (graphic != null && graphic.color.a == 0))
            {
                continue;
            }
            yield return t.gameObject;
            for (var i = t.childCount - 1; i >= 0; i--)
            {
                stack.Push(t.GetChild(i));
            }
        }
    }

    /// <summary>
    /// The texts and buttons on screen ([name], with a toggle's state or a named icon, "-" when not interactable) and
    /// the saved player data.
    /// </summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (var go in OnScreen())
        {
            var label = go.GetComponent<TMP_Text>();
            if (label != null && !string.IsNullOrWhiteSpace(label.text))
            {
                text.AppendLine("  " + label.text);
            }
            var button = go.GetComponent<Selectable>();
            if (button != null)
            {
                var toggle = button as Toggle;
                var icon = go.GetComponent<Image>()?.sprite;
                var state = toggle != null ? toggle.isOn ? " on" : " off" : button is Slider slider ? " " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) : icon != null && !icon.name.StartsWith("Blank") ? " " + icon.name : "";
                text.AppendLine($"  [{go.name}{state}{(button.interactable ? "" : " -")}]");
            }
        }
        var data = UserDataManager.Instance;
        if (data != null)
        {
            text.AppendLine($"player: level {data.CurrentLevel + 1}, currency {data.Currency}, hearts {data.HeartCount}, " +
                            $"high score {data.HighScore}, ball {data.SelectedBallID}, pattern {data.SelectedPatternID}");
        }
        return text.ToString();
    }
}
