/*
 * Drives the game's scripts from text commands in place of Unity's player loop. Boot makes Build
 * the engine's scene builder, runs the game assembly's start-up hooks and loads Title. From then
 * on every scene load ends in Build, which creates that scene's objects and its camera layer. Run
 * turns one line into one of these: a scene load, a click, a message, a key, a faked collision, a
 * number of frames or a Show listing. The state these steps share lives in the engine: its object
 * list, frame clock, queued scene and the prefs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: runs the start-up hooks, builds each scene by name when it loads (only the
/// objects the scripts look up), and runs the commands of shared/DESIGN.md at 60 frames a second.
/// </summary>
public static class Host {
    public static void Boot() {
        // Set before any load, so the Title load below and every later load end in Build.
        Engine.sceneBuilder = Build;
        // Runs the static RuntimeInitializeOnLoadMethod hooks of the assembly that holds
        // AdManager, before any scene exists.
        Engine.Boot(typeof(AdManager).Assembly);
        Run("scene Title");
    }

    // One command; a bad line prints why and is skipped.
    public static void Run(string line) {
        // A blank or all-space line splits into no words, so FirstOrDefault gives null and the
        // line does nothing.
        string[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (args.FirstOrDefault()) {
                case null:
                    break;
                case "scene":
                    // Only the listed names and Stage1 to Stage20 pass: Stage20 matches, while
                    // Stage0 and Stage21 throw.
                    if (!Regex.IsMatch(args[1], "^(Title|Select|Result|Clear|Help|Edit|Stage([1-9]|1[0-9]|20))$")) {
                        throw new ArgumentException("no scene " + args[1]);
                    }
                    // The load takes effect at the frame's end; the next frame runs Start.
                    SceneManager.LoadScene(args[1]);
                    // The first frame still runs the old scene's scripts and then swaps scenes;
                    // the second runs Start and then one Update of the new scripts.
                    Engine.Frame();
                    Engine.Frame();
                    break;
                case "click":
                    // The rest of the line is the name, so names with spaces work; an object with
                    // no Button gives null, which throws.
                    Button button = Find(string.Join(" ", args[1..])).GetComponent<Button>() ?? throw new ArgumentException(args[1] + " is no button");
                    button.onClick.Invoke();
                    break;
                case "send":
                    // send NAME METHOD [N]; NAME may hold spaces (Main Camera).
                    int method = args.Length > 3 && int.TryParse(args[^1], out _) ? args.Length - 2 : args.Length - 1;
                    Find(string.Join(" ", args[1..method])).SendMessage(args[method], method < args.Length - 1 ? int.Parse(args[^1]) : null);
                    break;
                case "key":
                    // The key counts as down only during the next frame, since Frame clears input
                    // at its end; a wait must follow for scripts to see it.
                    Input.Press(args[1]);
                    break;
                case "keyup":
                    Input.Release(args[1]);
                    break;
                case "hit":
                    Hit(args[1], new Vector2(Number(args[2]), Number(args[3])), Number(args[4]));
                    break;
                case "wait":
                    // Seconds become whole frames by rounding: wait 1 is 60 frames, wait 0.01 is
                    // 0.6 and so 1 frame, and wait 0.005 is 0.3 and so none.
                    for (int i = (int)Math.Round(Number(args[1]) / Engine.DELTA_TIME); i > 0; --i) {
                        Engine.Frame();
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    throw new ArgumentException("unknown command " + args[0]);
            }
        } catch (IndexOutOfRangeException) {
            Console.WriteLine("bad line: missing argument: " + line);
        } catch (Exception e) {
            Console.WriteLine("bad line: " + e.Message);
        }
    }

    private static float Number(string text) {
        // Invariant culture, so 0.5 parses the same on machines that write decimals with a comma.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static GameObject Find(string name) {
        // GameObject.Find skips inactive objects, so an inactive target counts as missing.
        return GameObject.Find(name) ?? throw new ArgumentException("no object " + name);
    }

    // The balloon touches the object tagged tag; no contact once its collider is off.
    private static void Hit(string tag, Vector2 normal, float relativeSpeedY) {
        // The first active object in creation order with that tag is the one touched.
        GameObject other = Engine.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag) ?? throw new ArgumentException("nothing tagged " + tag);
        GameObject player = Find("PlayerObj");
        if (!player.GetComponent<Collider2D>().enabled) {
            Console.WriteLine("no contact: the balloon's collider is off");
            return;
        }
        ContactPoint2D contact = new ContactPoint2D { normal = normal, relativeVelocity = new Vector2(0, relativeSpeedY) };
        // Sent as a message, so each script on the balloon with OnCollisionEnter2D receives the
        // one contact.
        player.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other, contacts = new[] { contact } });
    }

    private static void Show() {
        foreach (GameObject obj in Engine.objects) {
            string line = obj.name + " " + obj.transform.position + (obj.activeSelf ? "" : " inactive");
            foreach (Component component in obj.GetComponents<Component>()) {
                // Each component adds at most one part: a Transform only when its y scale isn't 1,
                // a collider only when it is off; other components add nothing.
                line += component switch {
                    Transform t when t.localScale.y != 1 => " scale=" + t.localScale,
                    SpriteRenderer r => " sprite=" + r.sprite?.name,
                    Image i => " image=" + i.sprite?.name + (i.enabled ? "" : " hidden"),
                    RawImage r => " texture=" + r.texture?.name,
                    Text t => " text=" + t.text,
                    Rigidbody2D b => " velocity=" + b.velocity + " spin=" + b.angularVelocity,
                    Collider2D c when !c.enabled => " collider-off",
                    _ => ""
                };
            }
            Console.WriteLine(line);
        }
        Console.WriteLine("prefs:" + string.Concat(PlayerPrefs.values.Select(p => " " + p.Key + "=" + p.Value)));
    }

    // Objects a script finds in Awake are made before that script's component.
    private static void Build(string scene) {
        // Any other name builds the stage; Run lets only Stage1 to Stage20 through, but scripts
        // may load other names.
        switch (scene) {
            case "Title":
                BuildTitle();
                break;
            case "Select":
                BuildSelect();
                break;
            case "Result":
                Layer(typeof(ResultLayer));
                break;
            case "Clear":
                new GameObject("audien_19", typeof(Rigidbody2D));
                Layer(typeof(ClearLayer));
                break;
            case "Help":
                Layer(typeof(HelpLayer));
                break;
            case "Edit":
                GameObject canvas = new GameObject("Canvas");
                foreach (string name in new[] { "BtnOn0", "BtnOn1", "BtnOff0", "BtnOff1" }) {
                    Picture(canvas, name);
                }
                // Only the two sound pictures get Buttons, so only they can be clicked.
                Picture(canvas, "BtnSoundOn").gameObject.AddComponent<Button>();
                Picture(canvas, "BtnSoundOff").gameObject.AddComponent<Button>();
                Layer(typeof(EditLayer));
                break;
            default:
                BuildStage();
                break;
        }
    }

    private static void BuildTitle() {
        GameObject canvas = new GameObject("Canvas");
        for (int i = 1; i <= 4; ++i) {
            Picture(canvas, "LocalIcon" + i);
        }
        // The lists are filled after AddComponent has run the layer's Awake, so the layer can use
        // them from Start on, which runs next frame.
        TitleLayer layer = Layer(typeof(TitleLayer)).GetComponent<TitleLayer>();
        layer._iconList = Enumerable.Range(1, 4).Select(i => Child(canvas, "Icon" + i, typeof(RawImage)).GetComponent<RawImage>()).ToArray();
        layer._iconNameList = Enumerable.Range(1, 4).Select(i => Child(canvas, "IconName" + i, typeof(Text)).GetComponent<Text>()).ToArray();
        layer._iconNew = Picture(canvas, "IconNew");
    }

    private static void BuildSelect() {
        GameObject canvas = new GameObject("Canvas", typeof(CanvasBase));
        Picture(canvas, "BtnKey");
        Picture(canvas, "BtnRed");
        for (int i = 1; i <= 20; ++i) {
            GameObject button = Picture(canvas, "Btn" + i).gameObject;
            button.AddComponent<Button>();
            // Each of Btn1 to Btn20 gets a Label child showing its number.
            Child(button, "Label", typeof(Text)).GetComponent<Text>().text = i.ToString();
        }
        Layer(typeof(SelectLayer)).GetComponent<SelectLayer>()._canvasBase = canvas.GetComponent<CanvasBase>();
    }

    private static void BuildStage() {
        GameObject canvas = new GameObject("GameCanvas", typeof(CanvasBase));
        Picture(canvas, "TestBanner");
        Child(canvas, "MojiMiss", typeof(Text), typeof(MojiManager)).GetComponent<Text>().text = "MISS";
        Child(canvas, "MojiClear", typeof(Text), typeof(MojiManager)).GetComponent<Text>().text = "CLEAR";
        new GameObject("GameBack");
        new GameObject("ParticleBomb3", typeof(ParticleSystem));
        new GameObject("ParticleClear", typeof(ParticleSystem));
        Layer(typeof(GameLayer), "GameCamera");
        // Player comes last in the list, so its Awake already finds the renderer, body and
        // collider.
        GameObject player = new GameObject("PlayerObj", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D), typeof(Player));
        player.transform.position = new Vector3(0, 8, 0);
        Player script = player.GetComponent<Player>();
        script._rightImg = new Sprite { name = "right" };
        script._leftImg = new Sprite { name = "left" };
        script._missRightImg = new Sprite { name = "miss_right" };
        script._missLeftImg = new Sprite { name = "miss_left" };
        // Sprites are set after Player's Awake; the balloon starts out showing the right sprite.
        player.GetComponent<SpriteRenderer>().sprite = script._rightImg;
        // The tag is set after Spring's Awake has run, so that Awake still sees Untagged.
        new GameObject("Spring", typeof(Spring)).tag = "Spring";
        new GameObject("Goal").tag = "Goal";
        new GameObject("Needle").tag = "Needle";
        new GameObject("Ground");
    }

    // The layer sits on the camera object.
    private static GameObject Layer(Type layer, string name = "Main Camera") {
        // Camera precedes the layer, so LayerBase's Awake finds it.
        return new GameObject(name, typeof(Camera), layer);
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components) {
        GameObject child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    // An Image whose sprite is named after it.
    private static Image Picture(GameObject parent, string name) {
        Image image = Child(parent, name, typeof(Image)).GetComponent<Image>();
        image.sprite = new Sprite { name = name };
        return image;
    }
}
