/*
 * Gives each MonoBehaviour subclass one static instance. Awake records itself, and Instance
 * searches the scene when no instance is set. Destroy removes the object and clears the reference.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour 
	where T : MonoBehaviour
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }

            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        // A later Awake overwrites the earlier instance rather than rejecting it.
        m_Instance = this as T;
    }

    public static T Get()
	{
		return Instance;
	}

    public static void Destroy()
    {
        if (m_Instance != null)
        {
            GameObject.Destroy(m_Instance.gameObject);
            m_Instance = null;
        }
    }
}
