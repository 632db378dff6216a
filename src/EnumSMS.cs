using UnityEngine;
/// <summary>
/// Information sent to all the listeners (UI)
/// </summary>
public enum ENUMSMS_TYPE {
	/// <summary>
	/// New values should go at the end, since values saved in scenes are stored as numbers.
	/// </summary>
	IN_GAME_ACTION,AFTER_ACTION,BALL_ACTION,BEFORE_DESTROY_LAST_BALL,AFTER_DESTROY_LAST_GROUP, SYSTEM_INVISIBLE, FADE_START, FADE_END,
	MULTIPLAYER, TAMBOURINE_SETUP, TAMBOURINE_ACTIVATE, TAMBOURINE_OFF, TAMBOURINE_BALL_FINISH, SHOW_POWERSCOUNT, EXTRA_BALL, PREBALL_ACTION,
	WIN_LOSE,
}
public class EnumSMS : Message {
	public EnumSMS (Transform owner, object data) : base(owner, data) {}
}
