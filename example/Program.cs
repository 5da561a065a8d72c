// The start: plays the engine's part. It boots the game at "intro", then reads commands from
// standard input, one a line, and after each prints the active scene, the texts shown and the
// OnGUI labels of the last frame.
//   wait S       run S seconds          key K       tap a key (Escape, Return, e, ...)
//   hold K S     hold a key S seconds   click NAME  click the active Button of that name
//   axis NAME V  set an input axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y")
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Scenes.RegisterAll();
        Host.Boot("intro");
        Host.Step();
        Show();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try { Run(a); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
                continue;
            }
            Show();
        }
        if (Host.QuitRequested) Console.WriteLine("(the game quit)");
        return 0;
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "wait": Host.Run(Num(a[1])); break;
            case "key": Host.Tap(a[1]); Host.Step(); break;
            case "hold": Host.Press(a[1]); Host.Run(Num(a[2])); Host.Release(a[1]); Host.Step(); break;
            case "axis": Host.SetAxis(string.Join(" ", a.Skip(1).Take(a.Length - 2)), Num(a[a.Length - 1])); Host.Step(); break;
            case "click":
                var b = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(x => x.name == a[1]);
                if (b == null) throw new ArgumentException("no active button " + a[1]);
                b.onClick.Invoke();
                Host.Step();
                break;
            default: throw new ArgumentException("unknown command " + a[0]);
        }
    }

    static void Show()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        var texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(t => t.text)
            .Concat(UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text))
            .Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace("\n", " / "));
        Console.WriteLine("texts: " + string.Join(" | ", texts));
        if (Host.GuiLabels.Count > 0) Console.WriteLine("gui: " + string.Join(" | ", Host.GuiLabels.Select(t => t.Replace("\n", " / "))));
    }
}
