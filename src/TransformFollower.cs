using UnityEngine;

/// <summary>
/// Copies the lead transform's position onto this object every frame.
/// </summary>
public class TransformFollower : MonoBehaviour
{
    [SerializeField] private Transform lead;

    void Update()
    {
        transform.position = lead.position;
    }
}
