/*
 * Two button handlers that open fixed web pages through Application.OpenURL.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour
{
    public void OpenPP()
    {
        Application.OpenURL("https://www.gamestudio.example/privacy-policy-castle-smashers");
    }

    public void OpenCrd()
    {
        Application.OpenURL("https://www.gamestudio.example");
    }
}
