/*
 * Drives the start screen. Start begins loading the "Game" scene at once. The button path instead
 * checks the name, saves it and starts the same load. Update copies the async progress onto the
 * slider.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Loader : MonoBehaviour
{
    private AsyncOperation loadingOp;

    public TMP_InputField playerName;
    public TextMeshProUGUI error;
    public Color errorColor;
    public Slider slider;
    public Image logo;
    public Sprite[] logoImage;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        PlayerPrefs.SetString("PlayerName","您");
        StartCoroutine(LoadGame());
        // Channel 0 shows the first sprite and any other channel the second, so logoImage needs at
        // least two entries.
        logo.sprite = logoImage[AndroidInterface.channelId == 0 ? 0 : 1];
        logo.SetNativeSize();
    }

    public void OnButtonPressed()
    {
        // Names shorter than three characters only flash the error text.
        if(playerName.text.Length < 3)
        {
            // Fades in to errorColor in 0.1s, then fades to the same color at zero alpha over 3s.
            error.DOColor(errorColor, 0.1f).OnComplete(() =>
            {
                error.DOColor(new Color(errorColor.r, errorColor.g, errorColor.b,0), 3f);
            });
        }
        else
        {
            PlayerPrefs.SetString("PlayerName", playerName.text);
            StartCoroutine(LoadGame());
        }
    }

    private IEnumerator LoadGame()
    {
        slider.value = slider.minValue;
        slider.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        loadingOp = Application.LoadLevelAsync("Game");
    }

    private void Update()
    {
        if(loadingOp != null)
        {
            slider.value = loadingOp.progress;
        }
    }
}
