// The start: does the host program's part. It registers the two scenes, loads the menu, then runs
// typed commands (standard input, or a file named as the argument), 50 frames to a game second.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Start runs first so the menu scene exists before the first command. Reading stops at end of
    /// input or once a command has quit. If the input ends without a quit, a final "quit" is run so
    /// the closing frame still happens.
    /// </summary>
    public static void Main(string[] args)
    {
        Start();
        using TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        // The isQuitting test comes first, so no further line is read once a command has quit.
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
            Do(line);
        if (!Application.isQuitting)
            Do("quit");
    }

    /// <summary>A fresh start of the program: no objects, Steam signed out, the menu loaded.</summary>
    public static void Start()
    {
        // Scenes are registered before LoadNow(0) asks for scene 0, the menu built by
        // Scenes.BuildMenu. Shutting down Steam here marks the client signed out and deletes that
        // user's lobby files, so a restart begins without lobbies.
        Engine.Reset();
        SteamClient.Shutdown();
        Engine.RegisterScene(0, Scenes.BuildMenu);
        Engine.RegisterScene(1, Scenes.BuildGame);
        Engine.LoadNow(0);
    }

    /// <summary>
    /// Blank or whitespace-only lines are skipped. Every other line is echoed with "&gt; " and
    /// split on spaces, with runs of spaces collapsed. Format, argument and index errors, such as a
    /// bad number, an unknown key name or a missing word, print "? " with the message and the next
    /// line runs. Other exceptions are not caught and end the run.
    /// </summary>
    public static void Do(params string[] lines)
    {
        foreach (var line in lines.Where(l => l.Trim().Length > 0))
        {
            Console.WriteLine("> " + line);
            try
            {
                Execute(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses with a dot as the decimal separator on any machine
    /// locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Execute(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                // Seconds become a frame count rounded to the nearest frame. At 50 frames a
                // second, "wait 0.5" runs 25 frames and "wait 0.005" rounds 0.25 down to 0 frames.
                // The loop stops early if a frame quits.
                for (int i = 0; i < Mathf.RoundToInt(Number(w[1]) * Engine.FramesPerSecond) && !Application.isQuitting; i++)
                    Engine.Frame();
                break;
            case "key":
                // Key names match KeyCode members without regard to case, so "key escape" and "key
                // Escape" are the same.
                Input.Press(Enum.Parse<KeyCode>(w[1], true));
                break;
            case "axis":
                // The axis name is every word between the command and the last word, rejoined with
                // spaces. So "axis Mouse X 2" sets axis "Mouse X" to 2.
                Input.SetAxis(string.Join(" ", w[1..^1]), Number(w[^1]));
                break;
            case "input":
                // The word count picks the value: two words send null, three a float, and four or
                // more a Vector2 built from words three and four. Any extra words are ignored.
                object value = w.Length switch { 2 => null, 3 => Number(w[2]), _ => new Vector2(Number(w[2]), Number(w[3])) };
                // Only enabled PlayerInput components receive the message, named "On" plus the
                // action word. So "input Jump" calls OnJump on each of them.
                foreach (var input in Object.FindObjectsOfType<PlayerInput>().Where(p => p.enabled))
                    input.SendMessage("On" + w[1], new InputValue(value));
                break;
            case "click":
                // Matching uses the exact runtime type name, not a base type. The optional fourth
                // word is a zero-based index into the matches, in the order FindObjectsOfType
                // returns them.
                var targets = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == w[1]).ToList();
                int n = w.Length > 3 ? int.Parse(w[3]) : 0;
                if (n >= targets.Count)
                    throw new ArgumentException("no active " + w[1] + " number " + n);
                // GetMethod with a type array finds only public parameterless methods. The return
                // value is discarded. An exception thrown inside the method arrives wrapped in
                // TargetInvocationException, which Do does not catch.
                var method = targets[n].GetType().GetMethod(w[2], Type.EmptyTypes) ?? throw new ArgumentException("no method " + w[2]);
                method.Invoke(targets[n], null);
                break;
            case "set":
                // Everything after the object name is the value, joined by single spaces.
                Set(w[1], string.Join(" ", w[2..]));
                break;
            // Guarded cases are tried in order. With no running server, every peer command is
            // refused before its subcommand is read. With a server, an unknown subcommand falls to
            // default and reports "unknown command peer".
            case "peer" when NetworkManager.Singleton == null || !NetworkManager.Singleton.IsServer:
                throw new ArgumentException("no host is running here");
            case "peer" when w[1] == "join":
                Console.WriteLine("peer joined as client " + NetworkManager.Singleton.AcceptRemoteClient());
                break;
            case "peer" when w[1] == "leave":
                // A client id that is not an unsigned number throws FormatException, which Do
                // reports.
                NetworkManager.Singleton.DisconnectClient(ulong.Parse(w[2]));
                break;
            case "show":
                Show();
                break;
            case "quit":
                // One more frame runs after Quit. Main and the wait loop both stop once
                // Application.isQuitting is set.
                Application.Quit();
                Engine.Frame();
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>
    /// Components are tried in the order input field, slider, dropdown. An object with none of them
    /// is left unchanged, without an error. A dropdown takes an integer index and a slider a float.
    /// </summary>
    static void Set(string name, string value)
    {
        // Scenes.Find searches the current canvas, hidden objects included, so values can be set
        // on closed menus.
        var target = Scenes.Find(name) ?? throw new ArgumentException("no object " + name);
        if (target.GetComponent<TMP_InputField>() is TMP_InputField field)
            field.text = value;
        else if (target.GetComponent<Slider>() is Slider slider)
            slider.value = Number(value);
        else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            dropdown.value = int.Parse(value);
    }

    /// <summary>
    /// Texts and cameras are listed only when enabled, and sounds only while playing. Images are
    /// all listed, with "(hidden)" when disabled. Newlines in texts are printed as \n so each entry
    /// stays on one line.
    /// </summary>
    static void Show()
    {
        Console.WriteLine($"  scene {Engine.activeScene}, cursor {Cursor.lockState}, time scale {Time.timeScale}");
        foreach (var text in Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled))
            Console.WriteLine($"  text {text.name}: {text.text.Replace("\n", "\\n")}");
        foreach (var image in Object.FindObjectsOfType<Image>())
            Console.WriteLine($"  image {image.name}: {image.color}{(image.enabled ? "" : " (hidden)")}");
        foreach (var slider in Object.FindObjectsOfType<Slider>())
            Console.WriteLine($"  slider {slider.name}: {slider.value}");
        // A bar is any RectTransform whose name ends in "Bar", such as HealthBar and StaminaBar,
        // reported by width.
        foreach (var bar in Object.FindObjectsOfType<RectTransform>().Where(r => r.name.EndsWith("Bar")))
            Console.WriteLine($"  bar {bar.name}: width {bar.sizeDelta.x:0.#}");
        foreach (var crosshair in Object.FindObjectsOfType<CrosshairController>())
            Console.WriteLine($"  crosshair spread {crosshair.crosshairParts[0].localPosition.y - 3:0.##}");
        foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
            Console.WriteLine($"  camera {cam.name}: position {cam.transform.position} rotation {cam.transform.rotation.eulerAngles} fov {cam.fieldOfView:0.#}");
        foreach (var pc in Object.FindObjectsOfType<PlayerController>())
            Console.WriteLine($"  player Player_{pc.OwnerClientId}{(pc.IsLocalPlayer ? " (you)" : "")}: position {pc.transform.position} health {pc.health.Value} gun {pc.curGun?.weaponName}");
        foreach (var enemy in Object.FindObjectsOfType<EnemyController>())
            Console.WriteLine($"  enemy {enemy.name}: position {enemy.transform.position} health {enemy.health.Value}");
        foreach (var projectile in Object.FindObjectsOfType<Projectile>())
            Console.WriteLine($"  projectile {projectile.name}: position {projectile.transform.position}");
        foreach (var tower in Object.FindObjectsOfType<Tower>())
            Console.WriteLine($"  tower {tower.name}: position {tower.transform.position} health {tower.health}");
        foreach (var door in Object.FindObjectsOfType<Door>())
            Console.WriteLine($"  door {door.name}: {(door.isOpen.Value ? "open" : "closed")}, hinge at {door.doorHinge.localRotation.eulerAngles.y:0.#} degrees");
        foreach (var sound in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
            Console.WriteLine($"  sound {sound.clip.name} at {sound.transform.position}");
        // Effects are found by the "FX_" name prefix that Scenes gives every effect prefab. The
        // prefix still matches instances whose names carry a suffix.
        foreach (var effect in Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("FX_")))
            Console.WriteLine($"  effect {effect.name} at {effect.position}");
    }
}
