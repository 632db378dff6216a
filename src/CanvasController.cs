/*
 * Each frame it checks canvas.enabled and, when it has changed, enables or disables every listed
 * behaviour to match.
 */
using UnityEngine;
using System.Collections.Generic;

public class CanvasController : MonoBehaviour {

    public Canvas canvas;
    public List<MonoBehaviour> mono;

    /// <summary>
    /// Starts false, so an enabled canvas syncs the list on the first frame and a disabled one
    /// leaves it untouched.
    /// </summary>
    private bool lastActive;

    // Update is called once per frame
    void Update ()
    {
	    if (canvas.enabled != lastActive)
        {
            for (int i = 0; i < mono.Count; i++)
            {
                mono[i].enabled = canvas.enabled;
            }
        }

        lastActive = canvas.enabled;
	}
}
