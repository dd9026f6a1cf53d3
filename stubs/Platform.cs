// Stand-in for the Unity engine's platform side: time, input, screen, saved preferences, application and scene
// loading, audio, the camera, the line renderer and the canvas. Values that a phone would report are set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum RuntimePlatform
{
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13
}

public enum KeyCode
{
    Backspace = 8,
    Escape = 27
}

public enum TouchPhase
{
    Began,
    Moved,
    Ended
}

public struct Touch
{
    public TouchPhase phase;
    public Vector2 position;
}

public static class Time
{
    public static float timeScale = 1;
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
}

public static class Input
{
    internal static bool held, down, up;
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

    public static Vector3 mousePosition { get; internal set; }
    public static int touchCount => 0;
    public static Touch GetTouch(int index) => throw new ArgumentException("no touch " + index);
    /// <summary>
    /// The button number is ignored, so every button reports the one pressed state, unlike Unity,
    /// which tracks each button on its own.
    /// </summary>
    public static bool GetMouseButton(int button) => held;
    public static bool GetMouseButtonDown(int button) => down;
    public static bool GetMouseButtonUp(int button) => up;
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
}

public static class Screen
{
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
}

public static class PlayerPrefs
{
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

public class AsyncOperation
{
    public float progress { get; internal set; }
}

public static class Application
{
    public static int targetFrameRate;
    public static bool isMobilePlatform { get; set; }
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

    public static AsyncOperation LoadLevelAsync(string name) => Host.Load(name);
    public static void LoadLevel(string name) => Host.Load(name);
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

public static class SystemInfo
{
    public static string operatingSystem { get; set; } = "";
}

public static class Handheld
{
    public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");
}

public static class AudioListener
{
    public static float volume = 1;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool isPlaying { get; private set; }

    /// <summary>
    /// No sound plays, and isPlaying stays true once a clip is set, unlike Unity, where it turns
    /// false when the clip ends.
    /// </summary>
    public void Play() => isPlaying = clip != null;

    public void PlayOneShot(AudioClip oneShot)
    {
    }
}

public class LineRenderer : Behaviour
{
    private Vector3[] _positions = new Vector3[0];

    public int positionCount
    {
        get => _positions.Length;
        set => Array.Resize(ref _positions, value);
    }

    public void SetPosition(int index, Vector3 position) => _positions[index] = position;
}

public class Canvas : Behaviour
{
    public float scaleFactor = 1;
}

public class Camera : Behaviour
{
    public float fieldOfView = 60;

    /// <summary>
    /// Returns the first enabled live camera whatever its tag, unlike Unity, which looks only for
    /// an enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main
    {
        get
        {
            foreach (var camera in Host.Live<Camera>())
            {
                if (camera.enabled)
                {
                    return camera;
                }
            }

            return null;
        }
    }

    private float TanY => (float)Math.Tan(fieldOfView * Math.PI / 360);
    private float TanX => TanY * Screen.width / Screen.height;

    public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position,
        transform.rotation * new Vector3((2 * p.x / Screen.width - 1) * TanX, (2 * p.y / Screen.height - 1) * TanY, 1));

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3((l.x / (l.z * TanX) + 1) * Screen.width / 2, (l.y / (l.z * TanY) + 1) * Screen.height / 2, l.z);
    }
}
