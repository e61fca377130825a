// The start: does the Unity player's part. It builds the boot scene, runs frames of 1/30 s and
// takes a user's input from standard input, one command a line:
//   tap NAME [N]   tap the EZ GUI control on the active object NAME (a path as "show" prints it,
//                  or its end; N picks the N-th of several matches, as "show" numbers them),
//                  else the OnGUI button of that text
//   press NAME [N] hold the control down (a combat button, which the game polls) until
//   release NAME [N]   it is let go
//   stick X Z      hold the combat stick toward (X, Z) on the ground (stick 0 0 lets it go)
//   key NAME       press a key for one frame (key Escape is back)
//   wait SECONDS   let that much time pass
//   show           print what a player sees: texts, buttons, the HUD's bars, the units, the camera
//   invite         Game Center's own invite (outside the game) to the other games on the server
//   menu NAME [ARGS]   the editor's context menu: the [ContextMenu("NAME")] method of an active
//                  object, or its method NAME with ARGS (arrays as a,b,c), as GameManager's cheats
//   pause / resume the app goes to the background and comes back (OnApplicationPause)
//   quit           quit (also at the end of input)
// Options: --data-dir DIR (save and preferences, env UNITY_DATA_PATH), --assets DIR (data/),
// --scene NAME [MOVE] (after the boot, play that editor or debug scene; MOVE is the move that
// SkillCameraEditorScene previews, an entry of data/SkillCameraList.json), --tapjoy-points N
// (earned on the offer wall), --seed N (the engine's random seed, so that a fight plays the same
// each run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    const float Step = 1f / 30f;

    public static int Main(string[] args)
    {
        string scene = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data-dir") Environment.SetEnvironmentVariable("UNITY_DATA_PATH", args[++i]);
            else if (args[i] == "--assets") Assets.Dir = args[++i];
            else if (args[i] == "--scene")
            {
                scene = args[++i];
                if (i + 1 < args.Length && !args[i + 1].StartsWith("--")) Scenes.Preview = args[++i];
            }
            else if (args[i] == "--tapjoy-points") AAds.Tapjoy.Points = int.Parse(args[++i]);
            else if (args[i] == "--seed") UnityEngine.Random.seed = int.Parse(args[++i]);
        }
        if (Assets.Dir == null) { Console.Error.WriteLine("no data/ folder found (use --assets DIR)"); return 1; }
        Environment.SetEnvironmentVariable("UNITY_APP_DATA", Assets.Dir);
        LanguageTextManager.StringsPath = System.IO.Path.Combine(Assets.Dir, "strings.json");

        Scenes.BuildBoot();
        Run(60);
        // An editor or debug scene (SkillCameraEditorScene, TestGetUserInfoLib) played on its own;
        // a word after its name is the move the skill camera previews.
        if (scene != null) { Application.LoadLevel(scene); Run(5); }
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null && Do(line)) { }
        Quit();
        return 0;
    }

    /// <summary>Carries out one command line (tests call it too); false for quit.</summary>
    public static bool Do(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int n;
        double secs;
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        Console.WriteLine("> " + line.Trim());
        if (w[0] == "quit") return false;
        else if (w[0] == "tap" && w.Length > 1) Tap(w[1], w.Length > 2 && int.TryParse(w[2], out n) ? n : 1);
        else if ((w[0] == "press" || w[0] == "release") && w.Length > 1)
            Tap(w[1], w.Length > 2 && int.TryParse(w[2], out n) ? n : 1, w[0]);
        else if (w[0] == "stick" && w.Length > 2) Stick(F(w[1]), F(w[2]));
        else if (w[0] == "key" && w.Length > 1) Key(w[1]);
        else if (w[0] == "wait" && w.Length > 1 && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out secs))
            Run((int)Math.Ceiling(secs / Step));
        else if (w[0] == "show") Show();
        else if (w[0] == "invite") GameCenterApp.Invite();
        else if (w[0] == "menu" && w.Length > 1) Menu(line.Trim().Substring(4).Trim(), w);
        else if (w[0] == "pause" || w[0] == "resume") EngineLoop.ApplicationPause(w[0] == "pause");
        else Console.WriteLine("commands: tap NAME [N] | press NAME [N] | release NAME [N] | stick X Z | key NAME | wait SECONDS | show | invite | menu NAME [ARGS] | pause | resume | quit");
        Run(5);
        return true;
    }

    /// <summary>Runs that many frames of 1/30 s.</summary>
    public static void Run(int frames)
    {
        for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++) EngineLoop.Frame(Step);
    }

    static float F(string s)
    {
        float f;
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
    }

    // As the inspector's context menu runs a method: the first active behaviour with a
    // parameterless [ContextMenu(name)] method, else one with a method of that name taking the
    // words after it as its arguments.
    static void Menu(string name, string[] w)
    {
        string[] args = new string[w.Length - 2];
        Array.Copy(w, 2, args, 0, args.Length);
        foreach (bool byItem in new[] { true, false })
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    bool match = byItem
                        ? ps.Length == 0 && Array.Exists((ContextMenu[])m.GetCustomAttributes(typeof(ContextMenu), true), c => c.menuItem == name)
                        : m.Name == w[1] && ps.Length == args.Length;
                    if (!match) continue;
                    try
                    {
                        object[] values = new object[ps.Length];
                        for (int i = 0; i < ps.Length; i++) values[i] = Arg(args[i], ps[i].ParameterType);
                        m.Invoke(b, values);
                    }
                    catch (Exception e) { Console.Error.WriteLine("[Exception] " + (e.InnerException ?? e)); }
                    return;
                }
        Console.WriteLine("no menu " + name);
    }

    static object Arg(string s, Type t)
    {
        if (!t.IsArray) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        string[] parts = s.Split(',');
        Array a = Array.CreateInstance(t.GetElementType(), parts.Length);
        for (int i = 0; i < parts.Length; i++) a.SetValue(Arg(parts[i], t.GetElementType()), i);
        return a;
    }

    // A thumb on the combat scene's on-screen stick.
    static void Stick(float x, float z)
    {
        CombatController.JoyStick stick = Object.FindObjectOfType<CombatController.JoyStick>();
        if (stick == null) { Console.WriteLine("no stick"); return; }
        stick.Stick(x != 0f || z != 0f, new Vector3(x, 0f, z).normalized);
    }

    static void Key(string name)
    {
        KeyCode k;
        if (!Enum.TryParse(name, true, out k)) { Console.WriteLine("no key " + name); return; }
        Input.SetKeyDown(k);
        EngineLoop.Frame(Step);
        Input.SetKeyUp(k);
    }

    static void Tap(string name, int n, string how = "tap")
    {
        List<AutoSpriteControlBase> found = new List<AutoSpriteControlBase>();
        foreach (AutoSpriteControlBase c in Object.FindObjectsOfType<AutoSpriteControlBase>())
        {
            string path = PathOf(c.transform);
            if ((path == name || path.EndsWith("/" + name)) && Seen(c.transform)) found.Add(c);
        }
        if (found.Count < n && GUI.Shown.Contains("[" + name + "]")) { GUI.Press = name; return; }
        if (found.Count < n || !Listed(found[n - 1])) { Console.WriteLine("no active control " + name + (n > 1 ? " #" + n : "")); return; }
        try
        {
            if (how == "press") found[n - 1].Press();
            else if (how == "release") found[n - 1].Release();
            else found[n - 1].Tap();
        }
        catch (Exception e) { Console.Error.WriteLine("[Exception] " + e); }
    }

    // Every visible text: SpriteTexts and control labels on active objects, not hidden, that the
    // UI camera sees (Seen). A path met again is numbered (#2, #3...) as "tap PATH N" counts it.
    // Then the sprites that the code shows and hides, the fill of the HUD's health and energy
    // bars (one unit wide when full) and, with a camera rig, where the camera is and its field of
    // view.
    static void Show()
    {
        foreach (UIPanelManager m in Object.FindObjectsOfType<UIPanelManager>())
            if (m.CurrentPanel != null && Seen(m.CurrentPanel.transform)) Console.WriteLine("[panel] " + PathOf(m.CurrentPanel.transform));
        foreach (string g in GUI.Shown) Console.WriteLine("[gui] " + g);
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (SpriteText t in Object.FindObjectsOfType<SpriteText>())
            if (!t.IsHidden() && !string.IsNullOrEmpty(t.Text) && Seen(t.transform)) Console.WriteLine(Numbered(seen, t.transform) + ": " + t.Text);
        seen.Clear();
        foreach (AutoSpriteControlBase b in Object.FindObjectsOfType<AutoSpriteControlBase>())
        {
            if (!Seen(b.transform)) continue;
            string label = Numbered(seen, b.transform);
            if (Listed(b))
                Console.WriteLine("[button] " + label + (b.Text != "" ? ": " + b.Text : "") + (b.controlIsEnabled ? "" : " (disabled)"));
        }
        // The sprites that the code shows and hides (Hide), such as alert icons, while shown.
        seen.Clear();
        foreach (SpriteRoot sp in Object.FindObjectsOfType<SpriteRoot>())
            if (sp.HideCalled && !sp.IsHidden() && !(sp is AutoSpriteControlBase) && Seen(sp.transform))
                Console.WriteLine("[sprite] " + Numbered(seen, sp.transform));
        foreach (HUD_PLAYER_INFO h in Object.FindObjectsOfType<HUD_PLAYER_INFO>())
            if (Seen(h.transform))
                Console.WriteLine("[bar] " + PathOf(h.transform) + ": health " + Math.Round(h._hpBarUp.width * 100f)
                    + "%, energy " + Math.Round(h._energyBarUp.width * 100f) + "%");
        // The warriors and enemies in the level: where each stands and its hit points.
        foreach (ActionController u in Object.FindObjectsOfType<ActionController>())
            Console.WriteLine("[unit] " + PathOf(u.transform) + (u is PlayerWarrior ? " " + ((PlayerWarrior)u)._NickName : "")
                + ": position " + u.transform.position + ", hit points " + Math.Round(u.HitPoint));
        CameraController rig = Object.FindObjectOfType<CameraController>();
        if (rig != null && rig.MainCamera != null)
            Console.WriteLine("[camera] position " + rig.MainCamera.transform.position + ", rotation " + rig.MainCamera.transform.eulerAngles
                + ", field of view " + rig.MainCamera.fov.ToString("0.#", CultureInfo.InvariantCulture));
    }

    // What the UI camera sees, as its ray meets it: not behind it (a window moved out) and in no
    // dismissed panel.
    static bool Seen(Transform t)
    {
        Camera ui = UIManager.mainCamera;
        if (ui != null && ui.transform.InverseTransformPoint(t.position).z < 0f) return false;
        for (; t != null; t = t.parent)
        {
            UIPanelBase panel = t.GetComponent<UIPanelBase>();
            if (panel != null && !panel.IsShowing) return false;
        }
        return true;
    }

    // A seen control that show lists and tap reaches: not hidden, with a label or something to do.
    static bool Listed(AutoSpriteControlBase b)
    {
        return !b.IsHidden() && (b.Text != "" || b.methodToInvoke != "" || b.Data != null);
    }

    static string Numbered(Dictionary<string, int> seen, Transform t)
    {
        string path = PathOf(t);
        int n;
        seen.TryGetValue(path, out n);
        seen[path] = ++n;
        return n > 1 ? path + " #" + n : path;
    }

    static string PathOf(Transform t)
    {
        StringBuilder sb = new StringBuilder(t.name);
        for (Transform p = t.parent; p != null; p = p.parent) sb.Insert(0, p.name + "/");
        return sb.ToString();
    }

    // As the player quits: OnApplicationQuit, then every object is destroyed (OnDestroy saves the
    // game) and the preferences are written.
    public static void Quit()
    {
        if (!EngineLoop.QuitRequested) Application.Quit();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t != null && t.parent == null) Object.DestroyImmediate(t.gameObject);
        PlayerPrefs.Save();
    }
}
