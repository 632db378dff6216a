using UnityEngine;



/// <summary>
/// Quits the application when the back-quote key is pressed.
/// </summary>
public class BackQuoteListener : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update () {
        // Skips the key check on frames with no key held.
        if (Input.anyKey)
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                Application.Quit();
            }
        }
    }
}
