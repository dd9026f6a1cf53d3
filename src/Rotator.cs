/*
 * Turns the object about the Y axis at speed degrees per second and overwrites any X and Z
 * rotation.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float speed=1;
    float timer = 0;

    void Start()
    {
    }

    void Update()
    {
        rotate();
    }

    void rotate()
    {
        timer += Time.deltaTime;
        transform.eulerAngles = new Vector3(0, timer * speed, 0);
    }
}
