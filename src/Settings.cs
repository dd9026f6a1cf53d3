/*
 * Keeps the sound and vibration toggles in step with PlayerPrefs, where a toggle that is on means
 * the feature is off. The first Settings becomes Instance, and later copies destroy their objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    [SerializeField]
    private Toggle soundToggle;
    [SerializeField]
    private Toggle vibroToggle;
    [SerializeField]
    private PlayerScore playerScore;
    public static Settings Instance;

    /// <summary>
    /// IsSound is true when the toggle is off, which matches volume 1 in SwitchSound.
    /// </summary>
    public bool IsSound { get => !soundToggle.isOn; }
    public bool IsVibro { get => !vibroToggle.isOn; }

    private void Awake()
    {

        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Both keys default to 0, so on first run both toggles are off and sound plays.
        soundToggle.isOn = PlayerPrefs.GetInt("Sound",0) == 1;
        vibroToggle.isOn = PlayerPrefs.GetInt("Vibro",0) == 1;

        AudioListener.volume = soundToggle.isOn ? 0 : 1;
        soundToggle.onValueChanged.AddListener(SwitchSound);
        vibroToggle.onValueChanged.AddListener(SwitchVibro);
    }

    private void Start()
    {
        Vibration.Init();
    }

    private void SwitchSound(bool isOn)
    {
        AudioListener.volume = isOn ? 0 : 1;
        PlayerPrefs.SetInt("Sound", isOn ? 1 : 0);
    }

    
    private void SwitchVibro(bool isOn)
    {
        PlayerPrefs.SetInt("Vibro", isOn ? 1 : 0);
    }
}
