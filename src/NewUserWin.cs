/*
 * Clears the animator's Enter flag on every frame that the device reports no internet
 * reachability.
 */
using UnityEngine;

public class NewUserWin : SystemWindow {

    protected override void Awake()
    {
        base.Awake();

    }

    void Update()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            animator.SetBool("Enter", false);
        }
    }

}
