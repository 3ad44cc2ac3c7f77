// The start: builds the level, runs frames from typed commands and prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
    public static void Main (string[] args) {
        Level.Build ();
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "-screen-width") {
                Screen.width = int.Parse (args[i + 1]);
            } else if (args[i] == "-screen-height") {
                Screen.height = int.Parse (args[i + 1]);
            }
        }
        string line;
        while ((line = Console.ReadLine ()) != null) {
            string status = Run (line);
            Console.WriteLine (status);
            if (Application.quitting) {
                return;
            }
        }
    }

    // "N [Horizontal=V] [Jump] [Fire1] [Cancel]" holds that input for N frames; "click TEXT" clicks a button.
    public static string Run (string command) {
        string[] words = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        Input.axes.Clear ();
        Input.held.Clear ();
        if (words.Length > 0 && words[0] == "click") {
            GUI.clicked = string.Join (" ", words.Skip (1));
        } else if (words.Length == 0 || !int.TryParse (words[0], out frames)) {
            return "commands: N [Horizontal=V] [Jump] [Fire1] [Cancel] | click TEXT";
        }
        foreach (string word in words.Skip (1)) {
            string[] axis = word.Split ('=');
            if (axis.Length == 2 && float.TryParse (axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
                Input.axes[axis[0]] = value;
            } else {
                Input.held.Add (word);
            }
        }
        for (int i = 0; i < frames && !Application.quitting; i++) {
            Engine.Frame ();
        }
        GUI.clicked = null;
        return Application.quitting ? "quit" : Status ();
    }

    static string Status () {
        Weapon gun = Level.Player.GetComponentInChildren<Weapon> ();
        TextMesh text = Level.Text.GetComponent<TextMesh> ();
        return "t=" + Time.time.ToString ("0.00", CultureInfo.InvariantCulture) + " camera=" + Round (Camera.main.transform.position.z)
            + " player=" + (Level.Player.activeInHierarchy ? At (Level.Player) + (Level.Player.transform.rotation.y > 0 ? " left" : " right") : "-")
            + " gun=" + (gun ? gun.gameObject.name.Replace ("(Clone)", "") : "-")
            + " crate=" + (Level.Crate.activeInHierarchy ? At (Level.Crate) : "-")
            + " text=" + (text.text.Length > 0 ? text.text + "@" + At (Level.Text) : "-")
            + " enemies=" + All ("Enemy") + " shots=" + All ("Projectile")
            + " gui=" + (GUI.drawn.Count > 0 ? string.Join (" | ", GUI.drawn) : "-");
    }

    static string At (GameObject o) {
        return "(" + Round (o.transform.position.x) + "," + Round (o.transform.position.y) + ")";
    }

    // One decimal, without a sign on what rounds to zero.
    static string Round (float v) {
        return (Math.Round (v, 1) + 0.0).ToString ("0.0", CultureInfo.InvariantCulture);
    }

    static string All (string tag) {
        GameObject[] found = GameObject.FindGameObjectsWithTag (tag);
        return found.Length > 0 ? string.Join (" ", found.Select (At)) : "-";
    }
}
