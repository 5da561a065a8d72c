using EvolveGames;
using TMPro;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
    static GameObject Obj(string name, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        return g;
    }

    static T Zone<T>(string name, Vector3 position, float size = 2f) where T : Component
    {
        var g = new GameObject(name);
        g.transform.position = position;
        var box = g.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * size;
        return g.AddComponent<T>();
    }

    static void Walk(float axis, float seconds)
    {
        Host.SetAxis("Vertical", axis);
        Host.Run(seconds);
        Host.SetAxis("Vertical", 0);
        Host.Step();
    }

    static dialog_system Dialog(Vector3 position, params string[] lines)
    {
        var canvas = Scenes.Canvas().transform;
        var d = Zone<dialog_system>("Dialog", position);
        d.text = Scenes.Panel("DialogPanel", canvas);
        d.text_dialog = Scenes.Text("DialogText", d.text.transform, "");
        d.message = lines;
        d.messageeng = lines;
        d.text.SetActive(false);
        return d;
    }

    [Fact]
    public void DialogSystemPagesWhilePlayerWalksInside()
    {
        Scenes.Ground();
        Scenes.Player(Vector3.zero);
        var d = Dialog(new Vector3(0, 1, 4), "Line 0", "Line 1", "Line 2");
        Host.Step();
        Assert.False(d.text.activeSelf);
        Walk(1, 1f);
        Assert.True(d.text.activeSelf);
        Assert.Equal("Line 0", Text("DialogText"));
        Key(KeyCode.Return);
        Assert.Equal("Line 1", Text("DialogText"));
        Walk(-1, 1.5f);
        Assert.False(d.text.activeSelf);
        Key(KeyCode.Return);
        Assert.Equal(1, d.numberDialog);
    }
}
