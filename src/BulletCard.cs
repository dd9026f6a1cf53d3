/*
 * Shows one bullet type and its ammo count as a selectable card. Clicking a card with rounds
 * selects it, deselects its sibling cards without animation and passes its bullet to the game's
 * shooter. AddBulletCount changes the count and writes it to PlayerPrefs under the bullet's name.
 * When a type runs out, the first card under the same parent is selected instead. A count of -100
 * is shown with the infinite label and counts as having bullets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BulletCard : MonoBehaviour
{
    [SerializeField] private Text bulletsCount;
    [SerializeField] private Image bulletImage;
    [SerializeField] private Image bgImage;
    [SerializeField] private Shadow bgImageShadow;
    [SerializeField] private GameObject selectImage;
    [SerializeField] private GameObject greyImage;
    [SerializeField] private Button selectBtn;

    private Bullet bullet;
    private int _currentBullets;
    private bool _usePlus;
    private AudioSource _audio;

    public Bullet Bullet => bullet;
    public int CurrentBullets => _currentBullets;

    private void Awake()
    {
        // The serialized button is replaced here by the Button on this same object, so the card
        // needs one.
        selectBtn = GetComponent<Button>();
        _audio = transform.root.GetComponent<AudioSource>();
    }

    private void Start()
    {
        // Removing existing listeners first means a click runs only this animated Select(true).
        selectBtn.onClick.RemoveAllListeners();
        selectBtn.onClick.AddListener(() =>
        {
            Select(true, true);
        });
    }

    public void SetBullet(Bullet newBullet, int bulletCount, bool usePlus = false)
    {
        bullet = newBullet;
        bulletImage.sprite = bullet.icon;
        _currentBullets = bulletCount;
        _usePlus = usePlus;
        UpdateUI();
    }

    public void AddBulletCount(int bulletCount)
    {
        if (bullet.infinite)
        {
            return;
        }

        _currentBullets += bulletCount;
        // The upper bound is the value itself, so this only floors at zero: a count of 2 plus -3
        // gives -1, which becomes 0.
        _currentBullets = Mathf.Clamp(_currentBullets, 0, _currentBullets);
        UpdateUI();
        PlayerPrefs.SetInt(bullet.bulletName, _currentBullets);
        if (_currentBullets != 0)
        {
            return;
        }

        // After the last round is used, the first sibling card is selected. If that card also has
        // no rounds, its animated Select only shakes it.
        transform.parent.GetChild(0).GetComponent<BulletCard>().Select(true, true);
    }

    private void UpdateUI()
    {
        // With usePlus, a count of 5 reads "+5". A grey overlay is shown while HasBullets is
        // false.
        bulletsCount.text = _currentBullets == -100 ? "无限." : _usePlus ? "+" + _currentBullets : _currentBullets.ToString();
        greyImage.SetActive(!HasBullets());
    }

    public void Select(bool select, bool animate = true)
    {
        if (animate)
        {
            // An empty, non-infinite card shakes sideways and returns before any selection or
            // scale change.
            if (!bullet.infinite && _currentBullets <= 0)
            {
                transform.GetChild(1).DOPunchPosition(new Vector3(10, 0, 0), 0.3f, 10);
                return;
            }

            transform.GetChild(1).DOPunchScale(Vector3.one * 0.05f, 0.3f, 10,1f);
        }

        if (select)
        {
            // The list includes this card, so it is skipped and only the others are deselected.
            var allCards = transform.parent.GetComponentsInChildren<BulletCard>();

            foreach (var card in allCards)
            {
                if (card != this)
                {
                    card.Select(false, false);
                }
            }

            GameManager.Instance.Shooter.SetBullet(bullet);
        }

        transform.localScale = select ? Vector3.one * 1.1f : Vector3.one;
        bgImageShadow.enabled = !select;
        selectImage.SetActive(select);
    }

    private bool HasBullets()
    {
        return _currentBullets == -100 || _currentBullets > 0;
    }
}
