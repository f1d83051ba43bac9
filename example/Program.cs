// Starts the game as the engine would: registers the scenes, loads Splash, and plays frames from
// standard input, a line at a time, printing a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
    public static void Main() {
        Scenes.Register();
        Engine.Load("Splash");
        string line;
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim() != "")
                Console.WriteLine(Play(line));
        }
    }

    /// <summary>
    /// "SECONDS [NAME...] [AXIS=VALUE...]" holds those buttons and axes for that many seconds of
    /// frames; "click NAME" clicks a button of the pause panel while it is shown. Returns the status.
    /// </summary>
    public static string Play(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Input.Held.Clear();
        Input.Axes.Clear();
        if (words[0] == "click") {
            if (Scenes.Buttons.TryGetValue(words[1], out var button) && button.button.activeInHierarchy)
                button.onClick();
            Engine.Step();
            return Status();
        }
        if (!float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            return "expected: SECONDS [NAME...] [AXIS=VALUE...] or click NAME";
        foreach (string word in words.Skip(1)) {
            string[] axis = word.Split('=');
            if (axis.Length == 2 && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                Input.Axes[axis[0]] = value;
            else
                Input.Held.Add(word);
        }
        for (int frame = (int)MathF.Round(seconds / Time.deltaTime); frame > 0; frame--)
            Engine.Step();
        return Status();
    }

    /// <summary>Time, scene, the UI that is shown, the camera's position and the spheres marked.</summary>
    private static string Status() {
        var parts = new List<string> { string.Format(CultureInfo.InvariantCulture, "t={0:F2} {1}", Time.time, Engine.Scene) };
        string shown = string.Join(" ", Engine.Objects.Where(o => o.transform.parent == null).SelectMany(Shown));
        if (shown != "")
            parts.Add(shown);
        if (Camera.main != null)
            parts.Add("camera " + Camera.main.transform.position);
        parts.Add("marked " + Gizmos.Drawn.Count);
        return string.Join(" | ", parts);
    }

    private static IEnumerable<string> Shown(GameObject o) {
        if (!o.activeSelf)
            yield break;
        if (o.transform is RectTransform && o.GetComponent<Graphic>()?.enabled != false) {
            if (o.GetComponent<Text>() is Text text)
                yield return o.name + " \"" + text.text + "\"";
            else if (o.GetComponent<RawImage>()?.texture is Texture texture)
                yield return o.name + " [" + texture.name + "]";
            else
                yield return o.name;
        }
        foreach (Transform child in o.transform.children)
            foreach (string s in Shown(child.gameObject))
                yield return s;
    }
}
