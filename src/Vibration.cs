/*
 * Drives the Android vibrator through JNI and offers named haptic presets. Init must run first,
 * because it caches the activity, vibrator, context and, on API 26 and later, VibrationEffect in
 * the static fields used by the other methods. Each call uses VibrationEffect or the older vibrate
 * overloads, depending on the API level parsed from the OS string. On platforms other than Android
 * the calls do nothing, except the parameterless Vibrate, which works on any mobile platform.
 */
using UnityEngine;

public static class Vibration
{
    public static AndroidJavaClass unityPlayer;
    public static AndroidJavaObject currentActivity;
    public static AndroidJavaObject vibrator;
    public static AndroidJavaObject context;
    public static AndroidJavaClass vibrationEffect;

    private static bool initialized;

    /// <summary>
    /// The body runs only once. On platforms other than Android it just sets the flag, so every
    /// Java field stays null.
    /// </summary>
    public static void Init()
    {
        if (initialized)
            return;

        if (Application.platform == RuntimePlatform.Android)
        {
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");

            context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

            // VibrationEffect exists only from API 26, so the class is looked up only at that
            // level or later.
            if (AndroidVersion >= 26)
            {
                vibrationEffect = new AndroidJavaClass("android.os.VibrationEffect");
            }
        }

        initialized = true;
    }

    /// <summary>
    /// Pop lasts 50 ms and Peek 100 ms. The mobile check also passes on iOS, but Vibrate then does
    /// nothing there.
    /// </summary>
    public static void VibratePop()
    {
        if (Application.isMobilePlatform)
        {
            Vibrate(50);
        }
    }

    public static void VibratePeek()
    {
        if (Application.isMobilePlatform)
        {
            Vibrate(100);
        }
    }

    public static void VibrateNope()
    {
        if (Application.isMobilePlatform)
        {
            // The timings alternate between waiting and buzzing: wait 0, buzz 50, pause 50, buzz
            // 50 ms. A repeat value of -1 plays the pattern once.
            Vibrate(new long[] { 0, 50, 50, 50 }, -1);
        }
    }

    public static void Vibrate(long milliseconds)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (AndroidVersion >= 26)
            {
                // An amplitude of -1 asks Android for the device's default strength.
                AndroidJavaObject createOneShot = vibrationEffect.CallStatic<AndroidJavaObject>("createOneShot", milliseconds, -1);
                vibrator.Call("vibrate", createOneShot);
            }
            else
            {
                vibrator.Call("vibrate", milliseconds);
            }
        }
    }

    public static void Vibrate(long[] pattern, int repeat)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (AndroidVersion >= 26)
            {
                AndroidJavaObject createWaveform = vibrationEffect.CallStatic<AndroidJavaObject>("createWaveform", pattern, repeat);
                vibrator.Call("vibrate", createWaveform);
            }
            else
            {
                vibrator.Call("vibrate", pattern, repeat);
            }
        }
    }

    public static void Cancel()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            vibrator.Call("cancel");
        }
    }

    public static int AndroidVersion
    {
        get
        {
            int apiLevel = 0;

            if (Application.platform == RuntimePlatform.Android)
            {
                string androidStr = SystemInfo.operatingSystem;
                int androidIndex = androidStr.IndexOf("API-");

                // Reads the two characters after "API-" in the OS string. For a string containing
                // "API-30" this gives 30. Off Android the result is 0.
                apiLevel = int.Parse(androidStr.Substring(androidIndex + 4, 2));
            }

            return apiLevel;
        }
    }

    public static bool HasVibrator()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass contextClass = new AndroidJavaClass("android.content.Context");
            string Context_VIBRATOR_SERVICE = contextClass.GetStatic<string>("VIBRATOR_SERVICE");
            // Uses the context cached by Init, so Init must have run first.
            AndroidJavaObject systemService = context.Call<AndroidJavaObject>("getSystemService", Context_VIBRATOR_SERVICE);
            return systemService.Call<bool>("hasVibrator");
        }

        return false;
    }

    /// <summary>
    /// Calls Unity's Handheld.Vibrate, which has no duration control and needs none of the Init
    /// state.
    /// </summary>
    public static void Vibrate()
    {
        if (Application.isMobilePlatform)
        {
            Handheld.Vibrate();
        }
    }
}
