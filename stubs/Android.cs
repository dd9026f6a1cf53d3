// Stand-in for the Android phone behind Unity's AndroidJavaClass / AndroidJavaObject: the game's activity, the vibrator
// and VibrationEffect answer as the Java side would, every call prints one line, and an unknown name throws.
// The channel and the contact flag that the activity reports are set by the host.
using System;
using System.Linq;

namespace UnityEngine;

public class AndroidJavaObject
{
    public static int Channel;
    public static bool ContactUs;
    protected readonly string what;

    internal AndroidJavaObject(string what) => this.what = what;

    public void Call(string methodName, params object[] args) => Call<object>(methodName, args);

    public T Call<T>(string methodName, params object[] args)
    {
        var line = $"{methodName}({string.Join(", ", args.Select(a => a is long[] p ? $"[{string.Join(", ", p)}]" : a))})";
        Console.WriteLine("[android] " + line);
        object answer = (what, methodName) switch
        {
            ("activity", "GameStart" or "Quit") => null,
            ("activity", "PlayAd") => AdPlayed(),
            ("activity", "ContactUsControl") => ContactUs,
            ("activity", "GetChannel") => Channel,
            ("activity", "getApplicationContext") => this,
            ("activity", "getSystemService") when (string)args[0] == "vibrator" => new AndroidJavaObject("vibrator"),
            ("vibrator", "vibrate" or "cancel") => null,
            ("vibrator", "hasVibrator") => true,
            ("android.os.VibrationEffect", "createOneShot" or "createWaveform") => new AndroidJavaObject(line),
            _ => throw new InvalidOperationException($"no {methodName} on {what}")
        };
        return (T)answer;
    }

    // The Java side answers a played ad by sending OnAdPlayed to the object named AndroidInterface.
    private static object AdPlayed()
    {
        Host.Send(Host.Find("AndroidInterface"), "OnAdPlayed");
        return null;
    }

    public override string ToString() => what;
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className)
    {
    }

    public T GetStatic<T>(string fieldName) => (T)((what, fieldName) switch
    {
        ("com.unity3d.player.UnityPlayer", "currentActivity") => (object)new AndroidJavaObject("activity"),
        ("android.content.Context", "VIBRATOR_SERVICE") => "vibrator",
        _ => throw new InvalidOperationException($"no {fieldName} on {what}")
    });

    public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
}
