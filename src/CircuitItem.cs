using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the circuit list (and of the world list): title, description, picture, stars
/// won, stars needed, reward, best lap, a delete button and the lock state. The GameObject's name
/// is the circuit (or world) key.
/// </summary>
public class CircuitItem : MonoBehaviour
{
    public Text Title;
    public Text Description;
    public Button bin;
    public Image PhotoImage;

    /// <summary>
    /// Shown while the entry is locked; it holds the text with the stars needed.
    /// </summary>
    public GameObject Lock;
    public Text NeedStars;

    public Text Reward;
    public Text BestTime;

    /// <summary>
    /// Star icons in order; the first ones, as many as the stars won, are shown.
    /// </summary>
    public List<GameObject> Stars = new List<GameObject>();

    public bool IsBlocked;

    public void SetNeedStars(int stars)
    {
        NeedStars.text = stars.ToString();
    }

    /// <summary>
    /// Coins show the amount and the coin name; a car shows its localized name, as the reward
    /// popup does. A user's circuit has no reward.
    /// </summary>
    public void SetReward(RewardData reward)
    {
        if (string.IsNullOrEmpty(reward.ExtraValue))
        {
            Reward.text = string.Empty;
            return;
        }
        switch (reward.Type)
        {
            case RewardData.TYPE.COINS:
                Reward.text = int.Parse(reward.ExtraValue) + " " + LocalizationMgr.Singleton.GetLocalizatedKey("Gadires");
                break;
            case RewardData.TYPE.CAR:
                Reward.text = LocalizationMgr.Singleton.GetLocalizatedKey(reward.ExtraValue);
                break;
        }
    }

    public void SetNumberStars(int stars)
    {
        for (int i = 0; i < Stars.Count; i++)
        {
            Stars[i].SetActive(i < stars);
        }
    }

    public void SetBestTime(string time)
    {
        BestTime.text = time;
    }

    public void SetAsUnBlocked(bool unblocked)
    {
        IsBlocked = !unblocked;
        Lock.SetActive(IsBlocked);
    }
}
