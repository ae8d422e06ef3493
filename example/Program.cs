// The start: plays the Unity host's part for the game's scripts. It builds MenuScene and GameScene
// as the editor's scenes would hold them, runs the player loop with pointer and key input, does the
// physics' part (it places tail links and reports their contacts) and prints what the game shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.Object;
using static Host;

// Frame calls this builder at the end of the frame in which a load was asked for, so it must be
// set before the first Run.
PlayerLoop.sceneBuilder = Build;
SceneManager.LoadScene("MenuScene");
// Run(0.1f) is 5 frames of 0.02 seconds: the first builds the menu at its end, and the other four
// run the menu's behaviours.
Run(0.1f);
FindObjectOfType<Actions>().SetVolume(true);
Show("sound toggled");
// In the menu test the new scene is up after 0.3 seconds but not after 0.1, so half a second
// covers the wait.
FindObjectOfType<Actions>().LoadScene("GameScene");
Run(0.5f, "Play");
Input.mouseHeld = true;
// With the camera at the origin, 5 units half-height and a 600-pixel screen, 60 pixels make a
// unit, so pixel (500, 240) becomes world point (1.67, -1.00), where HeadController puts Head
// Target.
Input.mousePosition = new Vector3(500, 240);
Run(0.5f, "pointer held");
Input.mouseHeld = false;
// Only live objects are searched, so this finds the clamp copied into the current part rather than
// the template; an empty result throws here.
var clamp = GameObject.FindGameObjectsWithTag("Clamp")[0].transform.position;
// Links 18 to 22 are the only ones within Reach of the clamp's centre, at offsets 0.3, 0.15, 0,
// -0.15 and -0.3.
Lay(i => Through(clamp, i));
Run(0.1f, "tail through a clamp");
var knob = GameObject.FindGameObjectsWithTag("Knob")[0].transform.position;
// Every link is 0.3 from the knob, inside Reach, and 3 units from the clamp, so links whose
// TriggerCollider holds the clamp get a trigger exit.
Lay(i => Around(knob, i));
Run(0.1f, "tail around a knob");
// The jellyfish is untagged, so it is found by type; links 18 to 22 reach its trigger, and no link
// stays near the knob.
Lay(i => Through(FindObjectOfType<Medusa>().transform.position, i));
Run(0.1f, "tail in a jellyfish");
// GetKeyDown sees this for one frame only, because Frame clears pressed keys after Update.
Input.PressKey(KeyCode.Escape);
Run(0.1f, "Escape");
FindObjectOfType<MainLogic>().Resume();
Run(0.1f, "Resume");
FindObjectOfType<MainLogic>().Back();
Run(0.5f, "Back");
FindObjectOfType<Actions>().Quit();
Console.WriteLine($"Quit: the app quit is {Application.hasQuit}");

public static class Host
{
    // How near a link's centre must come to an item's to touch it.
    public const float Reach = 0.35f;

    public static void Build(string scene)
    {
        if (scene == "MenuScene")
        {
            new GameObject("Menu").AddComponent<Actions>();
            return;
        }
        new GameObject("Main Camera").AddComponent<Camera>();
        var target = new GameObject("Head Target");
        target.AddComponent<HeadController>();
        // Kept as a prefab, so FindObjectsOfType sees only this template's copies, never the
        // template itself.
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
        // A live object's Awake runs inside AddComponent, before TailTemplate is set here; fields
        // set in Build can first be read from Start, which the next frame calls.
        head.AddComponent<Head>().TailTemplate = link.AddComponent<Tail>();
        var pursuit = head.AddComponent<Pursuit>();
        pursuit.Target = target;
        pursuit.IsMove = true;

        var main = new GameObject("MainLogic");
        main.AddComponent<NotificationView>().Text = Make<Text>("Notification", false);
        var generator = main.AddComponent<LevelGenerator>();
        // Send skips disabled behaviours, so no part is placed until the generator is enabled; the
        // tests find it enabled once the scene runs.
        generator.enabled = false;
        // Clamp and jellyfish get a Collider2D, which Lay treats as a trigger; the knob gets a
        // Rigidbody2D, found by its Knob tag as a collision body.
        GameObject[] items = { Item<Clamp, Collider2D>("Clamp"), Item<Knob, Rigidbody2D>("Knob"), Item<Medusa, Collider2D>("Untagged") };
        generator.Parts = Enumerable.Range(0, 3).Select(k => Part(k, items)).ToArray();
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

    static GameObject Item<T, TBody>(string tag) where T : Component, new() where TBody : Component, new()
    {
        var item = new GameObject(typeof(T).Name) { isPrefab = true, tag = tag };
        item.AddComponent<T>();
        item.AddComponent<TBody>();
        return item;
    }

    // A level part: a clamp, a knob and a jellyfish, each placed by a PrefabInstantiate.
    static GameObject Part(int k, GameObject[] items)
    {
        var part = new GameObject("Part " + k) { isPrefab = true };
        for (var i = 0; i < items.Length; i++)
        {
            var spot = new GameObject(items[i].name);
            spot.transform.parent = part.transform;
            // x is -3, 0 and 3 for clamp, knob and jellyfish; y is 2 for even parts and 3 for odd
            // ones, so part 1 sits one unit higher.
            spot.transform.position = new Vector3(3 * i - 3, 2 + k % 2);
            spot.AddComponent<PrefabInstantiate>().Template = items[i];
        }
        return part;
    }

    public static void Run(float seconds, string step = null)
    {
        // The frame count is seconds × 50, rounded: 0.1 gives 5 frames and 0.5 gives 25.
        for (var frame = 0; frame < MathF.Round(seconds * 50); frame++)
        {
            PlayerLoop.Frame(0.02f);
        }
        if (step != null)
        {
            Show(step);
        }
    }

    // Does the physics' part: places link i at path(i) and reports the contacts that start and end,
    // a trigger with a clamp or jellyfish, a collision with a knob's body.
    public static void Lay(Func<int, Vector2> path)
    {
        // Live Tail components in creation order, with the prefab template left out; this order
        // decides which link gets path(i).
        var links = FindObjectsOfType<Tail>();
        var triggers = FindObjectsOfType<Collider2D>().Where(c => !c.GetComponent<Tail>()).ToArray();
        var bodies = GameObject.FindGameObjectsWithTag("Knob").Select(o => o.GetComponent<Rigidbody2D>()).ToArray();
        for (var i = 0; i < links.Length; i++)
        {
            var link = links[i];
            link.GetComponent<Rigidbody2D>().position = path(i);
            // Only the first item within Reach counts, so a link reports at most one trigger and
            // one body at a time, each compared with its TriggerCollider or CollisionBody.
            Report(link, link.TriggerCollider, triggers.FirstOrDefault(c => Near(c, link)), "Trigger", c => c);
            Report(link, link.CollisionBody, bodies.FirstOrDefault(b => Near(b, link)), "Collision", b => new Collision2D { rigidbody = b });
        }
    }

    static void Report<T>(Tail link, T was, T now, string contact, Func<T, object> message) where T : UnityEngine.Object
    {
        // This is a reference comparison: a link still on the same item, or still on none, sends
        // nothing, and a move straight from one item to another sends the exit before the enter.
        if (now != was)
        {
            if (was)
            {
                link.SendMessage($"On{contact}Exit2D", message(was));
            }
            if (now)
            {
                link.SendMessage($"On{contact}Enter2D", message(now));
            }
        }
    }

    // Link i on a line down through the item, link 20 at its centre, 0.15 apart.
    public static Vector2 Through(Vector3 item, int i) => new Vector2(item.x, item.y + 3 - i * 0.15f);

    // Link i on a circle of radius 0.3 round the item, turning 0.5 radians a link.
    public static Vector2 Around(Vector3 item, int i) => new Vector2(item.x + 0.3f * MathF.Cos(i * 0.5f), item.y + 0.3f * MathF.Sin(i * 0.5f));

    static bool Near(Component item, Component link) => Vector2.Distance(item.transform.position, link.transform.position) < Reach;

    public static void Show(string step)
    {
        var logic = FindObjectOfType<MainLogic>();
        var game = "";
        if (logic)
        {
            var notice = logic.GetComponent<NotificationView>().Text;
            game = $" | head at {FindObjectOfType<Head>().transform.position}, line of {FindObjectOfType<LineRenderer>().positionCount} points"
                + $" | label \"{logic.ScoresLabels[0].text}\" | lives {logic.Health}, notice \"{(notice.gameObject.activeSelf ? notice.text : "")}\""
                + $" | paused {logic.PausePanel.activeSelf}";
        }
        Console.WriteLine($"{step}: {SceneManager.GetActiveScene().name}{game} | volume {AudioListener.volume}"
            + $" | saved last {PlayerPrefs.GetInt("LastScores")}, best {PlayerPrefs.GetInt("BestScores")}");
    }
}
