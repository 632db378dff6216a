/*
 * Declares a component whose Start and Update are empty.
 */
using UnityEngine;

public class OpenNewLevel : MonoBehaviour {

    void Start() {

    }

    void Update() {

    }
}
