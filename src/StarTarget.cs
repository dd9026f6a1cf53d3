using UnityEngine;

/// <summary>
/// Empty MonoBehaviour base type that Stars derives from.
/// </summary>
public class StarTarget : MonoBehaviour
{
}
