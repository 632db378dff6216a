using UnityEngine;
[System.Serializable]
public class RewardData {
	/// <summary>
	/// ExtraValue holds a coin amount for COINS and a localization key for CAR.
	/// </summary>
	public enum TYPE { COINS, CAR}
	public TYPE Type;
	public string ExtraValue;
	public string PrefabPath;
}
