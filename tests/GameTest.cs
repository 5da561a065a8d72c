// Base of every test: a clean engine (Host.Reset), no saved preferences, and the game's static
// state back to what it was when the program started; the scenes registered as the start does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class GameTest : IDisposable
{
    static Dictionary<FieldInfo, object> _statics;

    protected GameTest()
    {
        Host.EchoLog = false;
        Host.Reset();
        UnityEngine.Random.InitState(67);
        PlayerPrefs.DeleteAll();
        var game = typeof(main_menu).Assembly;
        if (_statics == null)
            _statics = game.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => f.GetValue(null));
        else
            foreach (var kv in _statics) kv.Key.SetValue(null, kv.Value);
        Scenes.RegisterAll();
    }

    public void Dispose()
    {
        Assert.Empty(Host.Errors);
    }

    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

    protected static GameObject Go(string name) => Find<Transform>(name).gameObject;

    protected static void Click(string button)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == button).onClick.Invoke();
        Host.Step();
    }

    /// <summary>Taps the key and runs the frame that sees it.</summary>
    protected static void Key(KeyCode key)
    {
        Host.Tap(key);
        Host.Step();
    }

    protected static string Text(string name) => Find<TMP_Text>(name).text;

    /// <summary>Whether an OnGUI label of the last frame holds the text.</summary>
    protected static bool Shown(string text) => Host.GuiLabels.Any(l => l.Contains(text));
}
