/*
 * Hides its GameObject at start when the stored "guide" value equals 1.
 */
using UnityEngine;

public class Guide : MonoBehaviour
{
    private void Start()
    {
        if(PlayerPrefs.GetInt("guide") == 1)
        {
            gameObject.SetActive(false);   
        }
    }
}
