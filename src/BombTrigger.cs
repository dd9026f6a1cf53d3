/*
 * Sits on the ball. Collisions are ignored until Activate. The first collision after that disarms
 * it, spawns an explosion, vibrates if enabled, passes the object hit to GameManager.OnHit, and
 * destroys the ball.
 */
using UnityEngine;

public class BombTrigger : MonoBehaviour
{
    [SerializeField] private GameObject smoke;
    [SerializeField] private GameObject explosion;
    private bool _active;

    public void SpawnSmoke()
    {
        Instantiate(smoke, transform.position, Quaternion.identity);
    }

    public void Activate()
    {
        _active = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!_active)
        {
            return;
        }

        _active = false;
        Instantiate(explosion, transform.position, Quaternion.identity);
        if (Settings.Instance.IsVibro)
        {
            Vibration.VibratePeek();
        }

        GameManager.Instance.OnHit(collision.gameObject);
        Destroy(gameObject);
    }
}
