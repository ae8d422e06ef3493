// The start: plays the Unity host's part for the game's scripts. It builds MenuScene and GameScene
// as the editor's scenes would hold them, runs the player loop with pointer and key input, does the
// physics' part (it places tail links and reports their contacts) and prints what the game shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

PlayerLoop.sceneBuilder = Host.Build;
SceneManager.LoadScene("MenuScene");
Host.Run(0.1f);
Object.FindObjectOfType<Actions>().SetVolume(true);
Host.Show("sound toggled");
Object.FindObjectOfType<Actions>().LoadScene("GameScene");
Host.Run(0.5f);
Host.Show("Play");
Input.mouseHeld = true;
Input.mousePosition = new Vector3(500, 240);
Host.Run(0.5f);
Input.mouseHeld = false;
Host.Show("pointer held");
var clamp = GameObject.FindGameObjectsWithTag("Clamp")[0].transform.position;
Host.Lay(i => new Vector2(clamp.x, clamp.y + 3 - i * 0.15f));
Host.Run(0.1f);
Host.Show("tail through a clamp");
var knob = GameObject.FindGameObjectsWithTag("Knob")[0].transform.position;
Host.Lay(i => new Vector2(knob.x + 0.3f * MathF.Cos(i * 0.5f), knob.y + 0.3f * MathF.Sin(i * 0.5f)));
Host.Run(0.1f);
Host.Show("tail around a knob");
var jellyfish = Object.FindObjectOfType<Medusa>().transform.position;
Host.Lay(i => new Vector2(jellyfish.x, jellyfish.y + 3 - i * 0.15f));
Host.Run(0.1f);
Host.Show("tail in a jellyfish");
Input.PressKey(KeyCode.Escape);
Host.Run(0.1f);
Host.Show("Escape");
Object.FindObjectOfType<MainLogic>().Resume();
Host.Run(0.1f);
Host.Show("Resume");
Object.FindObjectOfType<MainLogic>().Back();
Host.Run(0.5f);
Host.Show("Back");
Object.FindObjectOfType<Actions>().Quit();
Console.WriteLine($"Quit: the app quit is {Application.hasQuit}");

public static class Host
{
    /// <summary>
    /// How near a link's centre must come to an item's to touch it.
    /// </summary>
    public const float Reach = 0.35f;

    public static void Build(string scene)
    {
        if (scene == "MenuScene")
        {
            new GameObject("Menu").AddComponent<Actions>();
            return;
        }
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var target = new GameObject("Head Target");
        target.AddComponent<HeadController>();
        var link = new GameObject("Tail") { isPrefab = true };
        link.AddComponent<Rigidbody2D>();
        link.AddComponent<Collider2D>();
        var head = new GameObject("Head");
        head.AddComponent<Rigidbody2D>();
        head.AddComponent<LineRenderer>().colorGradient = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0) },
            alphaKeys = new[] { new GradientAlphaKey(1, 0) },
        };
        head.AddComponent<Head>().TailTemplate = link.AddComponent<Tail>();
        var pursuit = head.AddComponent<Pursuit>();
        pursuit.Target = target;
        pursuit.IsMove = true;

        var main = new GameObject("MainLogic");
        main.AddComponent<NotificationView>().Text = Make<Text>("Notification", false);
        var generator = main.AddComponent<LevelGenerator>();
        generator.enabled = false;
        GameObject clampItem = Item<Clamp>("Clamp"), knobItem = Item<Knob>("Knob"), jellyfishItem = Item<Medusa>("Untagged");
        generator.Parts = Enumerable.Range(0, 3).Select(k => Part(k, clampItem, knobItem, jellyfishItem)).ToArray();
        var logic = main.AddComponent<MainLogic>();
        logic.PlusOneText = Enumerable.Range(0, 3).Select(k => Make<Text>("+1", false).gameObject).ToArray();
        logic.ScoresLabels = new[] { Make<Text>("Scores"), Make<Text>("Finish Scores") };
        logic.FinishPanel = Make<Image>("Finish Panel", false).gameObject;
        logic.PausePanel = Make<Image>("Pause Panel", false).gameObject;
        logic.HpHint = Make<Image>("HP Hint", false);
        logic.HealthObjects = Enumerable.Range(0, 3).Select(k => Make<Image>("Life").gameObject).ToArray();
        logic.NewRecordText = Make<Text>("New Record", false).gameObject;
        logic.SoundToggle = Make<Toggle>("Sound");
    }

    static T Make<T>(string name, bool active = true) where T : Component, new()
    {
        var ui = new GameObject(name);
        ui.SetActive(active);
        return ui.AddComponent<T>();
    }

    static GameObject Item<T>(string tag) where T : Component, new()
    {
        var item = new GameObject(typeof(T).Name) { isPrefab = true, tag = tag };
        item.AddComponent<T>();
        if (tag == "Knob")
        {
            item.AddComponent<Rigidbody2D>();
        }
        else
        {
            item.AddComponent<Collider2D>();
        }
        return item;
    }

    /// <summary>
    /// A level part: a clamp, a knob and a jellyfish, each placed by a PrefabInstantiate.
    /// </summary>
    static GameObject Part(int k, params GameObject[] items)
    {
        var part = new GameObject("Part " + k) { isPrefab = true };
        for (var i = 0; i < items.Length; i++)
        {
            var spot = new GameObject(items[i].name);
            spot.transform.parent = part.transform;
            spot.transform.position = new Vector3(3 * i - 3, 2 + k % 2);
            spot.AddComponent<PrefabInstantiate>().Template = items[i];
        }
        return part;
    }

    /// <summary>
    /// Runs the player loop in frames of 0.02 s.
    /// </summary>
    public static void Run(float seconds)
    {
        for (var frame = 0; frame < seconds * 50; frame++)
        {
            PlayerLoop.Frame(0.02f);
        }
    }

    /// <summary>
    /// Does the physics' part: places link i at path(i) and reports the contacts that start and
    /// end, a trigger with a clamp or jellyfish, a collision with a knob's body.
    /// </summary>
    public static void Lay(Func<int, Vector2> path)
    {
        var links = Object.FindObjectsOfType<Tail>();
        for (var i = 0; i < links.Length; i++)
        {
            links[i].GetComponent<Rigidbody2D>().position = path(i);
        }
        var triggers = Object.FindObjectsOfType<Collider2D>().Where(c => !c.GetComponent<Tail>()).ToArray();
        var bodies = GameObject.FindGameObjectsWithTag("Knob").Select(o => o.GetComponent<Rigidbody2D>()).ToArray();
        foreach (var link in links)
        {
            var trigger = triggers.FirstOrDefault(c => Near(c, link));
            if (trigger != link.TriggerCollider)
            {
                if (link.TriggerCollider)
                {
                    link.SendMessage("OnTriggerExit2D", link.TriggerCollider);
                }
                if (trigger)
                {
                    link.SendMessage("OnTriggerEnter2D", trigger);
                }
            }
            var body = bodies.FirstOrDefault(b => Near(b, link));
            if (body != link.CollisionBody)
            {
                if (link.CollisionBody)
                {
                    link.SendMessage("OnCollisionExit2D", new Collision2D { rigidbody = link.CollisionBody });
                }
                if (body)
                {
                    link.SendMessage("OnCollisionEnter2D", new Collision2D { rigidbody = body });
                }
            }
        }
    }

    static bool Near(Component item, Component link) => Vector2.Distance(item.transform.position, link.transform.position) < Reach;

    public static void Show(string step)
    {
        var shown = SceneManager.GetActiveScene().name;
        var logic = Object.FindObjectOfType<MainLogic>();
        if (logic)
        {
            var head = Object.FindObjectOfType<Head>();
            var notice = Object.FindObjectOfType<NotificationView>().Text;
            shown += $" | head at {head.transform.position}, line of {head.GetComponent<LineRenderer>().positionCount} points"
                + $" | scores label \"{logic.ScoresLabels[0].text}\" | lives {logic.Health}, notice \"{(notice.gameObject.activeSelf ? notice.text : "")}\""
                + $" | pause panel {(logic.PausePanel.activeSelf ? "shown" : "hidden")}";
        }
        Console.WriteLine($"{step}: {shown} | volume {AudioListener.volume} | saved last {PlayerPrefs.GetInt("LastScores")}, best {PlayerPrefs.GetInt("BestScores")}");
    }
}
