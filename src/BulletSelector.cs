/*
 * Start makes one card per GameDB bullet in list order. Its count comes from PlayerPrefs under the
 * bullet's name, and the first card is selected. Lookups by name use First, so an unknown name
 * throws. HasNoBoosters is true when every limited card is at zero or below, including when all
 * bullets are unlimited.
 */
using System.Linq;
using UnityEngine;

public class BulletSelector : SingletonMonoBehaviour<BulletSelector>
{
    [SerializeField] private BulletCard cardPrefab;

    private void Start()
    {
        foreach (var bullet in GameDB.Instance.bullets)
        {
            // -100 marks an unlimited card.
            Instantiate(cardPrefab, transform).SetBullet(bullet, bullet.infinite ? -100 : PlayerPrefs.GetInt(bullet.bulletName));
        }

        transform.GetChild(0).GetComponent<BulletCard>().Select(true, false);
    }

    public void AddBullet(string bulletName, int count)
    {
        Card(bulletName).AddBulletCount(count);
    }

    public bool CanShootThatBullet(string bulletName)
    {
        var card = Card(bulletName);
        return card.Bullet.infinite || card.CurrentBullets > 0;
    }

    public bool HasNoBoosters()
    {
        return GetComponentsInChildren<BulletCard>().All(card => card.Bullet.infinite || card.CurrentBullets <= 0);
    }

    private BulletCard Card(string bulletName)
    {
        return GetComponentsInChildren<BulletCard>().First(card => card.Bullet.bulletName == bulletName);
    }
}
