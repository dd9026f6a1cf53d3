/*
 * Bridges the game to the running Android activity. Awake caches the activity, keeps this object
 * across scene loads and reads two static values that other scripts use. The public methods then
 * call Java methods on that activity by name.
 */
using System;
using UnityEngine;

public class AndroidInterface : SingletonMonoBehaviour<AndroidInterface>
{
    private AndroidJavaClass jc;
    private AndroidJavaObject jo;

    private Action onAdPlayed;

    public static bool contactUsControl;
    public static int channelId;

    protected override void Awake()
    {
        base.Awake();
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        DontDestroyOnLoad(gameObject);
        // These calls fill the static fields, so a reader such as Loader sees them only after this
        // Awake has run.
        ContactUsControl();
        GetChannel();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void GameStart()
    {
        jo.Call("GameStart");
    }

    public void Quit()
    {
        jo.Call("Quit");
    }

    public void PlayAd(Action onAdPlayed)
    {
        // Only one callback is held, so a second PlayAd replaces the first; OnAdPlayed needs a
        // callback stored here before it runs.
        this.onAdPlayed = onAdPlayed;
        jo.Call("PlayAd");
    }

    public void OnAdPlayed()
    {
        onAdPlayed();
    }

    public void ContactUsControl()
    {
        contactUsControl = jo.Call<bool>("ContactUsControl");
    }

    public void GetChannel()
    {
        channelId = jo.Call<int>("GetChannel");
    }
}
