using UnityEngine;

public class UserInDataBaseWin : SystemWindow {

	protected override void Awake ()
	{
		base.Awake ();
	}
	
	// Update is called once per frame
	void Update () {
		// Checked every frame. The window closes as soon as the network is unreachable, and
		// nothing here reopens it.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			animator.SetBool("Enter",false);
		}
	}
}
