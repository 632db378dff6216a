/*
 * Deactivates its GameObject at Start when multiplayer mode is on.
 */
using UnityEngine;

public class NoActiveOnMultiplayer : MonoBehaviour {

	void Start () {
        if(GameSetup.MultiplayerMode)
        {
            gameObject.SetActive(false);
        }
	}

}
