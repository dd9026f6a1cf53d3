/*
 * StartFire plays a punch-rotation swing and, when it ends, tells the level's Shoot to fire. Death
 * shrinks the catapult to nothing over one second.
 */
using DG.Tweening;
using UnityEngine;

public class Catapult : MonoBehaviour
{
    public Transform ballHolder;
    public Transform startShootPoint;
    [SerializeField] private Vector3 swing = new Vector3(-30, 0, 0);
    [SerializeField] private float swingTime = 0.3f;

    public void StartFire()
    {
        transform.DOPunchRotation(swing, swingTime, 1, 1).OnComplete(() =>
        {
            GameManager.Instance.Shooter.CatapultFire();
        });
    }

    public void Death()
    {
        transform.DOScale(Vector3.zero, 1f);
    }
}
