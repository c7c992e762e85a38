// Protean's start: registers the scenes, loads "Splash" and runs frames from commands typed one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Reading stops at the end of input or once a frame has quit. A line with a bad number, an
    /// unknown key name or too few mouse coordinates prints a "?" line and reading goes on, while
    /// any other exception ends the program.
    /// </summary>
    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("Splash");
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line, Console.Out);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line + ": " + e.Message);
            }
        }
    }

    public static void Run(string line, TextWriter output)
    {
        // This splits only at the first run of spaces, so "mouse 320 240" gives the command
        // "mouse" and the argument "320 240". A blank line gives no words and does nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "": break;
            // A count of zero or less runs no frame, and the loop stops early if a frame quits.
            case "frames": for (int i = int.Parse(argument); i > 0 && !Engine.HasQuit; i--) Engine.Frame(); break;
            // Key names must match a KeyCode name exactly, letter case included, or
            // ArgumentException is thrown.
            case "hold": Engine.Hold(Enum.Parse<KeyCode>(argument)); break;
            case "release": Engine.Release(Enum.Parse<KeyCode>(argument)); break;
            case "press": Engine.Press(Enum.Parse<KeyCode>(argument)); break;
            case "mouse":
                string[] xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Two numbers are needed; with fewer, xy[1] throws IndexOutOfRangeException, which
                // Main reports. Both use '.' as the decimal point whatever the machine's culture.
                Engine.SetMouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                break;
            case "click": Engine.Click(argument); break;
            case "show": Show(output); break;
            default: output.WriteLine("? " + line + ": the commands are frames N, hold KEY, release KEY, press KEY, mouse X Y, click TEXT, show"); break;
        }
    }

    // What the screen shows: the GUI of the last frame, then each object with an enabled renderer
    static void Show(TextWriter output)
    {
        foreach (GuiEntry e in Engine.Gui)
        {
            // Later lines of multi-line text are indented four spaces, so each entry reads as one
            // block.
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" [{2}] at ({3}, {4}) size ({5}, {6}) colour {7}",
                e.Kind, e.Text.Replace("\n", "\n    "), e.Style, e.Rect.x, e.Rect.y, e.Rect.width, e.Rect.height, Colour(e.Color)));
        }
        foreach (GameObject go in Engine.Objects)
        {
            Renderer renderer = go.GetComponent<Renderer>();
            ParticleEmitter emitter = go.GetComponent<ParticleEmitter>();
            // Inactive objects are skipped, and so are objects that have neither an enabled
            // renderer nor an enabled particle emitter.
            if (!go.active || !(renderer != null && renderer.enabled || emitter != null && emitter.enabled)) continue;
            Vector3 p = go.transform.position;
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "object \"{0}\" at ({1:0.00}, {2:0.00}, {3:0.00}) colour {4}",
                go.name, p.x, p.y, p.z, renderer != null ? Colour(renderer.material.color) : "of its particles"));
        }
    }

    static string Colour(Color c) { return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", c.r, c.g, c.b, c.a); }
}
