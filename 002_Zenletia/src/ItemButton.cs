/*
 * Drives one slot on the stage-preparation screen for a consumable goods type. Initialize resolves
 * the child objects and picks the background. SetItemInfo must be called after it: it finds the
 * item's table entry and product list, then either shows the empty state or enables the slot,
 * unlocks it by stage, and refreshes the count, icon and promotion badge. A tap either opens the
 * purchase layer or toggles equip selection, then raises onSelectedChanged. While an item is
 * equipped, the displayed count is one lower than the number owned.
 */
using System;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;

public class ItemButton : MonoBehaviour
{
    private List<Product> products;
    private StageReadyLayer parentLayer;

    private StageReadyItem itemInfo;
    private GoodsType itemType;

    private bool isUsable;

    /// <summary>
    /// Equip toggle state. UpdateItemCount reapplies it through SetEquip, so it survives count
    /// refreshes.
    /// </summary>
    private bool isEquiped;
    private bool isEquipType;
    /// <summary>
    /// Owned count capped at 999. SetEquip subtracts one from it for the label while equipped.
    /// </summary>
    private int currentItemCount;

    private UISprite bgSprite;
    private UILabel bgLabel;

    private GameObject emptyObject;

    private GameObject itemObject;
    private UISprite itemSprite;
    private UILabel itemLabel;
    private UILabel itemCountLabel;

    private GameObject buttons;
    private GameObject buyButton;
    private GameObject equipButton;
    private GameObject equipButtonNormal;
    private GameObject equipButtonSelected;

    private GameObject eventDiscount;
    private GameObject eventBonus;
    private GameObject eventBundle;
    private UILabel eventDiscountRate;
    private UILabel eventBonusRate;

    /// <summary>
    /// Colour of the count label when none are owned.
    /// </summary>
    private readonly Color colorCustomBrown = new Color(0.509803922f, 0.490196078f, 0.450980392f);

    /// <summary>
    /// Raised after every handled tap, whether or not a buy or equip action ran.
    /// </summary>
    public Action onSelectedChanged;

    /// <summary>
    /// Resolves a fixed child hierarchy by path. Transform.Find returns null for a missing child
    /// and the next access then throws, so the prefab layout must match these paths.
    /// </summary>
    private void GetObjectRef()
    {
        bgSprite = transform.Find("Bg").GetComponent<UISprite>();
        bgLabel = bgSprite.transform.Find("Label").GetComponent<UILabel>();

        emptyObject = transform.Find("Empty").gameObject;

        itemObject = transform.Find("Item").gameObject;
        itemSprite = itemObject.transform.Find("Icon").GetComponent<UISprite>();
        itemLabel = itemObject.transform.Find("Name").GetComponent<UILabel>();
        itemCountLabel = itemObject.transform.Find("Amount/Count").GetComponent<UILabel>();

        buttons = itemObject.transform.Find("Buttons").gameObject;
        buyButton = buttons.transform.Find("Buy").gameObject;
        equipButton = buttons.transform.Find("Equip").gameObject;
        equipButtonNormal = equipButton.transform.Find("Normal").gameObject;
        equipButtonSelected = equipButton.transform.Find("Selected").gameObject;

        eventDiscount = transform.Find("Event/Discount").gameObject;
        eventBonus = transform.Find("Event/Bonus").gameObject;
        eventBundle = transform.Find("Event/Bundle").gameObject;
        eventDiscountRate = eventDiscount.gameObject.transform.Find("Rate").GetComponent<UILabel>();
        eventBonusRate = eventBonus.gameObject.transform.Find("Rate").GetComponent<UILabel>();
    }

    /// <summary>
    /// Must run before SetItemInfo, which writes to the labels resolved here. Equip-type slots get
    /// a different background sprite.
    /// </summary>
    public void Initialize(StageReadyLayer parentLayer, bool isEquipType)
    {
        GetObjectRef();

        this.parentLayer = parentLayer;
        this.isEquipType = isEquipType;

        bgSprite.spriteName = (isEquipType) ? "prep_item_box_03" : "prep_item_box_02";
    }

    /// <summary>
    /// Looks up the static entry for the type, then its product list under the entry's itemTypeKey.
    /// With no list, the slot shows the empty state and stops.
    /// </summary>
    public void SetItemInfo(Dictionary<string, List<Product>> productMap, GoodsType type)
    {
        this.itemType = type;
        this.itemInfo = GetItemInfo(itemType);

        this.products = (productMap.ContainsKey(itemInfo.itemTypeKey))
            ? productMap[itemInfo.itemTypeKey] : null;

        // The localization key uses the enum's numeric value, not its name.
        this.itemLabel.text = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)this.itemType + ".Name");
        this.bgLabel.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Item.OpenStage"), itemInfo.openStage);
        
        if(products == null)
        {
            SetEmpty();
            return;
        }

        SetEnable(true);
        // The slot is usable once the user's active stage reaches openStage: with openStage 7,
        // active stage 6 locks it and 7 unlocks it. This must come before UpdateItemCount, which
        // reads isUsable to choose the icon and buttons.
        SetUsable(itemInfo.openStage <= LineGameManager.instance.GetUser().activeStage);

        UpdateItemCount();
        UpdateEvent();
    }

    /// <summary>
    /// Replaces the open-stage text written by SetItemInfo with the coming-soon text and turns off
    /// clicks.
    /// </summary>
    public void SetEmpty()
    {
        SetEnable(false);
        SetUsable(false);

        this.bgLabel.text = I2.Loc.ScriptLocalization.Get("Text.Item.ComingSoon");
    }

    private void SetEnable(bool enable)
    {
        this.emptyObject.SetActive(!enable);
        this.itemObject.SetActive(enable);
    }

    /// <summary>
    /// Switches click handling on or off for both the slot root and its Buttons container.
    /// </summary>
    private void SetUsable(bool usable)
    {
        this.isUsable = usable;

        this.transform.GetComponent<UIButtonMessage>().enabled = usable;
        this.transform.GetComponent<Button>().enable = usable;
        this.buttons.GetComponent<UIButtonMessage>().enabled = usable;
        this.buttons.GetComponent<Button>().enable = usable;
    }

    public GoodsType GetItemType()
    {
        return itemType;
    }

    /// <summary>
    /// Only equip-type slots can report a selection.
    /// </summary>
    public bool GetEquipSelected()
    {
        return isEquipType && isEquiped;
    }

    /// <summary>
    /// Recomputes the count, icon and visible action button. For example, 1500 owned shows 999. An
    /// equip-type slot with 0 owned shows the buy button, and with 3 owned shows the equip button.
    /// When the slot is unusable, neither button shows and the disabled icon variant is used.
    /// </summary>
    private void UpdateItemCount()
    {
        currentItemCount = Mathf.Min(LineGameManager.instance.GetUser().GetOwnItemCount(itemType), 999);

        GameObject icons = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.ITEMS, ZenleTiaUtils.GetGoodsAtlasName(itemType));
        itemSprite.atlas = (icons != null) ? icons.GetComponent<UIAtlas>() : null;
        itemSprite.spriteName = (isUsable) ? ZenleTiaUtils.GetGoodsShopIconName(itemType) : ZenleTiaUtils.GetGoodsShopDisableIconName(itemType);

        itemCountLabel.text = currentItemCount.ToString();
        itemCountLabel.color = (currentItemCount > 0) ? Color.white : colorCustomBrown;

        bool equipable = isEquipType && currentItemCount > 0;
        buyButton.SetActive(!equipable && isUsable);
        equipButton.SetActive(equipable && isUsable);

        // Reapplies the current equip state so the label deduction and toggle visuals match the
        // new count.
        SetEquip(isEquiped);
    }

    /// <summary>
    /// Shows at most one badge. Products are scanned in order and the first with any promotion
    /// wins, testing discount, then bonus, then bundle. For example, a first product with bonusRate
    /// 20 and no discount shows the bonus badge reading 20%.
    /// </summary>
    private void UpdateEvent()
    {
        for(int i = 0; i < products.Count; i++)
        {
            if (products[i].discountRate > 0)
            {
                eventDiscountRate.text = 
                    string.Format("{0}%", products[i].discountRate.ToString());
                eventDiscount.SetActive(true);
                break;
            }
            else if(products[i].bonusRate > 0)
            {
                eventBonusRate.text = 
                    string.Format("{0}%", products[i].bonusRate.ToString());
                eventBonus.SetActive(true);
                break;
            }
            else if(products[i].bundleGoodsAmount > 0)
            {
                eventBundle.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// The two action buttons are set from opposite conditions, so at most one is active. When
    /// neither is active, the tap only raises onSelectedChanged.
    /// </summary>
    private void OnClickItem()
    {
        if (buyButton.activeSelf)
        {
            OnBuy();
        }
        else if (equipButton.activeSelf)
        {
            OnEquip();
        }

        if (onSelectedChanged != null)
        {
            onSelectedChanged.Invoke();
        }
    }

    private void OnBuy()
    {
        // Opens the purchase layer without hiding this one. It passes the item entry, its products
        // and the owning layer as positional parameters.
        SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, 
            new object[] { itemInfo, products, parentLayer });
    }

    private void OnEquip()
    {
        SetEquip(!isEquiped);
    }

    /// <summary>
    /// While equipped, the label shows one fewer than the capped count, so 3 owned shows 2.
    /// </summary>
    private void SetEquip(bool equiped)
    {
        isEquiped = equiped;

        equipButtonNormal.SetActive(!isEquiped);
        equipButtonSelected.SetActive(isEquiped);

        itemCountLabel.text = (this.currentItemCount - ((isEquiped) ? 1 : 0)).ToString();
    }

    /// <summary>
    /// Static table of the supported goods types: itemTypeKey is the key into the product map, and
    /// openStage is the stage needed to use the item. Each call builds a new entry, and any other
    /// type returns null.
    /// </summary>
    private StageReadyItem GetItemInfo(GoodsType itemType)
    {
        switch(itemType)
        {
            case GoodsType.HINT_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 4,
                    itemTypeKey = "HINT",
                    frame = "popup_buy_img_01",
                    openStage = 6
                };
            case GoodsType.SHUFFLE_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 5,
                    itemTypeKey = "SHUFFLE",
                    frame = "popup_buy_img_02",
                    openStage = 6
                };
            case GoodsType.HAMMER_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 3,
                    itemTypeKey = "HAMMER",
                    frame = "popup_buy_img_03",
                    openStage = 6
                };
            case GoodsType.MISSILE_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 34,
                    itemTypeKey = "MISSILE",
                    frame = "popup_buy_img_04",
                    openStage = 6
                };
            case GoodsType.EASY_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 33,
                    itemTypeKey = "EASY",
                    frame = "popup_buy_img_06",
                    openStage = 7
                };
            case GoodsType.PLUS_3_SEC_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 43,
                    itemTypeKey = "PLUS_3_SEC",
                    frame = "popup_buy_img_05",
                    openStage = 7
                };
            case GoodsType.LIGHTNING_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 47,
                    itemTypeKey = "LIGHTNING",
                    frame = "popup_buy_img_07",
                    openStage = 7
                };
            case GoodsType.AUTO_HINT_ITEM:
                return new StageReadyItem()
                {
                    goodsType = 53,
                    itemTypeKey = "AUTO_HINT",
                    frame = "popup_buy_img_08",
                    openStage = 7
                };
            default:
                return null;
        }
    }
}
