/*
 * Runs the end-of-level sequences. Winner reveals the earned star slots, flies stars into the
 * counter and waits for them to land. It then runs UnlockRoutine, awards a random card, shows the
 * booster panel and loads the next level unless a rewarded ad is ready. Defeat plays the catapult
 * death, may hand out a card and reloads the scene. Every card goes through SpawnCard, which also
 * credits it to BulletSelector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class Victory : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI victoryStars;
    [SerializeField] private Transform victoryStarsParent;
    [SerializeField] private Transform cart;
    [SerializeField] private Transform deathParent;
    [SerializeField] private GameObject winPanel;
    [SerializeField] private GameObject losePanel;
    [SerializeField] private Image losePanelImg;
    [SerializeField] private GameObject death;
    [SerializeField] private GameObject victoryBooster;
    [SerializeField] private Catapult deathCatapult;
    [SerializeField] private Stars stars;
    [SerializeField] private Stars cartStars;
    [SerializeField] private StarFly starPrefab;
    [SerializeField] private BulletCard cardPrefab;
    [SerializeField] private AudioClip opencart;
    [SerializeField] private AudioClip cardreward;
    [SerializeField] private AudioClip starsGet;
    [SerializeField] private AudioSource audio;

    /// <summary>
    /// Both lose visuals start hidden, so they appear only once Defeat shows them.
    /// </summary>
    private void Awake() {
        losePanel.SetActive(false);
        death.SetActive(false);
    }

    public void Win(int numbOfStars) { 
        victoryStars.gameObject.SetActive(false);
        foreach (Transform c in victoryStarsParent) {
            c.gameObject.SetActive(false);
        }
        StartCoroutine(Winner(numbOfStars));
    }

    public void Lose() {
        StartCoroutine(Defeat());
    }

    private IEnumerator Defeat() {
        // The lose panel takes the current environment's colour.
        losePanelImg.color = GameManager.Instance.CurrentEnv.enviromentColor;
        losePanel.SetActive(true);
        death.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        deathCatapult.Death();
        yield return new WaitForSeconds(1.5f);
        death.SetActive(false);
        // A consolation card is handed out only when HasNoBoosters is true. The scene reloads
        // either way.
        if (BulletSelector.Instance.HasNoBoosters()) {
            deathParent.gameObject.SetActive(true);
            SpawnCard(GameManager.Instance.GetRandomBullet(), 1, deathParent);            
            yield return new WaitForSeconds(1f);            
        }
        GameManager.Instance.ReloadScene();
    }   

    private IEnumerator Winner(int numbOfStars) {

        winPanel.SetActive(true);
        // The cart display starts from the stars already held, capped at the unlock count. With 12
        // held and 10 needed, it shows 10.
        cartStars.SetVal(Mathf.Clamp(stars.StarsVal, 0, GameManager.Instance.GetNumStarsToUnlock()));
        int initStars = stars.StarsVal;
        
        // victoryStarsParent needs at least numbOfStars children. From the second star onward the
        // label counts up, so three stars show x2 and then x3.
        for (int i = 0; i < numbOfStars; i++) {
            audio.PlayOneShot(starsGet);
            if (i > 0) {
                victoryStars.gameObject.SetActive(true);
                victoryStars.text = $"x{i+1}";
                victoryStars.transform.parent.DOPunchScale(Vector3.one*0.05f, 0.2f, 10, 1);
            }
            victoryStarsParent.GetChild(i).gameObject.SetActive(true);
            victoryStarsParent.GetChild(i).DOPunchRotation(new Vector3(0, 0, 20), 0.5f, 10, 1);
            yield return new WaitForSeconds(0.3f);
        }

        for (int i = 0; i < numbOfStars; i++) {
            StarFly f = Instantiate(starPrefab, victoryStarsParent.parent);
            f.target = stars;
            f.offset = Random.Range(-0.1f, 0.1f);
            f.transform.position = victoryStarsParent.GetChild(i).position;
            f.transform.localRotation = Quaternion.identity;
            yield return new WaitForSeconds(0.1f);
        }
            
        // Continues only when the counter equals exactly initStars plus numbOfStars.
        yield return new WaitUntil(()=> initStars + numbOfStars == stars.StarsVal );

        yield return UnlockRoutine(numbOfStars, initStars);            
        yield return new WaitForSeconds(0.5f);
        SpawnCard(GameManager.Instance.GetRandomBullet(), 1, cart);

        victoryBooster.SetActive(true);
        victoryBooster.transform.localScale = Vector3.zero;
        victoryBooster.transform.DOScale(Vector3.one, 0.5f);
        victoryBooster.transform.SetAsLastSibling();
        // If a rewarded ad is ready, the coroutine stops here, leaving the booster panel open
        // without loading the next level.
        if (AdsManager.Instance.IsRewardedAdReady()) {
            yield break;
        }
        yield return new WaitForSeconds(1f);
        GameManager.Instance.LoadNext();
    }

    /// <summary>
    /// Flies stars from the counter to the cart display. If CanUnlock is true, only the stars still
    /// missing from the unlock count fly, and each one removes one from the counter. Otherwise all
    /// numbOfStars fly and the counter is left unchanged.
    /// </summary>
    public IEnumerator UnlockRoutine(int numbOfStars, int initStars ) { 
        bool canUnlock = stars.CanUnlock();
        // With 10 needed, an initStars of 7 gives 3 flights. An initStars of 12 clamps -2 up to 0,
        // so no stars fly.
        int starsFly = canUnlock ? Mathf.Clamp(GameManager.Instance.GetNumStarsToUnlock() - initStars, 0, GameManager.Instance.GetNumStarsToUnlock()) : numbOfStars;
        victoryBooster.SetActive(false);
        victoryStarsParent.SetAsLastSibling();
        for (int i = 0; i < starsFly; i++) {
            StarFly f = Instantiate(starPrefab, victoryStarsParent.parent);
            f.target = cartStars;
            f.offset = Random.Range(-0.15f, 0.15f);
            f.transform.position = stars.transform.position;
            f.transform.localRotation = Quaternion.identity;
            if (canUnlock) { 
                stars.AddStars(-1);
            }
            yield return new WaitForSeconds(0.1f);
        }
        
        // With an unlock, waits until the cart reaches the unlock count. Otherwise, waits until
        // the cart reaches the counter's value.
        yield return new WaitUntil(()=> (canUnlock ? GameManager.Instance.GetNumStarsToUnlock() : stars.StarsVal ) <= cartStars.StarsVal );
        
        yield return new WaitForSeconds(0.5f);
        
        cart.DOPunchPosition(new Vector3(20f, 0, 0), 0.5f, 15);
        audio.PlayOneShot(opencart);
        if (canUnlock) {
            // With 7 held and 3 won, the three flights leave 7, and this call brings the counter
            // to 0.
            stars.AddStars(-initStars);
            yield return new WaitForSeconds(0.5f);
            
            // Needs the cart to have at least four children.
            cart.GetChild(3).DOScale(Vector3.one * 1.5f, 0.5f);
            
            Dictionary<Bullet, int> rewards = GameManager.Instance.GetRewards();
            yield return new WaitForSeconds(0.5f);
            foreach( KeyValuePair<Bullet, int> b in rewards) {
                // Entries with a count of 0 are skipped. Every other entry spawns one card
                // carrying that count.
                if (b.Value!=0 ) {
                    SpawnCard(b.Key, b.Value, cart);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        // Stars are saved on both the unlock and no-unlock paths.
        stars.Save();
    }

    private void SpawnCard(Bullet bullet, int numb, Transform parent) {
        BulletCard b = Instantiate(cardPrefab, parent);
        b.transform.position = parent.position;
        b.transform.localRotation = Quaternion.identity;
        b.SetBullet(bullet, numb, true);
        // The bullet is credited as soon as the card spawns, not when its animation finishes.
        BulletSelector.Instance.AddBullet(bullet.bulletName, numb);

        // Random.Range with integers excludes its maximum, so the card lands up to 499 units from
        // the parent in a random direction.
        Vector3 t = Random.insideUnitSphere * Random.Range(300, 500);
        b.transform.DOLocalMove(t, 1).SetEase(Ease.OutBounce);
        b.transform.DOScale(Vector3.one * 1.5f, 1).SetEase(Ease.OutBounce);
        audio.PlayOneShot(cardreward);
    }

}
