/*
 * Shows or hides the star counter. Show(true) with a selected world sets the Enter animator flag
 * and shows that world's star count, and any other call clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarsUpdate : MonoBehaviour
{
    public static StarsUpdate Singleton;
    public Text stars;
    public string currentWorld;
    public Animator anim;

    private void Start()
    {
        Singleton = this;
        anim = GetComponent<Animator>();
    }

    public void Show(bool yes)
    {
        if (yes)
        {
            string world = GameSetup.Singleton.data.GameInfo.SelectedWorld;
            if (!string.IsNullOrEmpty(world))
            {
                anim.SetBool("Enter", yes);
                stars.text = GameDatabase.Singleton.WorldsDictionary[world].GetStarsInWorld().ToString();
                return;
            }
        }
        anim.SetBool("Enter", false);
    }
}
