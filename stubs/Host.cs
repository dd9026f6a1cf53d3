// Stand-in for the Unity player loop: what the Unity player does around the game's scripts. The example and the tests
// play its part through these calls: register scene builders, run frames, press the mouse and keys, set the fields that
// a scene file would set, and reset everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<GameObject> doomed = new List<GameObject>();
    private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static string _nextScene;
    private static AsyncOperation _loading;
    private static bool _building;
    private static int _frame;

    private class Routine
    {
        public MonoBehaviour owner;
        public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public Func<bool> ready;
    }

    public static void Scene(string name, Action build)
    {
        scenes[name] = build;
    }

    public static void Frame(float seconds = 1 / 60f)
    {
        _frame++;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (var b in Behaviours().Where(b => b.awoken && !b.started))
        {
            b.started = true;
            Call(b, "Start");
        }

        // Physics moves once per frame by the frame's own delta time, unlike Unity, which steps
        // physics on a fixed timestep and may step several times, or not at all, in one frame.
        Physics.Step();
        foreach (var b in Behaviours().Where(b => b.started))
        {
            if (b.enabled && b.gameObject.activeInHierarchy)
            {
                Call(b, "Update");
            }
        }

        foreach (var r in routines.ToList())
        {
            if (!r.owner || !r.owner.gameObject.activeInHierarchy)
            {
                routines.Remove(r);
            }
            else if (r.ready())
            {
                Step(r);
            }
        }

        foreach (var g in doomed.ToList())
        {
            Kill(g);
        }

        doomed.Clear();
        if (_nextScene != null)
        {
            LoadNow();
        }

        Input.down = Input.up = false;
        Input.keys.Clear();
    }

    public static void Run(float seconds, Func<bool> until = null)
    {
        for (var t = 0f; t < seconds && (until == null || !until()); t += 1 / 60f)
        {
            Frame();
        }
    }

    public static void Press(Vector3 position)
    {
        Input.mousePosition = position;
        Input.held = Input.down = true;
    }

    public static void Drag(Vector3 position)
    {
        Input.mousePosition = position;
    }

    public static void Release(Vector3 position)
    {
        Input.mousePosition = position;
        Input.held = false;
        Input.up = true;
    }

    public static void Key(KeyCode key)
    {
        Input.keys.Add(key);
    }

    // Sets fields as a scene file would: name, value, name, value...
    public static T Set<T>(T target, params object[] fieldsAndValues)
    {
        for (var i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Field(target, (string)fieldsAndValues[i]).SetValue(target, fieldsAndValues[i + 1]);
        }

        return target;
    }

    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    private static FieldInfo Field(object target, string name)
    {
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var field = type.GetField(name, Fields | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
    }

    public static void Reset()
    {
        foreach (var g in objects.ToList())
        {
            Kill(g);
        }

        routines.Clear();
        doomed.Clear();
        _nextScene = null;
        _building = false;
        Time.time = 0;
        Time.timeScale = 1;
        Input.held = Input.down = Input.up = false;
        Input.keys.Clear();
        PlayerPrefs.DeleteAll();
        Random.rng = new System.Random(1);
        Screen.width = 1080;
        Screen.height = 1920;
        Application.isMobilePlatform = false;
        Application.platform = RuntimePlatform.LinuxPlayer;
        SystemInfo.operatingSystem = "";
        AudioListener.volume = 1;
        AndroidJavaObject.Channel = 0;
        AndroidJavaObject.ContactUs = false;
        AdsManager.Instance = new AdsManager();
    }

    internal static AsyncOperation Load(string scene)
    {
        _nextScene = scene;
        return _loading = new AsyncOperation();
    }

    private static void LoadNow()
    {
        foreach (var g in objects.Where(g => g.transform.parent == null && !g.keep).ToList())
        {
            Kill(g);
        }

        var build = scenes[_nextScene];
        _nextScene = null;
        _building = true;
        build();
        _building = false;
        foreach (var g in objects.Where(g => g.transform.parent == null).ToList())
        {
            Wake(g);
        }

        // Progress jumps from 0 straight to 1 at the end of the frame that asked for the load,
        // unlike Unity, where an asynchronous load can span several frames and raise progress by
        // steps.
        _loading.progress = 1;
    }

    internal static IEnumerable<T> Live<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

    private static List<MonoBehaviour> Behaviours() => Live<MonoBehaviour>().Where(b => b.enabled).ToList();

    internal static GameObject Find(string name) => objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    internal static void Wake(GameObject g)
    {
        if (_building || !g.activeInHierarchy)
        {
            return;
        }

        foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
        {
            b.awoken = true;
            Call(b, "Awake");
        }

        foreach (Transform child in g.transform)
        {
            Wake(child.gameObject);
        }
    }

    internal static void Send(GameObject g, string method, params object[] args)
    {
        foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
        {
            Call(b, method, args);
        }
    }

    internal static void Call(MonoBehaviour target, string method, params object[] args)
    {
        for (var type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            var m = type.GetMethod(method, Fields | BindingFlags.DeclaredOnly);
            if (m != null)
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
                return;
            }
        }
    }

    private static void Kill(GameObject g)
    {
        if (g.dead)
        {
            return;
        }

        foreach (Transform child in g.transform)
        {
            Kill(child.gameObject);
        }

        g.transform.parent = null;
        g.dead = true;
        g.components.ForEach(c => c.dead = true);
        objects.Remove(g);
    }

    internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine)
    {
        var r = new Routine { owner = owner };
        r.stack.Push(routine);
        routines.Add(r);
        Step(r);
    }

    // Runs to the next yield; a nested routine runs to its end before its caller goes on.
    private static void Step(Routine r)
    {
        while (r.stack.Count > 0)
        {
            var e = r.stack.Peek();
            if (!e.MoveNext())
            {
                r.stack.Pop();
                continue;
            }

            if (e.Current is IEnumerator nested)
            {
                r.stack.Push(nested);
                continue;
            }

            var frame = _frame;
            var until = Time.time + ((e.Current as WaitForSeconds)?.seconds ?? 0);
            var wait = (e.Current as WaitUntil)?.predicate ?? (() => Time.time >= until);
            r.ready = () => _frame > frame && wait();
            return;
        }

        routines.Remove(r);
    }
}
