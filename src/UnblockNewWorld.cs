/*
 * Popup showing a localized "NewWorld" or "FinishGame" message. When its hide animation ends it
 * may open the rating prompt and load world selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnblockNewWorld : SystemWindow {
	public Text text;
	bool newWorld = false;
	bool gotoWorld = false;
	public void Show(bool newWorld, bool gotoWorld)
	{
		this.gotoWorld = gotoWorld;
		this.newWorld = newWorld;
		animator.SetBool("Enter",true);
		text.text = LocalizationMgr.Singleton.GetLocalizatedKey(newWorld ? "NewWorld" : "FinishGame");
	}
	public void OnPressOK()
	{
		animator.SetBool ("Enter", false);
	}

	protected override void OnHidden ()
	{
		base.OnHidden ();
		ScreenManager screenManager = FindObjectOfType<ScreenManager>();
		// The rating prompt appears unless "Rated" equals 1; a missing key reads as -1.
		if(PlayerPrefs.GetInt("Rated",-1)!=1)
			DoYouLikeThisGame.Singleton.Show(true);
		if(gotoWorld)
		{
			screenManager.LoadScreen("WorldSelection");
		}
	}

}
