/*
 * Turns the camera on for one frame in every max + 1. With max 8, that is one frame in nine.
 */
using UnityEngine;

public class MapCameraMgr : MonoBehaviour {

    public int counter;
    public Camera cam;

    public int max = 8;

    void LateUpdate () {

        cam.enabled = counter == 0;
        counter++;
        if (counter > max)
            counter = 0;

	}
}
