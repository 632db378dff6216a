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

	/// <summary>
	/// Gives the reward to the user: the coins, or the car unblocked. A user's circuit has no reward.
	/// </summary>
	public void Give()
	{
		if (string.IsNullOrEmpty(ExtraValue))
		{
			return;
		}
		switch (Type)
		{
			case TYPE.COINS:
				UserInventory.Singleton.InventoryData.VirtualMoney += int.Parse(ExtraValue);
				break;

			case TYPE.CAR:
				GameSetup.UnblockCar(ExtraValue);
				break;
		}

		UserInventory.Singleton.Save();
	}
}
