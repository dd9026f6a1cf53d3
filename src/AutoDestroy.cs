/*
 * Destroys its GameObject delayTime seconds after Awake, using the value set before Awake.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float delayTime;

    private void Awake()
    {
        Invoke("DestroySelf", delayTime);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
