/*
 * Tells the shooter a press here may start the player's next shot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShooterEnabler : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        GameManager.Instance.Shooter.CanShoot();
    }
}
