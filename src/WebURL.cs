/*
 * Opens the address in URL with the system's default handler whenever OpenLink is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebURL : MonoBehaviour
{
    public string URL;

    public void OpenLink()
    {
        Application.OpenURL(URL);
    }
}
