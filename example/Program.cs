// Plays Unity's part: builds the scenes, then plays a frame for each line of standard input and prints the state.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// LoadScene only records the scene name, and the scene is built when the first Frame.Step
    /// starts, so Register must fill the builders before then. The invariant culture makes State's
    /// F formats print a dot as the decimal mark.
    /// </summary>
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        bool quit = false;
        // The flag is checked before each read. The frame that calls Application.Quit still prints
        // its state, and the next input line is never read.
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("MainMenu");
        string line;
        while (!quit && (line = System.Console.ReadLine()) != null)
        {
            // Each input line is one frame of a fixed 1/60 s, whatever the real time.
            Frame.Step(Scenes.Held(line), 1 / 60f);
            System.Console.WriteLine(Scenes.State());
        }
    }
}

// The objects of the game's scenes, as Unity's scene loading would build them
public static class Scenes
{
    /// <summary>
    /// The scene builders fill these fields and replace them each time their scene loads. After a
    /// switch, the other scene's fields still refer to objects that are no longer in SceneManager's
    /// list.
    /// </summary>
    public static MenuButtonController controller;
    public static Animator[] buttons;
    public static Spincent spincent;
    public static Transform camera;
    public static GameObject[] pieces;

    public static void Register()
    {
        SceneManager.builders["MainMenu"] = BuildMenu;
        SceneManager.builders["MainScene"] = BuildMainScene;
    }

    // "Fire1 Horizontal=-1": a bare name holds a button or sets an axis to 1, Name=value sets an axis
    public static Dictionary<string, float> Held(string line) =>
        line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(name => name.Split('='))
            .ToDictionary(name => name[0], name => name.Length > 1 ? float.Parse(name[1], CultureInfo.InvariantCulture) : 1);

    /// <summary>
    /// The active scene's name picks the format. The MainScene line reads Spincent's private
    /// activeStrand field through reflection.
    /// </summary>
    public static string State()
    {
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            return $"MainMenu index {controller.index}" + string.Concat(buttons.Select((a, i) => $" | button {i} selected {a.GetBool("selected")} pressed {a.GetBool("pressed")}"));
        }
        Transform s = spincent.transform;
        var strand = (GameObject)Field(spincent, "activeStrand").GetValue(spincent);
        // The Spincent object has no Animator of its own, so this finds the one on its
        // SpincentSprite child.
        string walk = spincent.GetComponentInChildren<Animator>().GetBool("Walk") ? "Walk" : "Idle";
        // Strand length is the strand's y scale. The count takes root objects named
        // "strand(Clone)", the name Instantiate gives, so the "strand" template is not counted.
        return $"MainScene | spincent {s.position.x:F3},{s.position.y:F3} facing {s.eulerAngles.z:F0} {walk} on {s.parent.gameObject.name}"
            + $" | strand {(strand == null ? "none" : strand.transform.localScale.y.ToString("F4"))}"
            + $" | strands {SceneManager.GetActiveScene().GetRootGameObjects().Count(o => o.name == "strand(Clone)")}"
            + $" | camera {camera.position.x:F3},{camera.position.y:F3}"
            + string.Concat(pieces.Select(p => $" | {p.name} layer {p.layer} spring {p.GetComponent<SpringJoint2D>().distance:F4}"));
    }

    private static void BuildMenu()
    {
        var menu = new GameObject("MenuButtonController");
        menu.AddComponent<AudioSource>();
        controller = menu.AddComponent<MenuButtonController>();
        Set(controller, "maxIndex", 1);
        buttons = new Animator[2];
        for (int i = 0; i < 2; i++)
        {
            var button = new GameObject("Button" + i);
            buttons[i] = button.AddComponent<Animator>();
            var functions = button.AddComponent<AnimatorFunctions>();
            Set(functions, "menuButtonController", controller);
            var menuButton = button.AddComponent<MenuButton>();
            Set(menuButton, "menuButtonController", controller);
            Set(menuButton, "animator", buttons[i]);
            Set(menuButton, "animatorFunctions", functions);
            Set(menuButton, "thisIndex", i);
            // Only Button0 gets a StartButton, and ButtonAnimation sends PlayGame only from an
            // object that has one.
            if (i == 0)
            {
                button.AddComponent<StartButton>();
            }
            // It is added after MenuButton, so the frame step calls its Update later in the same
            // frame. That is also after every Update on the controller object, which was created
            // first.
            var animation = button.AddComponent<ButtonAnimation>();
            animation.select = new AudioClip { name = "select" };
            animation.press = new AudioClip { name = "press" };
        }
    }

    private static void BuildMainScene()
    {
        // Canvas1 sits at the origin, Canvas2 1.8 to its right and Canvas3 4 above. Spincent
        // starts on Canvas1 at the world origin.
        pieces = new[] { Piece("Canvas1", 0, 0), Piece("Canvas2", 1.8f, 0), Piece("Canvas3", 0, 4) };
        var body = new GameObject("Spincent") { layer = 8 };
        body.transform.parent = pieces[0].transform;
        body.AddComponent<CircleCollider2D>().radius = 0.1f;
        body.AddComponent<AudioSource>();
        spincent = body.AddComponent<Spincent>();
        // Every public AudioClip field gets a clip named after the field, so the printed sound
        // lines carry field names such as shot1 or webSplat.
        foreach (var clip in typeof(Spincent).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            clip.SetValue(spincent, new AudioClip { name = clip.Name });
        }
        spincent.strand = new GameObject("strand");
        spincent.strandCap = new GameObject("strandCap");
        var sprite = new GameObject("SpincentSprite");
        sprite.transform.parent = body.transform;
        sprite.AddComponent<Animator>();
        var follower = new GameObject("Main Camera");
        follower.transform.position = new Vector3(0, 0, -10);
        follower.AddComponent<CameraFollow>().Spincent = body;
        camera = follower.transform;
    }

    private static GameObject Piece(string name, float x, float y)
    {
        var piece = new GameObject(name) { layer = 9 };
        piece.transform.position = new Vector3(x, y, 0);
        piece.AddComponent<Rigidbody2D>();
        // Each piece's trigger circle has radius 1 and Spincent's has 0.1, so a piece gets trigger
        // messages while their centres are less than 1.1 apart.
        var collider = piece.AddComponent<CircleCollider2D>();
        collider.radius = 1;
        collider.isTrigger = true;
        piece.AddComponent<SpringJoint2D>().distance = 3;
        piece.AddComponent<PieceOfCanvas>().leadTime = 3;
        return piece;
    }

    // Sets a serialized field, private or not, as Unity's scene loading does
    private static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);
    /// <summary>
    /// GetField gives null for a name the runtime type lacks, and Set then throws. Private fields
    /// declared in a base class are not found either.
    /// </summary>
    private static FieldInfo Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
}

// Plays the buttons' animations: entering a state fires its animation events
public class ButtonAnimation : MonoBehaviour
{
    public AudioClip select;
    public AudioClip press;
    /// <summary>
    /// This holds the last state shown, so sounds and PlayGame fire once on entering a state rather
    /// than on every frame it lasts.
    /// </summary>
    private string state = "normal";

    void Update()
    {
        var animator = GetComponent<Animator>();
        string next = animator.GetBool("pressed") ? "pressed" : animator.GetBool("selected") ? "selected" : "normal";
        if (next != state && next != "normal")
        {
            // Entering selected plays select and entering pressed plays press; going back to
            // normal is silent. SendMessage reaches PlaySound on every MonoBehaviour of the button
            // that defines it.
            gameObject.SendMessage("PlaySound", next == "pressed" ? press : select);
        }
        if (next != state && next == "pressed" && GetComponent<StartButton>() != null)
        {
            gameObject.SendMessage("PlayGame");
        }
        state = next;
    }
}
