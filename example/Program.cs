using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game and reads commands, one a line:
///   click METHOD                  a click on the handler in front (the top popup, else the scene)
///   click CLASS N METHOD [K]      a click on the N-th (from 0) active object of that class (on
///                                 the K-th of its list of buttons for the method)
///   click METHOD on CLASS N       a click on the N-th object of that class, a button that sends
///                                 the method to the handler in front
///   wait SECONDS                  let the game run
///   back                          the device's back key
///   pause / resume                the app goes to the background and comes back
///   show                          print the screen
///   mouse X Y [left|right]        the mouse moves to (X, Y), and clicks there with that button
///   key NAME                      a key is pressed and released (Space)
///   quit
/// An argument names a scene to open alone instead of the game: EditorScene is the level editor.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Host.Start(scene: args.Length > 0 ? args[0] : null);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var word = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0 || word[0].StartsWith("#")) continue;
            try
            {
                switch (word[0])
                {
                    case "click":
                        bool tapped;
                        if (word.Length == 2) tapped = Host.Click(word[1]);
                        else if (word[2] == "on") tapped = Host.ClickOn(word[1], word[3], int.Parse(word[4]));
                        else tapped = Host.Click(word[1], int.Parse(word[2]), word[3], word.Length > 4 ? int.Parse(word[4]) : -1);
                        if (!tapped) Console.WriteLine("not clickable: " + line.Trim());
                        break;
                    case "wait": Host.Wait(float.Parse(word[1], CultureInfo.InvariantCulture)); break;
                    case "back": Scene.Escape(); EngineHost.Step(); break;
                    case "pause": EngineHost.Pause(true); break;
                    case "resume": EngineHost.Pause(false); EngineHost.Step(); break;
                    case "show": Console.Write(Host.Screen()); break;
                    case "mouse":
                        Host.Mouse(float.Parse(word[1], CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture),
                            word.Length < 4 ? -1 : word[3] == "right" ? 1 : 0);
                        break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), word[1])); break;
                    case "quit": EngineHost.Quit(); return 0;
                    default: Console.WriteLine("unknown command: " + word[0]); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        EngineHost.Quit();
        return 0;
    }
}
