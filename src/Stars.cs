/*
 * Keeps the star total and shows it as a count over the stars needed to unlock, and as the fill of
 * each image. It loads the total from PlayerPrefs "Stars" on start and writes it back only when
 * Save is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Stars : StarTarget
{
    public int StarsVal { get; private set; }
    private Vector3 startScale;
    public Transform star;
    [SerializeField] private TextMeshProUGUI starsCount;
    [SerializeField] private bool init;
    [SerializeField] private Image[] fillImage;
    [SerializeField] private AudioClip starsGet;
    [SerializeField] private AudioSource audio;

    void Start()
    {
        startScale = star.localScale;
        
        // With init set and the value still 0, the total starts at 0 instead of loading the saved
        // count.
        StarsVal = init && StarsVal == 0 ? 0 : PlayerPrefs.GetInt("Stars");
        UpdateUI();
    }

    public void SetVal(int val)
    {
        StarsVal = val;

        UpdateUI();
    }

    private void UpdateUI()
    {
        starsCount.text = $"{StarsVal}/{GameManager.Instance.GetNumStarsToUnlock()}";
        
        foreach (var img in fillImage)
        {
            // The float cast avoids integer division: 3 of 10 stars gives 0.3.
            img.fillAmount = StarsVal / (float)GameManager.Instance.GetNumStarsToUnlock();
        }
    }

    public void AddStars(int stars)
    {
        audio.PlayOneShot(starsGet);
        StarsVal += stars;
        
        if (init)
        {
            // In init mode, the total is capped at the number of stars needed to unlock.
            StarsVal = Mathf.Clamp(StarsVal, 0, GameManager.Instance.GetNumStarsToUnlock());
        }
        
        UpdateUI();
    }

    public bool CanUnlock()
    {
        return StarsVal >= GameManager.Instance.GetNumStarsToUnlock();
    }

    public void Save()
    {
        PlayerPrefs.SetInt("Stars", StarsVal);
    }
}
