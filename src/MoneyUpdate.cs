using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu panel with the user's coins; other scripts reach it through the static Singleton. While
/// shown it keeps the count up to date and shakes on a VIBRATE_COINS message (coins won, or too
/// few coins for a purchase). Its button opens the window that sells coins.
/// </summary>
public class MoneyUpdate : MonoBehaviour
{
    public static MoneyUpdate Singleton;
    public Text coins;
    public Animator anim;
    public BuyCoins buyCoins;

    bool shown;
    MessageBox mail;

    private void Awake()
    {
        Singleton = this;
        anim = GetComponent<Animator>();
    }

    private void OnDestroy()
    {
        if (mail != null)
        {
            mail.UnRegister(transform);
        }
    }

    /// <summary>
    /// Showing also registers with the mailbox of the current scene, so the panel hears the coin
    /// messages of whichever menu shows it.
    /// </summary>
    public void Show(bool yes)
    {
        shown = yes;
        anim.SetBool("Enter", yes);
        if (yes)
        {
            UpdateCoins();
            mail = FindObjectOfType<BaseScene>().Mail;
            mail.Register(transform, ReceiverCallBack);
        }
    }

    public void OnPressBuyCoins()
    {
        buyCoins.animator.SetBool("Enter", true);
    }

    private void Update()
    {
        // Purchases and rewards change the coins without telling the panel.
        if (shown)
        {
            UpdateCoins();
        }
    }

    void UpdateCoins()
    {
        coins.text = UserInventory.Singleton.InventoryData.VirtualMoney.ToString();
    }

    void ReceiverCallBack(MessageBox box, Message message)
    {
        if (message is EnumSMS && (ENUMSMS_TYPE)message.Data == ENUMSMS_TYPE.VIBRATE_COINS)
        {
            anim.SetTrigger("Vibrate");
        }
    }
}
