using UnityEngine;

/// <summary>
/// Moves a star from where it spawns to a Stars counter along a sideways-bowed path, then adds one
/// star and destroys itself.
/// </summary>
public class StarFly : MonoBehaviour
{
    public Stars target;
    public float speed;
    public float offset;
    public float _pos;

    private Vector3 startPos;
    public AnimationCurve curve;
    private Vector3 _side;

    void Start()
    {
        startPos = transform.position;
        var dir = target.transform.position - startPos;
        // The bow direction is perpendicular to both the flight line and the camera's view, scaled
        // by offset. The curve value at each point sets how far the star bends.
        _side = Vector3.Cross(dir.normalized, Camera.main.transform.forward) * offset;
    }

    private void Update()
    {
        _pos += Time.deltaTime * speed;
        var start = Vector3.Lerp(startPos, target.transform.position, _pos);
        transform.position = _side * curve.Evaluate(_pos) + start;
        
        // Arrival means within 0.1 units. Since Lerp clamps at 1, the remaining gap is the side
        // vector times the curve value.
        if (!(Vector3.Distance(transform.position, target.transform.position) < 0.1f))
        {
            return;
        }

        target.AddStars(1);
        Destroy(gameObject);
    }
}
