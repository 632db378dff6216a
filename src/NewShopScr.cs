/*
 * Runs a shop screen built from ShopElement children. Start wires every element's highlight event
 * and highlights the first element. Highlighting selects it, resets the quantity to 1, moves a
 * selection marker, and refreshes name, description, price, owned count and icon. Each refresh is
 * a fade-out/fade-in coroutine with one slot per widget, so a newer call stops the older fade.
 * Buying depends on the item's Unique flag: unique items go to Purchaser with OnPurchaseOk and
 * OnPurchaseFail as callbacks, and other items are paid from VirtualMoney. Both buying paths add a
 * ShopItem to UserInventory's shop, save it, and refresh the panel. Update watches EventSystem
 * focus to move or hide the marker, and sends non-mouse submit input to the buy button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewShopScr : UIScreen {

    /// <summary>
    /// Shown only for non-unique items and hidden for unique ones; it may be left unassigned,
    /// because every use is null-checked.
    /// </summary>
    public Image gadir;
    Purchaser purchaser;
    /// <summary>
    /// Interactable only while the displayed item is not Unique.
    /// </summary>
    public List<UnityEngine.UI.Button> NonUniqueButtons = new List<UnityEngine.UI.Button>();
    public Text ItemName;
    public Text ItemDescription;
    /// <summary>
    /// ItemPrize shows the coin price as quantity times Prize followed by "X". ItemPrize2 shows the
    /// store's localized price for unique items. UpdateData clears whichever label the item does
    /// not use.
    /// </summary>
    public Text ItemPrize;
    public Text ItemPrize2;
    public Text ItemAvaible;
    public Image ItemPhoto;
    public Text Quantity;
    /// <summary>
    /// Null until Start highlights the first element. OnPressMore, OnPressLess, OnPurchaseOk and
    /// Update read its item without a null check, so they rely on Start having run.
    /// </summary>
    ShopElement SelectedShopElement;
    public List<ShopElement> buttons;
    public Transform Selection;
    public float SelectionSpeed = 10;
    /// <summary>
    /// Maps each element's OnHighLighted back to its element so the shared highlight handler can
    /// find it. Add throws if two elements share one OnHighLighted.
    /// </summary>
    public Dictionary<OnHighLighted, ShopElement> ButtonsShopInfo = new Dictionary<OnHighLighted, ShopElement>();
    LocalizationMgr localization;
    /// <summary>
    /// Kept between 1 and 99 by OnPressMore and OnPressLess, and reset to 1 when another element is
    /// highlighted. Only VirtualBuy multiplies by it; store purchases always grant one lot.
    /// </summary>
    private int quantity = 1;
    public Button BuyButton;
    /// <summary>
    /// Each ManagedCoroutine field holds the running animation for one widget, so the matching
    /// setter can stop it before starting a new one.
    /// </summary>
    ManagedCoroutine SetItemAvaibleCoroutine;
    ManagedCoroutine SetItemPrizeCoroutine;
    ManagedCoroutine SetItemQuantityCoroutine;
    ManagedCoroutine SetItemDescriptionCoroutine;
    ManagedCoroutine SetItemNameCoroutine;
    ManagedCoroutine SelectionManaged;
    ManagedCoroutine SetIconCoroutine;
    ManagedCoroutine SetIconManaged;

    protected override void Start () {
        base.Start();
        purchaser = FindObjectOfType<Purchaser>();
        localization = FindObjectOfType<LocalizationMgr>();
        buttons = new List<ShopElement>(GetComponentsInChildren<ShopElement>());
        foreach (ShopElement button in buttons) {
            button.onHightLighted.OnHighLightedEvt += Button_OnHighLightedEvt;
            button.onHightLighted.OnPressedEvt += Button_OnPressedEvt;
            ButtonsShopInfo.Add(button.onHightLighted, button);
        }
        // Requires at least one ShopElement child. SelectedShopElement is still null here, so the
        // handler's inequality check passes and the panel is filled for the first element.
        Button_OnHighLightedEvt(buttons[0].onHightLighted, buttons[0].gameObject);
    }
    public override void OnShownEnter() {
        MoneyUpdate.Singleton.Show(true);
        base.OnShownEnter();
    }
    public override void OnHidingEnter() {
        MoneyUpdate.Singleton.Show(false);
        base.OnHidingEnter();

    }
    /// <summary>
    /// Raises the quantity up to 99 and redraws the coin price; for example, Prize 50 at quantity 3
    /// shows "150X". At 99 the press does nothing.
    /// </summary>
    public void OnPressMore () {
        if (quantity < 99) {
            quantity++;
            SetItemQuantity(quantity.ToString());
            SetItemPrize((quantity * SelectedShopElement.item.Prize).ToString() + "X", ItemPrize);
        }
    }
    public void OnPressLess () {
        if (quantity > 1) {
            quantity--;
            SetItemQuantity(quantity.ToString());
            SetItemPrize((quantity * SelectedShopElement.item.Prize).ToString() + "X", ItemPrize);
        }
    }
    void Button_OnPressedEvt(OnHighLighted highlighted, GameObject button) {
    }

    /// <summary>
    /// Unique items are bought through the store and other items with coins; with no selection the
    /// press is ignored.
    /// </summary>
    public void OnPressBuy () {
        if (SelectedShopElement != null) {
            if (SelectedShopElement.item.Unique) {
                RealBuy();
            } else {
                VirtualBuy();
            }
        }
    }
    /// <summary>
    /// Detaches both callbacks so a later purchase result does not call back into this screen.
    /// </summary>
    public void OnPurchaseFail () {
        purchaser.OnPurchase = null;
        purchaser.OnPurchaFail = null;

    }

    /// <summary>
    /// Store callback for unique items. The grant is always one lot (item.Number times 1), whatever
    /// the quantity counter shows, and a unique item that is already owned is not added again.
    /// </summary>
    public void OnPurchaseOk(string productId, object userObj) {
        purchaser.OnPurchase = null;
        purchaser.OnPurchaFail = null;
        purchaser.PurchasedUserObj = null;
        InventoryData inventory = UserInventory.Singleton.InventoryData;
        int quantityNow = 1;
        Singletons.LogEvent("Market", "Bought:" + quantityNow + " " + productId, "Price:" + purchaser.GetProduct(productId).metadata.localizedPriceString, 1);

        if (inventory.shop == null) {
            inventory.shop = new Shop();
        }

        ShopItem boughtItem = new ShopItem(SelectedShopElement.item.Name, SelectedShopElement.item.Type, SelectedShopElement.item.Prize, SelectedShopElement.item.Description, SelectedShopElement.item.Source , SelectedShopElement.item.Number * quantityNow, SelectedShopElement.item.Unique);
        ShopItem ownedItem = UserInventory.Singleton.InventoryData.shop.FindItem(SelectedShopElement.item);

        // For an owned unique item, the new ShopItem is discarded and the inventory is left as it
        // was.
        if (boughtItem.Unique && ownedItem != null)
        {
            boughtItem.Number = 1;
        } else {
            boughtItem = inventory.shop.AddItem(boughtItem);
        }

        UserInventory.Singleton.Save();
        // Re-read after saving, so the count shown is what the inventory now holds, or 0 when the
        // item is absent.
        ownedItem = UserInventory.Singleton.InventoryData.shop.FindItem(SelectedShopElement.item);
        if (ownedItem != null) {
            SetItemAvaible(ownedItem.Number.ToString());
        } else {
            SetItemAvaible("0");
        }

        // Refreshing re-runs the buyable check, so a unique item that was just bought now disables
        // BuyButton.
        UpdateData(SelectedShopElement.GetComponent<Button>(), SelectedShopElement);
    }
    private void RealBuy() {
        // Callbacks are set before BuyItem is called. The product id is the item Name, the same
        // key UpdateData passes to GetProduct.
        purchaser.OnPurchase = OnPurchaseOk;
        purchaser.OnPurchaFail = OnPurchaseFail;
        purchaser.BuyItem(SelectedShopElement.item.Name);
    }
    private void VirtualBuy() {
        InventoryData inventory = UserInventory.Singleton.InventoryData;
        int quantityNow = quantity;

        // Needs Prize times quantity coins; for example, Prize 50 and quantity 3 need at least
        // 150. With 149, nothing is deducted or added and a VIBRATE_COINS message is sent instead.
        if (inventory.VirtualMoney >= (SelectedShopElement.item.Prize * quantityNow)){
            Singletons.LogEvent("Market", "Bought:" + quantityNow + " " + SelectedShopElement.item.Name, "Price:" + (SelectedShopElement.item.Prize * quantityNow), 1);
            inventory.VirtualMoney -= (SelectedShopElement.item.Prize * quantityNow);

            if (inventory.shop == null) {
                inventory.shop = new Shop();
            }

            // Number is scaled by the quantity; for example, item.Number 5 bought 3 times adds 15.
            ShopItem boughtItem = new ShopItem(SelectedShopElement.item.Name, SelectedShopElement.item.Type, SelectedShopElement.item.Prize, SelectedShopElement.item.Description, SelectedShopElement.item.Source, SelectedShopElement.item.Number * quantityNow, SelectedShopElement.item.Unique);

            boughtItem = inventory.shop.AddItem(boughtItem);

            UserInventory.Singleton.Save();

            ShopItem ownedItem = UserInventory.Singleton.InventoryData.shop.FindItem(SelectedShopElement.item);
            if (ownedItem != null) {
                SetItemAvaible(ownedItem.Number.ToString());
            } else {
                SetItemAvaible("0");
            }

            UpdateData(SelectedShopElement.GetComponent<Button>(), SelectedShopElement);
        } else {
            MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.VIBRATE_COINS);
        }

    }

    /// <summary>
    /// Re-highlighting the current element is ignored, so the chosen quantity survives. For a new
    /// element the quantity is reset before UpdateData, so the price is drawn for 1. The dictionary
    /// indexer throws if the sender was never registered in Start.
    /// </summary>
    void Button_OnHighLightedEvt(OnHighLighted highlighted, GameObject button) {
        ShopElement highlightedElement = ButtonsShopInfo[highlighted];
        if (SelectedShopElement!=highlightedElement) {
            quantity = 1;
            SelectedShopElement = highlightedElement;
            SetSelectionInPos(button.transform.position);
            UpdateData(highlighted.button, highlightedElement);
            SetItemQuantity("1");
        }
    }

    /// <summary>
    /// An item is buyable when it is not Unique, or when it is Unique and not yet owned.
    /// </summary>
    void UpdateData(Button button , ShopElement element) {
        ShopItem ownedItem = UserInventory.Singleton.InventoryData.shop.FindItem(element.item);
        bool buyable = (!element.item.Unique || (element.item.Unique && ownedItem == null));

        // If focus sits on BuyButton just before it is disabled, focus moves back to the selected
        // element's highlight object.
        if (!buyable && (EventSystem.current!=null && EventSystem.current.currentSelectedGameObject!=null && EventSystem.current.currentSelectedGameObject == BuyButton.gameObject)) {
            EventSystem.current.SetSelectedGameObject(SelectedShopElement.onHightLighted.gameObject);
        }
        BuyButton.interactable = buyable;
        foreach (Button b in NonUniqueButtons) {
            b.interactable = !element.item.Unique;
        }
        SetItemName(localization.GetLocalizatedKey(element.item.Name));
        SetItemDescription(localization.GetLocalizatedKey(element.item.Description));
        // For unique items, the coin label is cleared at once without a fade and the store's
        // localized price fades into ItemPrize2. Non-unique items do the reverse with the coin
        // price.
        if (element.item.Unique) {
            if (gadir != null) {
                gadir.gameObject.SetActive(false);
            }
            ItemPrize.text = string.Empty;
            SetItemPrize(purchaser.GetProduct(element.item.Name).metadata.localizedPriceString, ItemPrize2);
        } else {
            if (gadir != null) {
                gadir.gameObject.SetActive(true);
            }
            ItemPrize2.text = string.Empty;
            SetItemPrize((quantity * element.item.Prize).ToString()+"X", ItemPrize);
        }
        // The icon reuses the sprite of the element's Button Image.
        SetIcon(button.GetComponent<Image>().sprite);
        if (ownedItem!=null) {
            SetItemAvaible(ownedItem.Number.ToString());
        } else {
            SetItemAvaible("0");
        }
        
    }

    /// <summary>
    /// A one-shot NextScreen preference overrides the destination. It is deleted after loading
    /// starts, so the next Back goes to MainMenu.
    /// </summary>
    public void OnPressBack () {
        if (PlayerPrefs.HasKey("NextScreen")) {
            string nextScreen = PlayerPrefs.GetString("NextScreen");
            FindObjectOfType<LoadingScreen>().Load(nextScreen, true);
            PlayerPrefs.DeleteKey("NextScreen");
        } else {
            ScreenMgr.LoadScreen("MainMenu");
        }
    }
    /// <summary>
    /// Every setter below follows this pattern: stop the previous animation in its slot, then start
    /// a fresh one.
    /// </summary>
    void SetSelectionInPos(Vector3 position) {
        if (SelectionManaged != null) {
            SelectionManaged.Stop();
            SelectionManaged = null;
        }
        SelectionManaged = new ManagedCoroutine(SetSelectionIn(position));
        StartCoroutine(SelectionManaged.Start());
    }

    void SetItemAvaible (string newText) {
        if (SetItemAvaibleCoroutine != null) {
            SetItemAvaibleCoroutine.Stop();
            SetItemAvaibleCoroutine = null;
        }
        SetItemAvaibleCoroutine = new ManagedCoroutine(ChangeText(ItemAvaible, newText));
        StartCoroutine(SetItemAvaibleCoroutine.Start());
    }
    /// <summary>
    /// Both price labels share one slot, so a fade on one label stops a running fade on the other.
    /// </summary>
    void SetItemPrize(string newText, Text target) {
        if (SetItemPrizeCoroutine != null) {
            SetItemPrizeCoroutine.Stop();
            SetItemPrizeCoroutine = null;
        }
        SetItemPrizeCoroutine = new ManagedCoroutine(ChangeText(target, newText));
        StartCoroutine(SetItemPrizeCoroutine.Start());
    }
    void SetItemQuantity(string newText) {
        if (SetItemQuantityCoroutine != null) {
            SetItemQuantityCoroutine.Stop();
            SetItemQuantityCoroutine = null;
        }
        SetItemQuantityCoroutine = new ManagedCoroutine(ChangeText(Quantity, newText));
        StartCoroutine(SetItemQuantityCoroutine.Start());
    }
    void SetItemDescription(string newText) {
        if (SetItemDescriptionCoroutine != null) {
            SetItemDescriptionCoroutine.Stop();
            SetItemDescriptionCoroutine = null;
        }
        SetItemDescriptionCoroutine = new ManagedCoroutine(ChangeText(ItemDescription, newText));
        StartCoroutine(SetItemDescriptionCoroutine.Start());
    }
    void SetItemName(string newText) {
        if (SetItemNameCoroutine != null) {
            SetItemNameCoroutine.Stop();
            SetItemNameCoroutine = null;
        }
        SetItemNameCoroutine = new ManagedCoroutine(ChangeText(ItemName, newText));
        StartCoroutine(SetItemNameCoroutine.Start());
    }

    /// <summary>
    /// Fades the label to alpha 0, swaps the text, then fades it to alpha 1. t grows by 5 times
    /// deltaTime per frame, so each phase lasts about 0.2 s, roughly 12 frames at 60 fps. The
    /// second phase always ends at alpha 1, so a fade stopped midway is recovered by the next call
    /// on the same label. If deltaTime stays 0, t never reaches 1.
    /// </summary>
    IEnumerator ChangeText (Text text, string toText) {
        float t = 0;
        Color lastColor = text.color;
        Color newColor = lastColor;
        newColor.a = 0;
        do {
            t += 5 * Time.deltaTime;
            t = Mathf.Clamp(t, 0, 1);
            text.color = Color.Lerp(lastColor, newColor, t);
            yield return new WaitForEndOfFrame();
        } while (t < 1);
        text.text = toText;
        lastColor = newColor;
        newColor = lastColor;
        newColor.a = 1;
        t = 0;
        do {
            t += 5 * Time.deltaTime;
            t = Mathf.Clamp(t, 0, 1);
            text.color = Color.Lerp(lastColor, newColor, t);
            yield return new WaitForEndOfFrame();
        } while (t < 1);
    }

    /// <summary>
    /// Uses the same fade, move, fade sequence at SelectionSpeed per second; with the default of
    /// 10, each phase lasts about 0.1 s. The world position is converted into the local space of
    /// the marker's parent before the jump.
    /// </summary>
    IEnumerator SetSelectionIn (Vector3 position) {
        Image selection = Selection.GetComponent<Image>();
        Vector3 target = selection.transform.parent.InverseTransformPoint(position);

        Color initialColor = selection.color;
        Color finalColor = initialColor;
        finalColor.a = 0;
        float time = 0;
        do {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            selection.color = Color.Lerp(initialColor, finalColor, time);
            yield return new WaitForEndOfFrame();
        } while (time < 1);

        selection.transform.localPosition = target;

        initialColor = selection.color;
        finalColor = initialColor;
        finalColor.a = 1;
        time = 0;
        do {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            selection.color = Color.Lerp(initialColor, finalColor, time);
            yield return new WaitForEndOfFrame();
        } while (time < 1);

        SelectionManaged = null;

    }
    void SetIcon(Sprite sprite) {
        if (SetIconCoroutine != null) {
            SetIconCoroutine.Stop();
            SetIconCoroutine = null;
        }
        SetIconCoroutine = new ManagedCoroutine(SetIconEnum(sprite));
        StartCoroutine(SetIconCoroutine.Start());
    }
    /// <summary>
    /// Fades the photo out at SelectionSpeed, swaps the sprite while it is invisible, then fades it
    /// back to alpha 1.
    /// </summary>
    IEnumerator SetIconEnum(Sprite sprite) {
        Image icon = ItemPhoto;
        Color initialColor = icon.color;
        Color finalColor = initialColor;
        finalColor.a = 0;
        float time = 0;
        do {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            icon.color = Color.Lerp(initialColor, finalColor, time);
            yield return new WaitForEndOfFrame();
        } while (time < 1);

        icon.sprite = sprite;

        initialColor = icon.color;
        finalColor = initialColor;
        finalColor.a = 1;
        time = 0;
        do {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            icon.color = Color.Lerp(initialColor, finalColor, time);
            yield return new WaitForEndOfFrame();
        } while (time < 1);

        SetIconCoroutine = null;
    }
    
    /// <summary>
    /// Holds the previous frame's focus state, so the marker moves only when focus enters or leaves
    /// a ShopElement.
    /// </summary>
    bool lastSelectedBuyItem = false;
    protected override void Update () {
        base.Update();
        EventSystem eventSystem = EventSystem.current;

        bool SelectedBuyItem = eventSystem != null && eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.GetComponent<ShopElement>()!=null;

        if (lastSelectedBuyItem!=SelectedBuyItem) {
            if (!SelectedBuyItem) {
                // A far offset to the right moves the marker out of view when no element has
                // focus.
                SetSelectionInPos(Vector3.right * 100000);
            } else {
                SetSelectionInPos(eventSystem.currentSelectedGameObject.transform.position);
            }

        }
        lastSelectedBuyItem = SelectedBuyItem;

        // True in any frame where the left or right mouse button is held, pressed or released. The
        // submit branch is skipped then, so only non-mouse submit input moves focus.
        bool Pressing = (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(1) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1));
        if (BuyButton != null && !Pressing && Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON])!=0 && SelectedBuyItem) {
            ShopItem ownedItem = UserInventory.Singleton.InventoryData.shop.FindItem(SelectedShopElement.item);

            // Uses the same buyable rule as UpdateData. Focus jumps to BuyButton and the marker
            // moves out of view.
            if (!SelectedShopElement.item.Unique || (SelectedShopElement.item.Unique && ownedItem == null)) {
                eventSystem.SetSelectedGameObject(BuyButton.gameObject);
                BuyButton.Select();
                SetSelectionInPos(Vector3.right * 100000);
            }
        }


    }

    void ResetGame() {
        Singletons singletons = FindObjectOfType<Singletons>();
        // DestroyImmediate removes the Singletons object right away, before level 0 is loaded.
        DestroyImmediate(singletons.gameObject);
        Application.LoadLevel(0);
    }

    public void ResetStory() {
        StoryModeData.Singleton.ResetStory();
        UserInventory.Singleton.RestorePlayerInventory();
        // Refreshes the panel so the owned count and buy state reflect the restored inventory.
        UpdateData(SelectedShopElement.GetComponent<Button>(), SelectedShopElement);
    }

}
