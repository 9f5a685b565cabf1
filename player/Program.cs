// The start: a console program that plays Unity's part. It registers the scenes and popups, loads Scene_Intro,
// then reads one command a line (show, call, wait, drag, tap, key, focus, net, quit) and runs simulated frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Echoes each input line before running it. An exception from one command is printed and the
    /// loop moves on to the next line.
    /// </summary>
    public static void Main(string[] args)
    {
        bool started = false;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                // the device's network state may be set before the game's first frame
                if (!started && !line.TrimStart().StartsWith("net "))
                {
                    started = true;
                    Start();
                }
                if (!Run(line))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                // Reflection calls made through Call wrap thrown exceptions in
                // TargetInvocationException, so the inner message is printed when there is one.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            // URLs opened during the command are printed once and then cleared, so each URL
            // appears under the command that opened it.
            Host.OpenedUrls.ForEach(url => Console.WriteLine("open url: " + url));
            Host.OpenedUrls.Clear();
            if (Host.QuitRequested)
            {
                Console.WriteLine("the game quit");
                break;
            }
        }
    }

    public static void Start()
    {
        // Registration must come first: loading Scene_Intro looks up its builder by name. The
        // frame that follows runs the first update.
        Layouts.RegisterAll();
        SceneManager.LoadScene("Scene_Intro");
        Host.Frame();
    }

    public static bool Run(string line)
    {
        // Repeated spaces are ignored and a blank line does nothing. A command missing its words
        // throws IndexOutOfRangeException, which Main catches.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return true;
        }
        switch (w[0])
        {
            case "show":
                Console.Write(Show());
                break;
            case "call":
                // w[1] is the target, w[2] the method name, and every later word is one argument.
                // One frame then runs, so effects of the call take hold before the next command.
                object result = Call(w[1], w[2], w.Skip(3).ToArray());
                Host.Frame();
                if (result != null)
                {
                    Console.WriteLine(result);
                }
                break;
            case "wait":
                // The number of seconds is parsed with the invariant culture, so "wait 0.5" works
                // under any locale.
                Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "drag":
                Drag(Find(w[1]), Find(w[2]));
                break;
            case "tap":
                // A tap takes two frames: one with the touch down and one after it is released.
                Host.Touch(true);
                Host.Frame();
                Host.Touch(false);
                Host.Frame();
                break;
            case "key":
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Host.Frame();
                break;
            case "focus":
                Host.Focus(bool.Parse(w[1]));
                Host.Frame();
                break;
            case "net":
                // "on" means reachable over a local network. Any other word means not reachable.
                Application.internetReachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "quit":
                // Focus is lost and one frame runs before quitting, so focus-loss handlers run
                // before Main stops.
                Host.Focus(false);
                Host.Frame();
                return false;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
        return true;
    }

    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // Lists active popups from lowest to highest panel depth. Every active Popup_Base needs a
        // UIPanel; Layout.Scene gives each popup root one.
        List<string> popups = Active(typeof(Popup_Base)).OrderBy(p => p.GetComponent<UIPanel>().depth).Select(p => p.GetType().Name).ToList();
        sb.AppendLine("popups: " + string.Join(", ", popups));
        foreach (GameObject go in Host.Objects.Where(o => o.activeInHierarchy))
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
            {
                sb.AppendLine(Path(go.transform) + " = \"" + label.text + "\"");
            }
            UISprite sprite = go.GetComponent<UISprite>();
            if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
            {
                // The sprite's colour is printed only when it is not white.
                sb.AppendLine(Path(go.transform) + " [" + sprite.spriteName + "]" + (sprite.color.Equals(Color.white) ? "" : " " + sprite.color));
            }
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                sb.AppendLine(Path(go.transform) + " " + renderer.color);
            }
        }
        List<string> sounds = AudioController.Played;
        // Prints at most the last five sounds. With 8 played it skips 3, and with 3 played it
        // skips none.
        sb.AppendLine("sounds: " + string.Join(", ", sounds.Skip(Math.Max(0, sounds.Count - 5))));
        return sb.ToString();
    }

    public static object Call(string target, string method, params string[] args)
    {
        Component c = Find(target);
        // Takes the first public or non-public instance method whose name and parameter count
        // match. First throws when none does.
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .First(x => x.Name == method && x.GetParameters().Length == args.Length);
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType;
            // A GameObject argument resolves to the newest active object with that name. Enum
            // arguments are parsed by member name, and everything else goes through
            // Convert.ChangeType with the invariant culture.
            values[i] = t == typeof(GameObject) ? Host.Objects.Last(o => o.activeInHierarchy && o.name == args[i])
                : t.IsEnum ? Enum.Parse(t, args[i])
                : Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
        }
        return m.Invoke(c, values);
    }

    // <Type>[#n]: the n-th active instance in creation order (from 0), or the newest.
    public static Component Find(string target)
    {
        // "Scene_Basket#1" picks the second active Scene_Basket, while "Scene_Basket" picks the
        // newest. An index past the end throws.
        string[] parts = target.Split('#');
        List<Component> all = Active(FindType(parts[0]));
        if (all.Count == 0)
        {
            throw new InvalidOperationException("no active " + parts[0]);
        }
        return parts.Length > 1 ? all[int.Parse(parts[1])] : all[all.Count - 1];
    }

    public static void Drag(Component from, Component onto)
    {
        // Presses the source, moves the mouse onto the target, sends a drag and runs a frame, then
        // releases.
        from.SendMessage("OnPress", true);
        Host.mousePosition = onto.transform.position;
        from.SendMessage("OnDrag", Vector2.zero);
        Host.Frame();
        // The frame may destroy the source. Unity's == treats a destroyed object as null, so the
        // release is skipped in that case.
        if (from != null)
        {
            from.SendMessage("OnPress", false);
        }
        Host.Frame();
    }

    static List<Component> Active(Type type)
    {
        // The enabled check applies only to Behaviours. Components such as Transform or colliders
        // count whenever their object is active.
        return Host.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents(type))
            .Where(c => !(c is Behaviour b) || b.enabled).ToList();
    }

    static Type FindType(string name)
    {
        // Assembly.GetType needs the full type name, namespace included. The game's assembly is
        // searched first, and First throws if no assembly knows the name.
        return new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly, typeof(Program).Assembly }
            .Select(a => a.GetType(name)).First(t => t != null);
    }

    static string Path(Transform t)
    {
        // Joins names from the root down, giving paths such as
        // Popup_Shop/panel_box/obj_freeBox/label.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
