// The start's host: builds a lobby scene through EngineHost, hands in "hash;url" and runs commands.
// Commands (one a line; a path is GameObject.Find's, or a path under a scene root, inactive objects too):
//   click <path>                 SendMessage("OnClick")          click <path> <Method> [arg]  = call
//   call <path> <Method> [arg]   runs that handler (arg converted to its parameter; "a b c" fills several)
//   type <path> <text>           UIInput.value                   submit <path>  runs the UIInput's onSubmit
//   drag <path> <dx> <dy>        SendMessage("OnDrag", Vector2)  move <path> <x> <y> [z]  sets localPosition
//   key <KeyCode>                key held for one frame          gui <label>  answers that GUI.Button once
//   hit <pathA> <pathB>          OnCollisionEnter on both        wait <seconds>  engine time passes
//   show <path>                  the object, its widgets, its children (indented); the path may hold spaces
//   set <path> <value>           UIScrollBar/UIToggle/UIPopupList/UIInput value (the path may hold spaces; the value is the last word)
//   level <name>                 Application.LoadLevel(name); "Lobby" builds the started lobby's scene again
//   log                          Debug lines since last time     plugins  what the plug-in stand-ins were asked
//   quit                         OnApplicationQuit on the scene
//   net <Method> [args…]         NetworkManager.Instance.<Method>(args) with callbacks logging "net <Method> -> <text>"; shows the slots
//                                ("" = an empty text; net game_ss_type|game_ss_idnt <n> sets GlobalData's game as the callers do)
// After each command one frame runs (show, log and plugins only read).
//
// Scene helpers for the scene builders (MobileScene.cs, PagesScene.cs), class `Scene` (internal static):
//   Scene.Child(parent, name, active = true)      -> GameObject (parent null = a scene root, kept in Scene.Roots)
//   Scene.Add<T>(parent, name)                    -> T on a new child object
//   Scene.Label(parent, name, text = "")          -> UILabel on a new child
//   Scene.Sprite(parent, name, spriteName = "")   -> UISprite on a new child
//   Scene.Tex(parent, name)                       -> UITexture on a new child (blank 2x2 texture)
//   Scene.Blank(w = 2, h = 2)                     -> Texture2D placeholder
//   Scene.Clip(name)                              -> AudioClip placeholder
//   Scene.Prefab(go)                              -> EngineHost.MakePrefab(go) (out of the scene, clone source)
//   Scene.Screen<T>(parent, name, screenName, landscape = false) -> T : UIScreen with a UIPanel + TweenAlpha
//                                                    (disabled) in tweens_showHide
//   Scene.Tween<T>(go, duration = 0.3f)           -> T : UITweener added disabled (not playing)
//   Scene.Button(parent, name, Action onClick)    -> GameObject with UIButton whose onClick runs the action
//   Scene.Button(parent, name, target, "Method", args...) -> UIButton whose onClick names target.Method (as NGUI wires it; name null = on parent)
//   Scene.Path(go)                                -> "Root/a/b" path of an object
// Parts both lobbies hold (use them, don't rebuild them):
//   Scene.MainManagerPrefab()   -> prefab "MainManager" (tag "MainManager") with MainManager
//   Scene.Network(parent)       -> "NetworkManager" (tag "NetworkManager") with NetworkManager (Scene.Prefab it for pages)
//   Scene.Sounds(parent)        -> "SoundManager" with AudioSource + SoundManager (blank named clips)
//   Scene.Logs(parent)          -> "LogsPage" with LogsPage: btnOnOffLogs (-> OnShowLogs), Log/back/TextList (UITextList), SimpleLog (GUIText)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

internal static class Scene
{
    public static readonly List<GameObject> Roots = new List<GameObject>();

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        else Roots.Add(go);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static UILabel Label(GameObject parent, string name, string text = "")
    {
        UILabel l = Add<UILabel>(parent, name);
        l.text = text;
        return l;
    }

    public static UISprite Sprite(GameObject parent, string name, string spriteName = "")
    {
        UISprite s = Add<UISprite>(parent, name);
        s.spriteName = spriteName;
        return s;
    }

    public static UITexture Tex(GameObject parent, string name)
    {
        UITexture t = Add<UITexture>(parent, name);
        t.mainTexture = Blank();
        return t;
    }

    public static Texture2D Blank(int w = 2, int h = 2)
    {
        return new Texture2D(w, h);
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip(name, 1f);
    }

    public static GameObject Prefab(GameObject go)
    {
        Roots.Remove(go);
        return EngineHost.MakePrefab(go);
    }

    public static T Tween<T>(GameObject go, float duration = 0.3f) where T : UITweener
    {
        T t = go.AddComponent<T>();
        t.duration = duration;
        t.enabled = false;
        return t;
    }

    public static T Screen<T>(GameObject parent, string name, string screenName, bool landscape = false) where T : UIScreen
    {
        GameObject go = Child(parent, name);
        go.AddComponent<UIPanel>();
        T s = go.AddComponent<T>();
        s.screenName = screenName;
        s.isLandscape = landscape;
        TweenAlpha ta = Tween<TweenAlpha>(go);
        ta.from = 0f;
        ta.to = 1f;
        s.tweens_showHide = new List<UITweener> { ta };
        return s;
    }

    public static GameObject Button(GameObject parent, string name, Action onClick)
    {
        GameObject go = Child(parent, name);
        UIButton b = go.AddComponent<UIButton>();
        if (onClick != null) EventDelegate.Set(b.onClick, () => onClick());
        return go;
    }

    /// <summary>A button wired as the scene wires it: the handler named on the widget.</summary>
    public static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method, params object[] args)
    {
        GameObject go = name == null ? parent : Child(parent, name);
        (go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick.Add(new EventDelegate(target, method, args));
        return go;
    }

    public static GameObject MainManagerPrefab()
    {
        GameObject go = Child(null, "MainManager");
        go.tag = "MainManager";
        go.AddComponent<MainManager>();
        return Prefab(go);
    }

    public static GameObject Network(GameObject parent)
    {
        GameObject go = Child(parent, "NetworkManager");
        go.tag = "NetworkManager";
        go.AddComponent<NetworkManager>();
        return go;
    }

    public static SoundManager Sounds(GameObject parent)
    {
        GameObject go = Child(parent, "SoundManager");
        AudioSource src = go.AddComponent<AudioSource>();
        SoundManager sm = go.AddComponent<SoundManager>();
        sm.source = src;
        sm.clickOn = Clip("click_on");
        sm.newMessage = Clip("new_message");
        sm.gameChoose = Clip("game_choose");
        sm.openWindow = Clip("open_window");
        sm.gameWin = Clip("game_win");
        sm.openList = Clip("open_list");
        sm.getBonus = Clip("get_bonus");
        return sm;
    }

    public static LogsPage Logs(GameObject parent)
    {
        GameObject go = Child(parent, "LogsPage");
        LogsPage lp = go.AddComponent<LogsPage>();
        lp.trBtnOnOffLogs = Button(go, "btnOnOffLogs", lp, "OnShowLogs").transform;
        GameObject log = Child(go, "Log", false);
        lp.trLog = log.transform;
        lp._textList = Add<UITextList>(Child(log, "back", false), "TextList");
        lp._simpleLogText = Add<GUIText>(go, "SimpleLog");
        return lp;
    }

    public static string Path(GameObject go)
    {
        Transform t = go.transform;
        string p = t.name;
        while (t.parent != null) { t = t.parent; p = t.name + "/" + p; }
        return p;
    }
}

public class Host
{
    public GameObject Root { get; private set; }
    private int _logSeen;
    private bool _quitSeen;
    private string _level;

    public static Host Start(string mode, string url, string hash)
    {
        EngineHost.Reset();
        Scene.Roots.Clear();
        bool mobile = mode == "mobile";
        if (mobile) EngineHost.SetPlatform(RuntimePlatform.Android);
        Host h = new Host();
        Func<GameObject> build = mobile ? (Func<GameObject>)MobileScene.Build : PagesScene.Build;
        // The lobby's level: loading it again (objects kept by DontDestroyOnLoad stay) builds the scene anew.
        EngineHost.Levels["Lobby"] = () => { Scene.Roots.RemoveAll(r => r == null); h.Root = build(); };
        EngineHost.BeginLoad();
        h.Root = build();
        EngineHost.EndLoad();
        EngineHost.Step();
        h.Root.SendMessage("set_hash", hash + ";" + url);
        EngineHost.Step();
        return h;
    }

    /// <summary>Finds an object: GameObject.Find over the scene, then the path under each root
    /// (inactive objects too), with or without the root's own name in front.</summary>
    public GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go != null) return go;
        foreach (GameObject root in Scene.Roots.Where(r => r != null))
        {
            if (path == root.name) return root;
            string rel = path.StartsWith(root.name + "/") ? path.Substring(root.name.Length + 1) : path;
            Transform t = root.transform.Find(rel);
            if (t != null) return t.gameObject;
        }
        // Under an object made later (a game prefab's clone): its inactive children too.
        int slash = path.IndexOf('/');
        GameObject top = slash > 0 ? GameObject.Find(path.Substring(0, slash)) : null;
        Transform under = top != null ? top.transform.Find(path.Substring(slash + 1)) : null;
        return under != null ? under.gameObject : null;
    }

    public string Execute(string line)
    {
        string[] p = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return string.Empty;
        string cmd = p[0], first = p.Length > 1 ? p[1] : null, rest = p.Length > 2 ? p[2] : null;
        string output;
        try { output = Run(cmd, first, rest); }
        catch (Exception e) { output = "error: " + e.GetBaseException().Message; }
        if (cmd != "wait" && cmd != "key" && cmd != "gui" && cmd != "log" && cmd != "show" && cmd != "plugins") EngineHost.Step();
        if (EngineHost.QuitRequested && !_quitSeen) { _quitSeen = true; output += "\n(application quit requested)"; }
        if (EngineHost.LoadedLevel != _level) { _level = EngineHost.LoadedLevel; output += "\n(level loaded: " + _level + ")"; }
        return output;
    }

    private string Run(string cmd, string first, string rest)
    {
        switch (cmd)
        {
            case "click":
                if (rest != null) return Call(first, rest.Split(' ')[0], rest.Contains(" ") ? rest.Substring(rest.IndexOf(' ') + 1) : null);
            {
                GameObject go = Need(first);
                go.SendMessage("OnClick");
                return "clicked " + first + (go.activeInHierarchy ? "" : " (inactive)");
            }
            case "call":
            {
                string[] r = (rest ?? string.Empty).Split(new[] { ' ' }, 2);
                return Call(first, r[0], r.Length > 1 ? r[1] : null);
            }
            case "type":
                Need(first).GetComponent<UIInput>().value = rest ?? string.Empty;
                return first + " = " + (rest ?? string.Empty);
            case "submit":
            {
                UIInput input = Need(first).GetComponent<UIInput>();
                EventDelegate.Execute(input.onSubmit);
                return "submitted " + first;
            }
            case "drag":
            {
                string[] d = (rest ?? "0 0").Split(' ');
                Need(first).SendMessage("OnDrag", new Vector2(float.Parse(d[0], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(d.Length > 1 ? d[1] : "0", System.Globalization.CultureInfo.InvariantCulture)));
                return "dragged " + first;
            }
            case "move":
            {
                string[] d = (rest ?? "0 0").Split(' ');
                Func<int, float> f = i => i < d.Length ? float.Parse(d[i], System.Globalization.CultureInfo.InvariantCulture) : 0f;
                Need(first).transform.localPosition = new Vector3(f(0), f(1), f(2));
                return "moved " + first;
            }
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), first, true));
                EngineHost.Step();
                return "key " + first;
            case "gui":
            {
                string label = rest == null ? first : first + " " + rest;
                EngineHost.AnswerGuiButton(label);
                EngineHost.Step();
                return "gui " + label;
            }
            case "hit":
            {
                GameObject b = Need(rest);
                EngineHost.Collide(Need(first), b);
                return "hit " + first + " " + rest;
            }
            case "wait":
            {
                float s = float.Parse(first ?? "1", System.Globalization.CultureInfo.InvariantCulture);
                EngineHost.Run(s);
                return "waited " + first + " s";
            }
            case "show":
            {
                StringBuilder sb = new StringBuilder();
                Show(Need(rest == null ? first : first + " " + rest).transform, 0, sb);
                return sb.ToString().TrimEnd('\n');
            }
            case "set":
            {
                string all = first + " " + rest;
                string path = all.Substring(0, all.LastIndexOf(' ')), v = all.Substring(all.LastIndexOf(' ') + 1);
                GameObject go = Need(path);
                if (go.GetComponent<UIScrollBar>() != null) go.GetComponent<UIScrollBar>().value = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                else if (go.GetComponent<UIToggle>() != null) go.GetComponent<UIToggle>().value = bool.Parse(v);
                else if (go.GetComponent<UIPopupList>() != null) go.GetComponent<UIPopupList>().value = v;
                else if (go.GetComponent<UIInput>() != null) go.GetComponent<UIInput>().value = v;
                else return "error: no value widget at '" + path + "'";
                return path + " = " + v;
            }
            case "level":
                Application.LoadLevel(first);
                return "loading level " + first;
            case "log":
                return Log();
            case "plugins":
            {
                StringBuilder sb = new StringBuilder();
                Action<string, IEnumerable<string>> add = (n, calls) => { if (calls.Any()) sb.Append(n).Append(": ").Append(string.Join("; ", calls)).Append('\n'); };
                add("FB", FB.Calls);
                add("AndroidNotificationManager", SA_Singleton<AndroidNotificationManager>.Instance.Calls);
                add("GoogleCloudMessageService", SA_Singleton<GoogleCloudMessageService>.Instance.Calls);
                add("GoogleMobileAd", GoogleMobileAd.Calls);
                add("AndroidGoogleAnalytics", SA_Singleton<AndroidGoogleAnalytics>.Instance.Calls);
                add("AndroidNativeUtility", SA_Singleton<AndroidNativeUtility>.Instance.Calls);
                add("AndroidMessage", AndroidMessage.Shown);
                GameObject store = GameObject.FindGameObjectWithTag("GooglePlayMarket");
                if (store != null) add("GooglePlayMarket", store.GetComponent<GooglePlayMarket>().Calls);
                return sb.ToString().TrimEnd('\n');
            }
            case "quit":
                EngineHost.Quit();
                return "quit";
            case "net":
            {
                // NetworkManager.Instance.<first>(args); each callback logs "net <first> -> <text>"; 0.1 s runs, then the slots show
                int before = EngineHost.Log.Count;
                NetworkManager.NewRequestEventHandler cb = (o, r) => Debug.Log("net " + first + " -> " + r.text);
                NetworkManager.NewRequestObjectHandler cbTr = (o, r, tr) => Debug.Log("net " + first + " -> " + r.text);
                FieldInfo global = typeof(GlobalData).GetField(first ?? string.Empty); // the callers' game: net game_ss_type 9, net game_ss_idnt 501
                bool set;
                object v = global == null ? null : Convert(rest ?? string.Empty, global.FieldType, false, out set);
                if (global != null) { if (v != null) global.SetValue(null, v); return "GlobalData." + first + " = " + global.GetValue(null); }
                foreach (MethodInfo m in typeof(NetworkManager).GetMethods().Where(x => x.Name == first))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    ParameterInfo[] given = ps.Where(x => !typeof(Delegate).IsAssignableFrom(x.ParameterType)).ToArray();
                    List<string> args = (rest ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    int text = Array.FindIndex(given, x => x.ParameterType == typeof(string)); // a text takes the extra words; "" = empty
                    while (args.Count > given.Length && text >= 0 && text + 1 < args.Count) { args[text] += " " + args[text + 1]; args.RemoveAt(text + 1); }
                    args = args.Select(x => x == "\"\"" ? "" : x).ToList();
                    int n = given.Length;
                    if (args.Count > n || args.Count < n - ps.Count(x => x.IsOptional)) continue;
                    object[] values = new object[ps.Length];
                    bool ok = true;
                    for (int i = 0, k = 0; i < ps.Length && ok; i++)
                        values[i] = ps[i].ParameterType == cb.GetType() ? cb : ps[i].ParameterType == cbTr.GetType() ? (object)cbTr : k < args.Count ? Convert(args[k++], ps[i].ParameterType, true, out ok) : ps[i].DefaultValue;
                    if (!ok) continue;
                    object ret = m.Invoke(NetworkManager.Instance, values);
                    EngineHost.Run(0.1f);
                    NetworkManager nm = NetworkManager.Instance;
                    return string.Join("\n", new[] { "called NetworkManager." + first + "(" + rest + ")" + (m.ReturnType == typeof(void) ? "" : " = " + ret) }
                        .Concat(EngineHost.Log.Skip(before).Where(l => l.StartsWith("net ")))) + "\n  random=" + nm.IsRunRandomGame() + " table=" + nm.IsTableGameType()
                        + " checking=" + nm.IsGameChecking() + " timer=" + nm.GetTimerOfRandomGame() + " game=" + GlobalData.game_ss_type + "/" + GlobalData.game_ss_idnt;
                }
                return "error: no NetworkManager." + first + " taking these argument(s)";
            }
            default:
                return "unknown command: " + cmd;
        }
    }

    /// <summary>Runs the named handler on the object's behaviours, as a widget's named handler would:
    /// the argument is converted to the parameter (string, number, bool, enum; else an object path),
    /// optional parameters take their defaults.</summary>
    private string Call(string path, string method, string arg)
    {
        GameObject go = Need(path);
        string result = TryCall(go, method, arg == null ? new string[0] : new[] { arg });
        if (result == null && arg != null && arg.Contains(" ")) result = TryCall(go, method, arg.Split(' '));
        return result ?? "error: no " + method + " taking " + (arg == null ? "no" : "these") + " argument(s) on '" + path + "'";
    }

    private string TryCall(GameObject go, string method, string[] args)
    {
        string arg = string.Join(" ", args);
        for (int pass = 0; pass < 2; pass++)
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name != method || args.Length < ps.Count(x => !x.IsOptional) || args.Length > ps.Length) continue;
                        object[] values = new object[ps.Length];
                        bool ok = true;
                        for (int i = 0; i < ps.Length && ok; i++)
                            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType, pass == 1, out ok) : ps[i].DefaultValue;
                        if (!ok) continue;
                        try { m.Invoke(mb, values); }
                        catch (TargetInvocationException e)
                        {
                            Exception x = e.InnerException ?? e;
                            Debug.LogError(x.GetType().Name + ": " + x.Message);
                            return "error: " + x.GetType().Name + ": " + x.Message;
                        }
                        return "called " + mb.GetType().Name + "." + method + "(" + string.Join(", ", args) + ")";
                    }
        return null;
    }

    private object Convert(string s, Type type, bool lookUp, out bool ok)
    {
        ok = true;
        System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type == typeof(int)) return int.Parse(s, inv);
            if (type == typeof(float)) return float.Parse(s, inv);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (lookUp && type == typeof(GameObject)) return Need(s);
            if (lookUp && typeof(Component).IsAssignableFrom(type))
            {
                Component c = Need(s).GetComponent(type);
                if (c != null) return c;
            }
        }
        catch (Exception) { }
        ok = false;
        return null;
    }

    private GameObject Need(string path)
    {
        GameObject go = path == null ? null : Find(path);
        if (go == null) throw new ArgumentException("no object at '" + path + "'");
        return go;
    }

    /// <summary>New Debug lines since the last call.</summary>
    public string Log()
    {
        List<string> lines = EngineHost.Log.Skip(_logSeen).ToList();
        _logSeen = EngineHost.Log.Count;
        return string.Join("\n", lines);
    }

    private static void Show(Transform t, int depth, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        sb.Append(new string(' ', depth * 2)).Append(t.name).Append(go.activeSelf ? "" : " [inactive]");
        Vector3 p = t.localPosition;
        if (p.x != 0 || p.y != 0 || p.z != 0) sb.AppendFormat(" pos=({0:0.##},{1:0.##},{2:0.##})", p.x, p.y, p.z);
        UILabel l = go.GetComponent<UILabel>();
        if (l != null) sb.Append(" text=\"").Append(l.text).Append('"');
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null && (w.width != 100 || w.height != 100)) sb.AppendFormat(" size={0}x{1}", w.width, w.height);
        UISprite s = go.GetComponent<UISprite>();
        if (s != null) sb.AppendFormat(" sprite={0} alpha={1:0.##}", s.spriteName, s.alpha);
        UITexture x = go.GetComponent<UITexture>();
        if (x != null) sb.Append(x.mainTexture == null ? " texture=none" : " texture=" + x.mainTexture.width + "x" + x.mainTexture.height);
        UIInput i = go.GetComponent<UIInput>();
        if (i != null) sb.Append(" value=\"").Append(i.value).Append('"');
        UIToggle g = go.GetComponent<UIToggle>();
        if (g != null) sb.Append(" toggle=").Append(g.value);
        UIScrollBar b = go.GetComponent<UIScrollBar>();
        if (b != null) sb.AppendFormat(" scroll={0:0.##}", b.value);
        Vector3 r = t.localEulerAngles;
        if (r.x != 0 || r.y != 0 || r.z != 0) sb.AppendFormat(" rot=({0:0.#},{1:0.#},{2:0.#})", r.x, r.y, r.z);
        UIRoot root = go.GetComponent<UIRoot>();
        if (root != null) sb.Append(" manualHeight=").Append(root.manualHeight);
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null) sb.AppendFormat(" panelAlpha={0:0.##}", panel.alpha);
        GUIText gt = go.GetComponent<GUIText>();
        if (gt != null) sb.Append(" guiText=\"").Append(gt.text).Append('"');
        UITextList tl = go.GetComponent<UITextList>();
        if (tl != null) sb.Append(" lines=[").Append(string.Join(" | ", tl.lines)).Append(']');
        AudioSource au = go.GetComponent<AudioSource>();
        if (au != null) sb.Append(" played=[").Append(string.Join(",", au.Played.Select(c => c == null ? "null" : c.name))).Append(']');
        UniWebDemo web = go.GetComponent<UniWebDemo>();
        if (web != null) sb.Append(" alerts=[").Append(string.Join(" | ", web.Alerts)).Append(']');
        sb.Append('\n');
        foreach (Transform c in t) Show(c, depth + 1, sb);
    }
}
