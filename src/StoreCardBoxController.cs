/*
 * Renders one shop offer onto a card and carries out its purchase. FillData is the only entry
 * point. It stores the offer, picks a card type from the item count, the IAP flag and the first
 * item's kind, then SetupStoreCard resets every widget and applies the per-type layout, the score
 * colouring, the sale price and the countdown banners. Several one-second coroutines keep the
 * countdown labels current. Their flags let OnEnable restart them after the card is disabled and
 * enabled again. Buy reads the same sale flag and owned count the layout computed, so the price
 * charged follows the price shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class StoreCardBoxController : MonoBehaviour
{
    public SpriteText _itemName;
    public SpriteText _itemScore;
    public SpriteText _itemBasicValue;
    public SpriteText _maxValue;
    public UIButton _detailButton;
    public SpriteText _sellPrice;
    public SpriteText _freeText;
    public Transform _itemIconAnchor;
    public SpriteBase _locked;
    public SpriteText _lockText;
    public SpriteBase _attIcon;
    public SpriteBase _defIcon;
    public SpriteText _itemCount;
    public SpriteText _itemUsageDes;
    public SpriteBase _featuredBar;
    public SpriteText _featuredText;
    public UIButton _buyButton;
    public SpriteText _ownCountText;
    public SpriteText _attributeCountText;
    public SpriteBase _timeLimitBg;
    public SpriteText _timeLimitTextLimit;
    public SpriteText _timeLimitTextTime;
    public SpriteBase _iapRecommendTimeLimitBg;
    public SpriteText _iapRecommendLimitText;
    public SpriteText _iapRecommendTimeText;
    public SpriteBase _onSaleBg;
    public SpriteText _onSaleNumberText;
    public SpriteText _onSaleText;
    public SpriteText _onSaleOldPriceText;
    public SpriteBase _newBg;
    public SpriteText _newText;
    public Transform _itemPackIconAnchorOne;
    public Transform _itemPackIconAnchorTwo;
    public Transform _itemPackIconAnchorThree;
    public SpriteText _itemPackCountTextOne;
    public SpriteText _itemPackCountTextTwo;
    public SpriteText _itemPackCountTextThree;
    public SpriteText _iapCountText;
    public SpriteText _iapBonusText;
    public UIButton _iapGiftButton;
    public SpriteText _iapGiftText;
    public Transform _iapGiftIconAnchor;
    /// <summary>
    /// Colour markup prefixed to the current price text. It is used for the normal price and the
    /// IAP price strings.
    /// </summary>
    public string _priceColorTag;
    /// <summary>
    /// Colour markup prefixed to the struck-out original price shown while a sale applies.
    /// </summary>
    public string _oldPriceColorTag;
    public string _onSalePriceColorTag;
    /// <summary>
    /// Indexed from zero by the weapon or armor rarity minus one, so rarity 1 maps to element 0.
    /// The array must therefore hold at least as many colours as the highest rarity. Element 2 also
    /// colours the six "_sub" IAP offers.
    /// </summary>
    public Color[] _rareColors;
    public Color _itemNameDefaultColor;
    public PackedSprite _fancyHatIcon;
    /// <summary>
    /// Uniform scale applied to the first bundle icon and its mask. The second and third bundle
    /// slots use their own scales.
    /// </summary>
    public float _itemPackOneScale = 0.7f;
    public float _itemPackTwoScale = 0.6f;
    public float _itemPackThreeScale = 0.6f;
    /// <summary>
    /// Set once per FillData. Every setup, countdown and purchase method reads the offer from here.
    /// </summary>
    private StoreData _storeData;
    /// <summary>
    /// Item definition for the first entry of the offer. It is filled for every card type,
    /// including packs and IAP offers, where SetupPack and SetupBank use it for the mask or the
    /// gift icon.
    /// </summary>
    private ItemData _itemData;
    /// <summary>
    /// Minimum-roll attribute list built from _itemData. It feeds the card score, the forge or
    /// attribute description and the detail popup.
    /// </summary>
    private EquipAttList _attList;
    /// <summary>
    /// Chosen by GetStoreItemType. It decides the layout branch in SetupStoreCard and the purchase
    /// branch in Buy.
    /// </summary>
    private EW_STORE_ITEM_TYPE _type;
    /// <summary>
    /// Owned amount of a potion or element. Buy compares it against the HP potion cap, so it must
    /// be refreshed after each purchase.
    /// </summary>
    private int _ownCount;
    private bool _isNew;
    /// <summary>
    /// True only while SetupSaleInfo decided a sale is shown. Buy and ShowDetail use it to choose
    /// the discounted cost.
    /// </summary>
    private bool _isSaleOff;
    /// <summary>
    /// True only for a sale bounded by start and end times that is currently running. It drives the
    /// sale countdown coroutine and the limit banner.
    /// </summary>
    private bool _isSaleOffLimit;
    private DateTime _saleStartTime;
    private DateTime _saleEndTime;
    /// <summary>
    /// True when the offer has a visible start time other than "0". The card then counts down to
    /// _visibleEndTime and removes itself from the store when that time passes.
    /// </summary>
    private bool _isVisibleLimit;
    private DateTime _visibleStartTime;
    private DateTime _visibleEndTime;
    public StoreData StoreData
    {
        get
        {
            return this._storeData;
        }
    }
    /// <summary>
    /// Sets the buy label once per component lifetime. The per-offer setup never touches this text,
    /// so reusing the card keeps the label.
    /// </summary>
    private void Start()
    {
        this._buyButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
    }
    /// <summary>
    /// Disabling a MonoBehaviour leaves its coroutines running unless they are stopped here.
    /// Stopping all of them halts every countdown, and OnEnable restarts them from the saved flags.
    /// </summary>
    private void OnDisable()
    {
        base.StopAllCoroutines();
    }
    /// <summary>
    /// Restarts the visible and sale countdowns from the flags FillData left behind. The sale
    /// countdown is stopped by name first so only one copy runs. That works because it is started
    /// by name. The visible countdown is also started by name, so it can be stopped by name as
    /// well.
    /// </summary>
    private void OnEnable()
    {
        if (this._isVisibleLimit)
        {
            base.StopCoroutine("CountDownVisibleLimit");
            base.StartCoroutine("CountDownVisibleLimit");
        }
        if (this._isSaleOffLimit)
        {
            base.StopCoroutine("CountDownSaleOffLimit");
            base.StartCoroutine("CountDownSaleOffLimit");
            return;
        }
    }
    /// <summary>
    /// The single public setup call. The order matters: GetStoreItemType reads _storeData rather
    /// than its argument, so the field must be assigned first. The attribute list needs _itemData,
    /// and SetupStoreCard needs all three. Items[0] is read for every offer, so an offer with no
    /// items throws here.
    /// </summary>
    public void FillData(StoreData data)
    {
        this._storeData = data;
        this._type = this.GetStoreItemType(data);
        this._itemData = GameManager.Instance.ItemDatabase[this._storeData.Items[0].ItemID];
        this._attList = this.GetAttList(this._itemData);
        this.SetupStoreCard();
    }
    /// <summary>
    /// Clears the attribute count label. Every branch writes an empty string, so the count fetched
    /// for weapons and armor never reaches the screen.
    /// </summary>
    private void SetAttributeCount()
    {
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            int attCount = this._attList.GetAttCount();
            if (attCount > 0)
            {
                this._attributeCountText.Text = string.Empty;
                return;
            }
            this._attributeCountText.Text = string.Empty;
            return;
        }
        else
        {
            this._attributeCountText.Text = string.Empty;
        }
    }
    /// <summary>
    /// Ticks once per second while the PST clock is at or before the visible end time, writing the
    /// remaining time to the shared limit label. When the loop ends the store controller is asked
    /// to remove this card. After that removal nothing else on the card runs.
    /// </summary>
    private IEnumerator CountDownVisibleLimit()
    {
        while (TimeUtils.GetPSTDateTime().CompareTo(this._visibleEndTime) <= 0)
        {
            TimeSpan span = this._visibleEndTime.Subtract(TimeUtils.GetPSTDateTime());
            this._timeLimitTextTime.Text = TimeUtils.GetTimeString(span);
            yield return new WaitForSeconds(1f);
        }
        StoreUIController.Instance.RemoveItem(this);
        yield break;
    }
    /// <summary>
    /// Runs only inside the sale window, checking both bounds on each pass. Once the clock leaves
    /// the window it re-runs SetupSaleInfo and SetupTimeLimit. The card then falls back to the
    /// regular price and hides the limit banner, unless a visible limit still applies.
    /// </summary>
    private IEnumerator CountDownSaleOffLimit()
    {
        // Read once before the loop so the first condition check has a time. Inside the loop it is
        // refreshed before the label is written. The exit test therefore sees the time from the
        // previous tick, up to one second old.
        DateTime dtNow = TimeUtils.GetPSTDateTime();
        while (dtNow.CompareTo(this._saleEndTime) <= 0 && dtNow.CompareTo(this._saleStartTime) >= 0)
        {
            dtNow = TimeUtils.GetPSTDateTime();
            TimeSpan span = this._saleEndTime.Subtract(dtNow);
            this._timeLimitTextTime.Text = TimeUtils.GetTimeString(span);
            yield return new WaitForSeconds(1f);
        }
        this.SetupSaleInfo();
        this.SetupTimeLimit();
        yield break;
    }
    /// <summary>
    /// Counts down a one-time IAP recommendation for as long as the profile says it is unbought,
    /// started and aimed at this offer's IAP id. All of these are re-read every second, so buying
    /// the offer or a profile change ends the countdown on the next tick. Whenever the loop ends,
    /// the three banner widgets are hidden.
    /// </summary>
    private IEnumerator CountDownOneTimeRecommendIapTimeLimit()
    {
        while (this._storeData._isIap
            && this._storeData._isJustOneTimeRecommendIap
            && !GameManager.Instance.PlayerProfile.IsIapRecommendBought
            && string.Empty != GameManager.Instance.PlayerProfile.IapRecommendStartTime
            && this._storeData.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
        {
            // This window uses the device's local clock, while the sale and visible limits use the
            // PST clock from TimeUtils.
            DateTime localNow = System.DateTime.Now;
            DateTime startTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            // Parsed from the same start string on purpose. The end is derived as start plus the
            // configured duration. For example, a start of 10:00 and a duration of two hours gives
            // an end of 12:00.
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            TimeSpan tp = TimeUtils.GetTimeSpanFromString(this._storeData._justOneTimeRecommendIapDuration);
            endTime = endTime.Add(tp);
            // Leaving the window, whether the clock is before the start or past start plus
            // duration, exits through the shared hide code below rather than returning early.
            if (localNow.CompareTo(startTime) < 0 || localNow.CompareTo(endTime) > 0) 
            {
                break;
            }

            TimeSpan leftTimeSpan = endTime.Subtract(localNow);
            this._iapRecommendTimeText.Text = TimeUtils.GetTimeString(leftTimeSpan);
            yield return new WaitForSeconds(1f);
        }
        this._iapRecommendTimeLimitBg.Hide(true);
        this._iapRecommendLimitText.Hide(true);
        this._iapRecommendTimeText.Hide(true);

        yield break;
    }
    /// <summary>
    /// Decides once, at setup, whether the recommendation banner should show. When it does, the
    /// banner is shown and the countdown restarted by name so only one copy runs. In every other
    /// case the countdown is stopped and the banner hidden. The window test here matches the
    /// coroutine's loop test, so the banner and the ticking stay in step.
    /// </summary>
    private void SetupOneTimeRecommendIapTimeLimit()
    {
        if (this._storeData._isJustOneTimeRecommendIap && this._storeData._isIap)
        {
            DateTime localNow = System.DateTime.Now;
            DateTime startTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapRecommendStartTime, ",");
            TimeSpan tp = TimeUtils.GetTimeSpanFromString(this._storeData._justOneTimeRecommendIapDuration);
            endTime = endTime.Add(tp);
            // All conditions must hold together. The time must fall inside the window, the
            // recommendation must be unbought, a start time must be recorded, and the recommended
            // IAP id must equal this offer's id.
            if (localNow.CompareTo(startTime) >= 0 && localNow.CompareTo(endTime) <= 0
                && !GameManager.Instance.PlayerProfile.IsIapRecommendBought
                && string.Empty != GameManager.Instance.PlayerProfile.IapRecommendStartTime
                && this._storeData.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
            {
                base.StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                base.StartCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                this._iapRecommendTimeLimitBg.Hide(false);
                this._iapRecommendLimitText.Hide(false);
                this._iapRecommendTimeText.Hide(false);
            }
            else
            {
                base.StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
                this._iapRecommendTimeLimitBg.Hide(true);
                this._iapRecommendLimitText.Hide(true);
                this._iapRecommendTimeText.Hide(true);
            }
        }
        else
        {
            base.StopCoroutine("CountDownOneTimeRecommendIapTimeLimit");
            this._iapRecommendTimeLimitBg.Hide(true);
            this._iapRecommendLimitText.Hide(true);
            this._iapRecommendTimeText.Hide(true);
        }
    }
    /// <summary>
    /// SetupCommon resets shared widgets and writes a default price. Each type method then
    /// overrides what applies to it. SetBasicValue and SetupSaleInfo rewrite the score and price
    /// afterwards, so the last writer wins. SetupTimeLimit can call StopAllCoroutines, so the
    /// recommendation countdown is started after it to survive that stop.
    /// </summary>
    private void SetupStoreCard()
    {
        this.SetupCommon();
        switch (this._type)
        {
            case EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON:
                this.SetupWeapon();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR:
                this.SetupArmor();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT:
                this.SetupElement();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG:
                this.SetupDrug();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_PACK:
                this.SetupPack();
                break;
            case EW_STORE_ITEM_TYPE.STORE_ITEM_BANK:
                this.SetupBank();
                break;
        }
        this.SetBasicValue();
        this.SetupSaleInfo();
        this.SetupTimeLimit();
        this.SetupOneTimeRecommendIapTimeLimit();
    }
    /// <summary>
    /// Decides whether the offer is on sale and writes every price label for that outcome. A
    /// discount of at least 0.00001 counts as a sale. With both sale times set, the sale also needs
    /// the PST clock inside the window. A start or end time of "0" means the sale never expires. HP
    /// potions re-price from the player's level at the end of either branch.
    /// </summary>
    private void SetupSaleInfo()
    {
        DateTime pstNow = TimeUtils.GetPSTDateTime();
        // Reset on every call so a sale that has expired, seen when the countdown re-runs this,
        // drops the limit flag.
        this._isSaleOffLimit = false;
        bool onSale = false;
        if (this._storeData._saleOff >= 1E-05f)
        {
            if (this._storeData._saleStartTime != "0" && this._storeData._saleEndTime != "0")
            {
                this._saleStartTime = TimeUtils.ConvertFromStringWithSplit(this._storeData._saleStartTime, ",");
                this._saleEndTime = TimeUtils.ConvertFromStringWithSplit(this._storeData._saleEndTime, ",");
                if (pstNow.CompareTo(this._saleStartTime) >= 0 && pstNow.CompareTo(this._saleEndTime) <= 0)
                {
                    onSale = true;
                    this._isSaleOffLimit = true;
                }
            }
            else
            {
                onSale = true;
            }
        }
        // Restarted by name so repeated FillData or expiry calls never leave two sale countdowns
        // writing the same label.
        if (this._isSaleOffLimit)
        {
            base.StopCoroutine("CountDownSaleOffLimit");
            base.StartCoroutine("CountDownSaleOffLimit");
        }
        if (onSale)
        {
            this._isSaleOff = true;
            this._onSaleBg.Hide(false);
            // The small epsilon keeps float error from truncating a value just below a whole
            // percent. For example, 0.29999 becomes 0.30009 × 100 = 30.009, which shows "30%"
            // instead of "29%".
            this._onSaleNumberText.Text = ((int)((this._storeData._saleOff + 0.0001f) * 100f)).ToString() + "%";
            if (this._type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                this._onSaleText.Text = LanguageTextManager.GetString("IDS_SALE_OFF");
            }
            else
            {
                this._onSaleText.Text = LanguageTextManager.GetString("IDS_IAP_SELL_BONUS");
            }
            if (this._type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                // The original price shows hard currency with the "# " prefix when the regular
                // cost has any hard currency. Otherwise it shows soft currency with "@ ".
                if (this._storeData.BuyCost.HardCurrency > 0)
                {
                    this._onSaleOldPriceText.Text = "# " + this._oldPriceColorTag + StringUtils.GetSplitNumberString(this._storeData.BuyCost.HardCurrency);
                }
                else
                {
                    this._onSaleOldPriceText.Text = "@ " + this._oldPriceColorTag + StringUtils.GetSplitNumberString(this._storeData.BuyCost.SoftCurrency);
                }
                // HP potions have a level-based price, so the struck-out original is recomputed
                // rather than taken from the configured cost.
                if (null != this._itemData && this._itemData._nameId == "potion_hp")
                {
                    int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                    int hpPotionPrice = PotionManager.Instance.GetHpPotionPrice(currentLevel);
                    this._onSaleOldPriceText.Text = "@ " + this._oldPriceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
                }
            }
            else
            {
                this._onSaleOldPriceText.Text = string.Empty;
            }
            // Non-IAP offers show the configured sale cost. With both currencies zero the card
            // shows the free label, and hard currency takes precedence over soft when both are
            // set.
            Cost saleOffBuyCost = this._storeData._saleOffBuyCost;
            if (this._type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                if (saleOffBuyCost.HardCurrency == 0 && saleOffBuyCost.SoftCurrency == 0)
                {
                    this._sellPrice.Text = string.Empty;
                    this._freeText.Text = LanguageTextManager.GetString("IDS_FREE");
                }
                else if (saleOffBuyCost.HardCurrency > 0)
                {
                    this._freeText.Text = string.Empty;
                    this._sellPrice.Text = "# " + this._onSalePriceColorTag + StringUtils.GetSplitNumberString(saleOffBuyCost.HardCurrency);
                }
                else if (saleOffBuyCost.SoftCurrency > 0)
                {
                    this._freeText.Text = string.Empty;
                    this._sellPrice.Text = "@ " + this._onSalePriceColorTag + StringUtils.GetSplitNumberString(saleOffBuyCost.SoftCurrency);
                }
            }
            else
            {
                // IAP offers show the purchased amount in the localized credits or coins format.
                // The amount is the sale IAP cost's hard plus soft counts, while the currency word
                // is chosen from the regular IAP cost.
                string text = string.Empty;
                if (this._storeData.IapCost._hcCount > 0)
                {
                    text = LanguageTextManager.GetString("IDS_NAME_CREDITS");
                }
                else
                {
                    if (this._storeData.IapCost._scCount > 0)
                    {
                        text = LanguageTextManager.GetString("IDS_NAME_COINS");
                    }
                }
                int count = this._storeData.SaleOffIapCost._hcCount + this._storeData.SaleOffIapCost._scCount;
                string splitNumberString = StringUtils.GetSplitNumberString(count);
                this._iapCountText.Text = string.Format(text, splitNumberString);
                if (this._storeData._iapCost.Name.Length > 1)
                {
                    this._sellPrice.Text = this._priceColorTag + this._storeData._iapCost.Name;
                }
                if (this._storeData._iapCost._iapIdAndroid.Length > 1)
                {
                    this._onSaleOldPriceText.Text = this._priceColorTag + this._storeData._iapCost._iapIdAndroid;
                }
                this._freeText.Text = string.Empty;
            }
            if (null != this._itemData && this._itemData._nameId == "potion_hp")
            {
                int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                // Discounted HP potion price: the level price times the sale factor, rounded half
                // up. For example, 200 × 0.3 + 0.5 = 60.5, which truncates to 60. Buy computes the
                // charge with the same formula.
                int salePrice = (int)(PotionManager.Instance.GetHpPotionPrice(currentLevel) * this._storeData._saleOff + 0.5f);
                this._sellPrice.Text = "@ " + this._onSalePriceColorTag + StringUtils.GetSplitNumberString(salePrice);
                this._freeText.Text = string.Empty;
                return;
            }
        }
        else
        {
            // With no sale, every sale widget is cleared and the regular cost is shown with the
            // same free, hard, soft precedence as the sale branch.
            this._isSaleOff = false;
            this._onSaleBg.Hide(true);
            this._onSaleNumberText.Text = string.Empty;
            this._onSaleText.Text = string.Empty;
            this._onSaleOldPriceText.Text = string.Empty;
            Cost buyCost = this._storeData.BuyCost;
            if (this._type != EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
            {
                if (buyCost.HardCurrency == 0 && buyCost.SoftCurrency == 0)
                {
                    this._sellPrice.Text = string.Empty;
                    this._freeText.Text = LanguageTextManager.GetString("IDS_FREE");
                }
                else if (buyCost.HardCurrency > 0)
                {
                    this._freeText.Text = string.Empty;
                    this._sellPrice.Text = "# " + this._priceColorTag + StringUtils.GetSplitNumberString(buyCost.HardCurrency);
                }
                else if (buyCost.SoftCurrency > 0)
                {
                    this._freeText.Text = string.Empty;
                    this._sellPrice.Text = "@ " + this._priceColorTag + StringUtils.GetSplitNumberString(buyCost.SoftCurrency);
                }
            }
            else
            {
                string text = string.Empty;
                if (this._storeData.IapCost._hcCount > 0)
                {
                    text = LanguageTextManager.GetString("IDS_NAME_CREDITS");
                }
                else
                {
                    if (this._storeData.IapCost._scCount > 0)
                    {
                        text = LanguageTextManager.GetString("IDS_NAME_COINS");
                    }
                }
                int count = this._storeData.IapCost._hcCount + this._storeData.IapCost._scCount;
                string splitNumberString = StringUtils.GetSplitNumberString(count);
                this._iapCountText.Text = string.Format(text, splitNumberString);
            }
            if (null != this._itemData && this._itemData._nameId == "potion_hp")
            {
                int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                int hpPotionPrice = PotionManager.Instance.GetHpPotionPrice(currentLevel);
                this._sellPrice.Text = "@ " + this._priceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
                this._freeText.Text = string.Empty;
            }
        }
    }
    /// <summary>
    /// Shows the limit banner when either a sale window or a visible window is active. The
    /// remaining-time text itself is written by whichever countdown is running. Otherwise it stops
    /// every coroutine on the card and clears the banner. Any countdown still running at that point
    /// is halted as well.
    /// </summary>
    private void SetupTimeLimit()
    {
        if (this._isSaleOffLimit || this._isVisibleLimit)
        {
            this._timeLimitBg.Hide(false);
            this._timeLimitTextLimit.Text = LanguageTextManager.GetString("IDS_LIMIT");
            return;
        }
        base.StopAllCoroutines();
        this._timeLimitBg.Hide(true);
        this._timeLimitTextLimit.Text = string.Empty;
        this._timeLimitTextTime.Text = string.Empty;
    }
    /// <summary>
    /// Resets every widget a previous offer could have left behind, since the same card object may
    /// be filled again. It then sets up the parts common to all types: name, default price, main
    /// icon, featured bar, dragon-boss lock, buy callback, visible limit and new badge.
    /// </summary>
    private void SetupCommon()
    {
        this._fancyHatIcon.Hide(true);
        this._iapRecommendTimeLimitBg.Hide(true);
        this._iapRecommendLimitText.Hide(true);
        this._iapRecommendTimeText.Hide(true);
        this._iapGiftButton.controlIsEnabled = false;
        this._iapGiftButton.Hide(true);
        this._iapGiftText.Hide(true);
        // The gift icon is created only by SetupBank, so any leftover from an earlier IAP offer is
        // removed here.
        Transform child = this._iapGiftIconAnchor.Find("icon");
        if (null != child)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        this._maxValue.Text = string.Empty;
        this._itemName.Text = LanguageTextManager.GetString(this._storeData._displayName);
        // The six "_sub" offers get a fixed name colour from the rarity palette. SetupBank and Buy
        // test the same id list.
        if (this._storeData._id.Equals("iap_hc_1_sub") || this._storeData._id.Equals("iap_hc_2_sub") || this._storeData._id.Equals("iap_hc_3_sub") || this._storeData._id.Equals("iap_hc_4_sub") || this._storeData._id.Equals("iap_hc_5_sub") || this._storeData._id.Equals("iap_hc_6_sub"))
        {
            this._itemName.Color = this._rareColors[2];
        }
        else
        {
            this._itemName.Color = this._itemNameDefaultColor;
        }
        this._iapCountText.Text = string.Empty;
        this._iapBonusText.Text = string.Empty;
        // Default price with the same free, hard, soft precedence used elsewhere. SetupDrug,
        // SetupBank and SetupSaleInfo may overwrite it later.
        Cost buyCost = this._storeData.BuyCost;
        if (buyCost.HardCurrency == 0 && buyCost.SoftCurrency == 0)
        {
            this._sellPrice.Text = string.Empty;
            this._freeText.Text = LanguageTextManager.GetString("IDS_FREE");
        }
        else if (buyCost.HardCurrency > 0)
        {
            this._freeText.Text = string.Empty;
            this._sellPrice.Text = "# " + this._priceColorTag + StringUtils.GetSplitNumberString(buyCost.HardCurrency);
        }
        else if (buyCost.SoftCurrency > 0)
        {
            this._freeText.Text = string.Empty;
            this._sellPrice.Text = "@ " + this._priceColorTag + StringUtils.GetSplitNumberString(buyCost.SoftCurrency);
        }
        // Old children are detached before Destroy because Unity destroys objects only at the end
        // of the frame. Detaching stops later Find calls from returning the dying object, and
        // stops it from sitting beside the new icon with the same name.
        child = this._itemIconAnchor.Find("icon");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        child = this._itemIconAnchor.Find("mask");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        child = this._itemPackIconAnchorOne.Find("bundleIcon1");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        child = this._itemPackIconAnchorOne.Find("bundleMark");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        child = this._itemPackIconAnchorTwo.Find("bundleIcon2");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        child = this._itemPackIconAnchorThree.Find("bundleIcon3");
        if (null != child)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        // The main icon always comes from the offer's store icon prefab, whatever the type.
        // Type-specific masks and bundle icons are added on top.
        GameObject icon = UnityEngine.Object.Instantiate(this._storeData.StoreIcon) as GameObject;
        icon.name = "icon";
        icon.transform.parent = this._itemIconAnchor;
        icon.transform.localPosition = new Vector3(0f, 0f, -1f);
        if (this._storeData.SugestedItem)
        {
            this._featuredBar.Hide(false);
            this._featuredText.Text = LanguageTextManager.GetString("IDS_FEATURED");
        }
        else
        {
            this._featuredBar.Hide(true);
            this._featuredText.Text = string.Empty;
        }
        // An id of "0" means no unlock requirement. Otherwise the boss must be killed. Until then
        // the lock overlay and a formatted message with the boss's localized name show, and the
        // buy button is disabled.
        string dragonUnlockBossId = this._storeData.Requirement._dragonUnlockBossId;
        if (dragonUnlockBossId == "0" || GameManager.Instance.PlayerProfile.IsDragonBossKilled(dragonUnlockBossId))
        {
            this._locked.Hide(true);
            this._lockText.Text = string.Empty;
            this._buyButton.controlIsEnabled = true;
        }
        else
        {
            this._locked.Hide(false);
            string text = GameManager.Instance.EnemyDataManager[dragonUnlockBossId]._name;
            text = LanguageTextManager.GetString(text);
            string lockText = LanguageTextManager.GetString("IDS_SHOP_DRAGON_WEAPON_UNLOCK");
            string newValue = "\n";
            // The localized text stores line breaks as a literal backslash-n pair, which is
            // replaced with a real newline before the boss name is inserted.
            lockText = lockText.Replace("\\n", newValue);
            lockText = string.Format(lockText, text);
            this._lockText.Text = lockText;
            this._buyButton.controlIsEnabled = false;
        }
        // The buy button invokes Buy on this component by method name.
        this._buyButton.scriptWithMethodToInvoke = this;
        this._buyButton.methodToInvoke = "Buy";
        this._ownCountText.Text = string.Empty;
        this.SetAttributeCount();
        // The visible end time is parsed only when the start time is not "0". The countdown is
        // started by name, so any copy left by an earlier offer is stopped by name first.
        base.StopCoroutine("CountDownVisibleLimit");
        if (this._storeData._visibleStartTime != "0")
        {
            this._isVisibleLimit = true;
            this._visibleStartTime = TimeUtils.ConvertFromStringWithSplit(this._storeData._visibleStartTime, ",");
            this._visibleEndTime = TimeUtils.ConvertFromStringWithSplit(this._storeData._visibleEndTime, ",");
            base.StartCoroutine("CountDownVisibleLimit");
        }
        else
        {
            this._isVisibleLimit = false;
        }
        if (this._storeData._isNew)
        {
            this._isNew = true;
            this._newBg.Hide(false);
            this._newText.Text = LanguageTextManager.GetString("IDS_NEW");
        }
        else
        {
            this._isNew = false;
            this._newBg.Hide(true);
            this._newText.Text = string.Empty;
        }
        this._itemPackCountTextOne.Text = string.Empty;
        this._itemPackCountTextTwo.Text = string.Empty;
        this._itemPackCountTextThree.Text = string.Empty;
    }
    /// <summary>
    /// Layout for a single weapon. It shows the special-equipment icon when flagged, adds a mask
    /// tinted with the item's mask colour, and shows the attack icon and card score. It also
    /// enables the detail button, shows the forge description from the minimum-roll attributes, and
    /// adds the rarity name colour and the crafted maximum value. The cast to WeaponData relies on
    /// GetStoreItemType having chosen the weapon type from this same item.
    /// </summary>
    private void SetupWeapon()
    {
        if (GameManager.Instance.IsSpecialEquipment(this._itemData._nameId))
        {
            this._fancyHatIcon.Hide(false);
        }
        else
        {
            this._fancyHatIcon.Hide(true);
        }
        GameObject mask = UnityEngine.Object.Instantiate(this._itemData.MaskPrefab) as GameObject;
        mask.name = "mask";
        mask.transform.parent = this._itemIconAnchor;
        // Placed 0.1 further along negative z than the icon at -1, so the mask and icon never
        // share a depth.
        mask.transform.localPosition = new Vector3(0f, 0f, -1.1f);
        mask.GetComponent<PackedSprite>().Color = this._itemData._maskColor;
        this._defIcon.Hide(true);
        this._attIcon.Hide(false);
        // Score from the minimum-roll attributes. SetBasicValue replaces this text with a version
        // compared against the equipped item.
        this._itemBasicValue.Text = this.GetStoreItemScore(this._attList, this._itemData).ToString();
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = true;
        this._detailButton.Hide(false);
        this._detailButton.scriptWithMethodToInvoke = this;
        this._detailButton.methodToInvoke = "ShowDetail";
        this._itemCount.Text = string.Empty;
        this._itemUsageDes.Text = StringUtils.GetEquipmentForgeStr(this._itemData, this._attList);
        WeaponData weaponData = (WeaponData)this._itemData;
        this._itemName.Color = this._rareColors[weaponData._rareColor - 1];
        this._maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(this._itemData).ToString();
    }
    /// <summary>
    /// Same layout as a weapon, but with the defence icon and the armor attribute text for the
    /// item's level. The cast to ArmorData holds because the type was chosen from this item.
    /// </summary>
    private void SetupArmor()
    {
        if (GameManager.Instance.IsSpecialEquipment(this._itemData._nameId))
        {
            this._fancyHatIcon.Hide(false);
        }
        else
        {
            this._fancyHatIcon.Hide(true);
        }
        GameObject mask = UnityEngine.Object.Instantiate(this._itemData.MaskPrefab) as GameObject;
        mask.name = "mask";
        mask.transform.parent = this._itemIconAnchor;
        mask.transform.localPosition = new Vector3(0f, 0f, -1.1f);
        mask.GetComponent<PackedSprite>().Color = this._itemData._maskColor;
        this._defIcon.Hide(false);
        this._attIcon.Hide(true);
        this._itemBasicValue.Text = this.GetStoreItemScore(this._attList, this._itemData).ToString();
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = true;
        this._detailButton.Hide(false);
        this._detailButton.scriptWithMethodToInvoke = this;
        this._detailButton.methodToInvoke = "ShowDetail";
        this._itemCount.Text = string.Empty;
        this._itemUsageDes.Text = StringUtils.GetArmorAttributeStr(this._itemData._level, this._attList);
        ArmorData armorData = (ArmorData)this._itemData;
        this._itemName.Color = this._rareColors[armorData._rareColor - 1];
        this._maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(this._itemData).ToString();
    }
    /// <summary>
    /// Consumable layout. It shows the bundle count and the owned amount, and hides the score and
    /// detail widgets. A missing inventory entry counts as zero owned.
    /// </summary>
    private void SetupDrug()
    {
        // The HP potion price depends on the player's current level, so it replaces the configured
        // cost written by SetupCommon.
        if (this._itemData._nameId == "potion_hp")
        {
            int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
            int hpPotionPrice = PotionManager.Instance.GetHpPotionPrice(currentLevel);
            this._sellPrice.Text = "@ " + this._priceColorTag + StringUtils.GetSplitNumberString(hpPotionPrice);
        }
        this._defIcon.Hide(true);
        this._attIcon.Hide(true);
        this._itemBasicValue.Text = string.Empty;
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = false;
        this._detailButton.Hide(true);
        this._itemCount.Text = "x" + this._storeData.Items[0].Count.ToString();
        this._itemUsageDes.Text = string.Empty;
        ItemInventory storeItemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(this._itemData);
        if (storeItemInventory != null)
        {
            this._ownCount = storeItemInventory.Amount;
        }
        else
        {
            this._ownCount = 0;
        }
        this._ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + this._ownCount.ToString();
    }
    /// <summary>
    /// Same as the consumable layout without the level-based price. It shows the count per purchase
    /// and how many the player already holds.
    /// </summary>
    private void SetupElement()
    {
        this._defIcon.Hide(true);
        this._attIcon.Hide(true);
        this._itemBasicValue.Text = string.Empty;
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = false;
        this._detailButton.Hide(true);
        this._itemCount.Text = "x" + this._storeData.Items[0].Count.ToString();
        this._itemUsageDes.Text = string.Empty;
        this._ownCountText.Text = string.Empty;
        ItemInventory storeItemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(this._itemData);
        if (storeItemInventory != null)
        {
            this._ownCount = storeItemInventory.Amount;
        }
        else
        {
            this._ownCount = 0;
        }
        this._ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + this._ownCount.ToString();
    }
    /// <summary>
    /// Bundle layout. It always reads Items[0], Items[1] and Items[2], so a pack offer needs at
    /// least three entries. A pack of only two would throw here. Each entry with a picture prefab
    /// gets a scaled icon in its own anchor, plus a count label when more than one is given.
    /// </summary>
    private void SetupPack()
    {
        this._defIcon.Hide(true);
        this._attIcon.Hide(true);
        this._itemBasicValue.Text = string.Empty;
        this._itemCount.Text = string.Empty;
        this._itemUsageDes.Text = string.Empty;
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = true;
        this._detailButton.Hide(false);
        this._detailButton.scriptWithMethodToInvoke = this;
        this._detailButton.methodToInvoke = "ShowDetail";
        GameObject icon = null;
        GameObject picPrefab = null;
        picPrefab = GameManager.Instance.ItemDatabase[this._storeData.Items[0].ItemID].PicPrefab;
        if (picPrefab != null)
        {
            ItemData itemData = GameManager.Instance.ItemDatabase[this._storeData.Items[0].ItemID];
            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
            // Only a weapon in the first slot gets a mask, tinted and scaled like that slot's
            // icon. _itemData is the definition of that same first entry.
            if (itemType == ItemData.ItemType.Weapon)
            {
                GameObject mask = UnityEngine.Object.Instantiate(this._itemData.MaskPrefab) as GameObject;
                mask.name = "bundleMark";
                mask.transform.parent = this._itemPackIconAnchorOne;
                mask.transform.localPosition = new Vector3(0f, 0f, -1.1f);
                mask.transform.localScale = new Vector3(this._itemPackOneScale, this._itemPackOneScale, this._itemPackOneScale);
                mask.GetComponent<PackedSprite>().Color = this._itemData._maskColor;
            }
            icon = (UnityEngine.Object.Instantiate(picPrefab) as GameObject);
            icon.transform.parent = this._itemPackIconAnchorOne;
            icon.transform.localPosition = new Vector3(0f, 0f, -1f);
            icon.transform.localScale = new Vector3(this._itemPackOneScale, this._itemPackOneScale, this._itemPackOneScale);
            icon.name = "bundleIcon1";
            if (this._storeData.Items[0].Count > 1)
            {
                this._itemPackCountTextOne.Text = "x" + this._storeData.Items[0].Count.ToString();
            }
        }
        picPrefab = GameManager.Instance.ItemDatabase[this._storeData.Items[1].ItemID].PicPrefab;
        if (picPrefab != null)
        {
            icon = (UnityEngine.Object.Instantiate(picPrefab) as GameObject);
            icon.transform.parent = this._itemPackIconAnchorTwo;
            icon.transform.localPosition = new Vector3(0f, 0f, -1f);
            icon.transform.localScale = new Vector3(this._itemPackTwoScale, this._itemPackTwoScale, this._itemPackTwoScale);
            icon.name = "bundleIcon2";
            if (this._storeData.Items[1].Count > 1)
            {
                this._itemPackCountTextTwo.Text = "x" + this._storeData.Items[1].Count.ToString();
            }
        }
        picPrefab = GameManager.Instance.ItemDatabase[this._storeData.Items[2].ItemID].PicPrefab;
        if (picPrefab != null)
        {
            icon = (UnityEngine.Object.Instantiate(picPrefab) as GameObject);
            icon.transform.parent = this._itemPackIconAnchorThree;
            icon.transform.localPosition = new Vector3(0f, 0f, -1f);
            icon.transform.localScale = new Vector3(this._itemPackThreeScale, this._itemPackThreeScale, this._itemPackThreeScale);
            icon.name = "bundleIcon3";
            if (this._storeData.Items[2].Count > 1)
            {
                this._itemPackCountTextThree.Text = "x" + this._storeData.Items[2].Count.ToString();
            }
        }
    }
    /// <summary>
    /// IAP offer layout. It adds a gift button and icon when the offer's first item resolves to a
    /// definition. It shows the amount in the credits or coins format and a bonus line: the IAP
    /// description for "_sub" offers, otherwise the formatted bonus amount. It also hides the
    /// equipment and consumable widgets.
    /// </summary>
    private void SetupBank()
    {
        if (null != this._itemData)
        {
            this._iapGiftButton.controlIsEnabled = true;
            this._iapGiftButton.Hide(false);
            this._iapGiftButton.scriptWithMethodToInvoke = this;
            this._iapGiftButton.methodToInvoke = "ShowIapPackDetail";
            this._iapGiftText.Hide(false);
            this._iapGiftText.Text = LanguageTextManager.GetString("IDS_IAP_CARD_GIFT");
            GameObject icon = UnityEngine.Object.Instantiate(this._itemData.PicPrefab) as GameObject;
            icon.name = "icon";
            icon.transform.parent = this._iapGiftIconAnchor;
            icon.transform.localPosition = new Vector3(0f, 0f, -1f);
            // The gift icon is shrunk to 30% in x and y while z stays at 1.
            icon.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        }
        this._itemName.Text = LanguageTextManager.GetString(this._storeData._displayName);
        string text = string.Empty;
        if (this._storeData.IapCost._hcCount > 0)
        {
            text = LanguageTextManager.GetString("IDS_NAME_CREDITS");
        }
        else
        {
            if (this._storeData.IapCost._scCount > 0)
            {
                text = LanguageTextManager.GetString("IDS_NAME_COINS");
            }
        }
        // The purchased amount adds hard and soft counts. The currency word follows whichever
        // count is positive, with hard taking precedence.
        int count = this._storeData.IapCost._hcCount + this._storeData.IapCost._scCount;
        string splitNumberString = StringUtils.GetSplitNumberString(count);
        this._iapCountText.Text = string.Format(text, splitNumberString);
        int bonusAdd = this._storeData.IapCost._bonusAdd;
        if (bonusAdd > 0)
        {
            string bonusAddString = StringUtils.GetSplitNumberString(this._storeData.IapCost._bonusAdd);
            string bonusText = LanguageTextManager.GetString("IDS_FREE_IAP");
            if (this._storeData._id.Equals("iap_hc_1_sub") || this._storeData._id.Equals("iap_hc_2_sub") || this._storeData._id.Equals("iap_hc_3_sub") || this._storeData._id.Equals("iap_hc_4_sub") || this._storeData._id.Equals("iap_hc_5_sub") || this._storeData._id.Equals("iap_hc_6_sub"))
            {
                this._iapBonusText.Text = this._storeData._iapCost.Description;
            }
            else
            {
                this._iapBonusText.Text = string.Format(bonusText, bonusAddString);
            }
        }
        if (this._storeData._iapCost._iapIdAndroid.Length > 1)
        {
            this._sellPrice.Text = this._priceColorTag + this._storeData._iapCost._iapIdAndroid;
        }
        this._freeText.Text = string.Empty;
        this._defIcon.Hide(true);
        this._attIcon.Hide(true);
        this._itemBasicValue.Text = string.Empty;
        this._itemScore.Text = string.Empty;
        this._detailButton.controlIsEnabled = false;
        this._detailButton.Hide(true);
        this._itemCount.Text = string.Empty;
        this._itemUsageDes.Text = string.Empty;
        this._ownCountText.Text = string.Empty;
    }
    /// <summary>
    /// Callback named on the gift button in SetupBank. It opens the IAP pack detail for this offer.
    /// </summary>
    private void ShowIapPackDetail()
    {
        IAPPackDetailController.Instance.ShowIAPPackDetail(this._storeData);
    }
    /// <summary>
    /// Builds a fresh attribute list for an item at its minimum rolls. Weapons get base physical
    /// damage and armor gets base physical resistance. Each of the three extra attribute slots is
    /// added only when its id is neither null nor "0". Other item types get an empty list. Buy
    /// calls this for each purchased equipment piece, so every item added to the inventory gets its
    /// own new list.
    /// </summary>
    private EquipAttList GetAttList(ItemData data)
    {
        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "CreateAttForPurchaseStoreItem";
        ItemData.ItemType itemType = ItemData.GetItemType(data);
        if (itemType != ItemData.ItemType.Weapon)
        {
            if (itemType == ItemData.ItemType.Armor)
            {
                ArmorData armorData = (ArmorData)data;
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, armorData._basicDefMin, true);
                if (armorData._attrId1 != null && armorData._attrId1 != "0")
                {
                    EW_HIT_PARAMS key = CraftManager.ParseAttribute(armorData._attrId1);
                    attList.AddParam(key, armorData._attrMin1, true);
                }
                if (armorData._attrId2 != null && armorData._attrId2 != "0")
                {
                    EW_HIT_PARAMS key = CraftManager.ParseAttribute(armorData._attrId2);
                    attList.AddParam(key, armorData._attrMin2, true);
                }
                if (armorData._attrId3 != null && armorData._attrId3 != "0")
                {
                    EW_HIT_PARAMS key = CraftManager.ParseAttribute(armorData._attrId3);
                    attList.AddParam(key, armorData._attrMin3, true);
                }
            }
        }
        else
        {
            WeaponData weaponData = (WeaponData)data;
            attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, weaponData._basicAttMin, true);
            if (weaponData._attrId1 != null && weaponData._attrId1 != "0")
            {
                EW_HIT_PARAMS key = CraftManager.ParseAttribute(weaponData._attrId1);
                attList.AddParam(key, weaponData._attrMin1, true);
            }
            if (weaponData._attrId2 != null && weaponData._attrId2 != "0")
            {
                EW_HIT_PARAMS key = CraftManager.ParseAttribute(weaponData._attrId2);
                attList.AddParam(key, weaponData._attrMin2, true);
            }
            if (weaponData._attrId3 != null && weaponData._attrId3 != "0")
            {
                EW_HIT_PARAMS key = CraftManager.ParseAttribute(weaponData._attrId3);
                attList.AddParam(key, weaponData._attrMin3, true);
            }
        }
        return attList;
    }
    /// <summary>
    /// Weights each attribute value by a per-attribute factor for the item's level and sums them.
    /// For example, values 10 and 5 with factors 2 and 3 give 35. The float sum is truncated to an
    /// int, and any type other than weapon or armor scores 0.
    /// </summary>
    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float score = 0f;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes current in attList._equipAttributes)
            {
                score += current.HitValues * CraftManager.GetArmorAttValue(current.HitParames, data._level);
            }
        }
        else
        {
            if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
            {
                foreach (EquipAttributes current in attList._equipAttributes)
                {
                    score += current.HitValues * CraftManager.GetWeaponAttValue(current.HitParames, data._level);
                }
            }
        }
        return (int)score;
    }
    /// <summary>
    /// More than one item makes a pack, even if the offer is an IAP. A single IAP item makes a bank
    /// offer. Otherwise the first item's kind maps to weapon, armor, element or drug, and anything
    /// else stays NONE, for which SetupStoreCard applies only the common layout.
    /// </summary>
    private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data)
    {
        EW_STORE_ITEM_TYPE result = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        if (data.Items.Length > 1)
        {
            result = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
            return result;
        }
        else
        {
            if (data._isIap)
            {
                result = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
                return result;
            }
        }
        // Reads the field rather than the parameter, which is why FillData assigns _storeData
        // first.
        ItemData itemData = GameManager.Instance.ItemDatabase[this._storeData.Items[0].ItemID];
        switch (ItemData.GetItemType(itemData))
        {
            case ItemData.ItemType.Weapon:
                result = EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
                break;
            case ItemData.ItemType.Armor:
                result = EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                break;
            case ItemData.ItemType.Element:
                result = EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
                break;
            case ItemData.ItemType.Drug:
                result = EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
                break;
        }
        return result;
    }
    /// <summary>
    /// Named callback for the general popups opened by Buy.
    /// </summary>
    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }
    /// <summary>
    /// Buy button handler. It does nothing while the TapJoy overlay is open. In the tutorial it
    /// either finishes the tutorial at the after-buy step or allows only the HP potion offer. IAP
    /// offers go to the store purchase flow. Other offers charge the displayed sale or regular cost
    /// through TryApplyCost, add the items to the inventory, give feedback, and record consumption
    /// with the tracker.
    /// </summary>
    public void Buy()
    {
        if (PluginManager.Instance.IsTapJoyOpen())
        {
            return;
        }
        if (TutorialManager.Instance.IsTutorialUI)
        {
            if (TutorialManager.Instance.CurTutorialUIId.Equals("after_buy_110"))
            {
                HomeUIController.Instance.FinishTutorial();
                return;
            }
            if (!this._storeData.Id.Equals("potion_hp"))
            {
                return;
            }
        }
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
        {
            // When in-app purchase is switched off, an information popup replaces the purchase.
            if (!ICInAppPurchase.GetInstance().IsTurnedOn())
            {
                string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
                string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
                PopupManager.Instance.ShowGeneralPopup(message, buttonText, this, "ClosePopup");
                return;
            }
            Debug.Log("Purcahse: " + this._storeData._id);
            // The six "_sub" ids are bought with the second argument true, and all other IAP ids
            // with false. The attempt is tracked with the amount in whichever currency the IAP
            // grants, hard counts taking precedence.
            if (this._storeData._id.Equals("iap_hc_1_sub") || this._storeData._id.Equals("iap_hc_2_sub") || this._storeData._id.Equals("iap_hc_3_sub") || this._storeData._id.Equals("iap_hc_4_sub") || this._storeData._id.Equals("iap_hc_5_sub") || this._storeData._id.Equals("iap_hc_6_sub"))
            {
                IAPManager.Instance.BuyProduct(this._storeData.IapCost.IapId, true);
            }
            else
            {
                IAPManager.Instance.BuyProduct(this._storeData.IapCost.IapId, false);
            }
            bool isHc = this._storeData.IapCost._hcCount > 0;
            int amount = (!isHc) ? this._storeData.IapCost._scCount : this._storeData.IapCost._hcCount;
            PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_STORE, isHc, this._storeData.IapCost.IapId, amount, 0);
            return;
        }
        else
        {
            if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
            {
                // The sale flag set by SetupSaleInfo picks the sale cost or the regular cost, so
                // the charge matches the price on the card. TryApplyCost either deducts the cost
                // or returns false.
                Cost cost = new Cost();
                if (this._isSaleOff)
                {
                    cost.HardCurrency = this._storeData._saleOffBuyCost.HardCurrency;
                    cost.SoftCurrency = this._storeData._saleOffBuyCost.SoftCurrency;
                }
                else
                {
                    cost.HardCurrency = this._storeData.BuyCost.HardCurrency;
                    cost.SoftCurrency = this._storeData.BuyCost.SoftCurrency;
                }
                if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy " + this._storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + this._storeData._displayName))
                {
                    for (int i = 0; i < this._storeData.Items.Length; i++)
                    {
                        ItemData itemData = GameManager.Instance.ItemDatabase[this._storeData.Items[i].ItemID];
                        ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                        // Equipment gets a fresh minimum-roll attribute list. Potions and elements
                        // are added by count and refresh the owned labels on the store cards.
                        // Other item kinds in a pack are not added.
                        if (itemType == ItemData.ItemType.Weapon || itemType == ItemData.ItemType.Armor)
                        {
                            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                            EquipAttList attList = this.GetAttList(itemData);
                            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, this._storeData.Items[i].Count);
                        }
                        else
                        {
                            if (itemType == ItemData.ItemType.Drug || itemType == ItemData.ItemType.Element)
                            {
                                ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                                GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, this._storeData.Items[i].Count);
                                StoreUIController.Instance.RefreshOwnCount();
                            }
                        }
                    }
                    string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
                    string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
                    PopupManager.Instance.ShowGeneralPopup(message, buttonText, this, "ClosePopup");
                    SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
                    // Any soft currency in the charged cost tracks a soft-currency spend.
                    // Otherwise the spend is tracked as hard currency of the pack type.
                    if (cost.SoftCurrency <= 0)
                    {
                        PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, this._storeData.Id, PluginManager.HcConsumeType2.pack, cost.HardCurrency);
                    }
                    else
                    {
                        PluginManager.Instance.trackScConsume("Health_Potion_In_Store", cost.SoftCurrency, this._storeData.Id);
                    }
                }
                else
                {
                    // The not-enough popup is chosen from the regular cost's hard currency, even
                    // when a sale cost was charged.
                    if (this._storeData.BuyCost.HardCurrency > 0)
                    {
                        PopupManager.Instance.ShowHcNotEnough();
                    }
                    else
                    {
                        PopupManager.Instance.ShowScNotEnough();
                    }
                }
            }
            else
            {
                // The HP potion cap is checked against the owned count from the last layout or
                // refresh, before any currency is touched.
                if (this._itemData._nameId == "potion_hp" && this._ownCount >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
                {
                    string format = LanguageTextManager.GetString("IDS_ONLY_BUY");
                    string message = string.Format(format, GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT);
                    string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
                    PopupManager.Instance.ShowGeneralPopup(message, buttonText, this, "ClosePopup");
                    return;
                }
                // The hard part of the cost comes from the sale or regular cost. The soft part is
                // recomputed for HP potions from the player's level, discounted with the same
                // rounding as the displayed sale price.
                Cost cost = new Cost();
                if (this._isSaleOff)
                {
                    cost.HardCurrency = this._storeData._saleOffBuyCost.HardCurrency;
                }
                else
                {
                    cost.HardCurrency = this._storeData.BuyCost.HardCurrency;
                }
                if (this._itemData._nameId == "potion_hp")
                {
                    int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
                    cost.SoftCurrency = PotionManager.Instance.GetHpPotionPrice(currentLevel);
                    if (this._isSaleOff)
                    {
                        cost.SoftCurrency = (int)(cost.SoftCurrency * this._storeData._saleOff + 0.5f);
                    }
                }
                else
                {
                    if (this._isSaleOff)
                    {
                        cost.SoftCurrency = this._storeData._saleOffBuyCost.SoftCurrency;
                    }
                    else
                    {
                        cost.SoftCurrency = this._storeData.BuyCost.SoftCurrency;
                    }
                }
                if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy " + this._storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + this._storeData._displayName))
                {
                    // Equipment is added with a fresh minimum-roll attribute list and confirmed
                    // with a popup. Elements and potions are added by count and refresh the owned
                    // labels on the store cards.
                    if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
                    {
                        ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                        EquipAttList attList = this.GetAttList(this._itemData);
                        GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(this._itemData, itemInfo, attList, this._storeData.Items[0].Count);
                        string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
                        string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
                        PopupManager.Instance.ShowGeneralPopup(message, buttonText, this, "ClosePopup");
                    }
                    else
                    {
                        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG)
                        {
                            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(this._itemData, itemInfo, this._storeData.Items[0].Count);
                            StoreUIController.Instance.RefreshOwnCount();
                        }
                    }
                    // A count popup at the buy button appears after every successful single-item
                    // purchase, whatever the type.
                    PopupManager.Instance.ShowShopBuyItemCountPopup(this._storeData.Items[0].Count, this._buyButton.transform.position);
                    SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
                    // A successful tutorial purchase moves from the store step to the after-buy
                    // step and re-enables the store back button. The next Buy press during that
                    // step finishes the tutorial.
                    if (TutorialManager.Instance.IsTutorialUI)
                    {
                        TutorialManager.Instance.ExitTutorialUI("show_store_100");
                        TutorialManager.Instance.EnterTutorialUI("after_buy_110");
                        HomeUIController.Instance._storeBack.controlIsEnabled = true;
                    }
                    // A cost with no soft currency tracks a hard-currency spend, labelled
                    // equipment with armor or weapon, or element, or potion. Otherwise a
                    // soft-currency spend is tracked.
                    if (cost.SoftCurrency <= 0)
                    {
                        PluginManager.HcConsumeType2 itemKind = PluginManager.HcConsumeType2.element;
                        PluginManager.HcConsumeType3 equipmentKind = PluginManager.HcConsumeType3.none;
                        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
                        {
                            itemKind = PluginManager.HcConsumeType2.equipment;
                            if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR)
                            {
                                equipmentKind = PluginManager.HcConsumeType3.armor;
                            }
                            else
                            {
                                equipmentKind = PluginManager.HcConsumeType3.weapon;
                            }
                        }
                        else
                        {
                            if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
                            {
                                itemKind = PluginManager.HcConsumeType2.element;
                            }
                            else
                            {
                                if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG)
                                {
                                    itemKind = PluginManager.HcConsumeType2.rage;
                                }
                            }
                        }
                        PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, this._storeData.Id, itemKind, equipmentKind, cost.HardCurrency);
                    }
                    else
                    {
                        PluginManager.Instance.trackScConsume("Health_Potion_In_Store", cost.SoftCurrency, this._storeData.Id);
                    }
                }
                else
                {
                    if (this._storeData.BuyCost.HardCurrency > 0)
                    {
                        PopupManager.Instance.ShowHcNotEnough();
                    }
                    else
                    {
                        PopupManager.Instance.ShowScNotEnough();
                    }
                }
            }
            // Runs after every non-IAP attempt, successful or not, to refresh the inventory count
            // shown by the home UI.
            HomeUIController.Instance.RefreshInventoryCountText();
            return;
        }
    }
    /// <summary>
    /// Detail button handler, wired by the weapon, armor and pack layouts. It is blocked while
    /// TapJoy is open or an unfinished tutorial is on screen. Packs open the pack detail. Equipment
    /// opens the item detail with the same attribute list, score and sale flag the card shows.
    /// </summary>
    public void ShowDetail()
    {
        if (PluginManager.Instance.IsTapJoyOpen())
        {
            return;
        }
        if (!TutorialManager.Instance.IsTutorialUIFInish && TutorialManager.Instance.IsTutorialUI)
        {
            return;
        }
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
        {
            ItemPackDetailController.Instance.ShowItemPackDetail(this._storeData);
            return;
        }
        PluginManager.Instance.ShowAd(false);
        ItemDetailController.Instance.ShowDetail(this._storeData, this._itemData, this._attList, this.GetStoreItemScore(this._attList, this._itemData), ItemDetailController.ItemDetailMode.MODE_STORE, this._isSaleOff);
    }
    /// <summary>
    /// Replaces an IAP offer's price with the store's localized price string, looked up by the
    /// lower-cased IAP id. Other types are left unchanged.
    /// </summary>
    public void RefreshIAPPrice()
    {
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
        {
            this._sellPrice.Text = this._priceColorTag + IAPManager.Instance.GetProductPriceStr(this._storeData.IapCost.IapId.ToLower());
        }
    }
    /// <summary>
    /// Updates the owned amount for potions and elements after a purchase. When no inventory entry
    /// is found, the previous count is kept. Buy's HP potion cap reads this count.
    /// </summary>
    public void RefreshOwnCount()
    {
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
        {
            ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(this._itemData);
            if (itemInventory != null)
            {
                this._ownCount = itemInventory.Amount;
            }
            this._ownCountText.Text = LanguageTextManager.GetString("IDS_OWN") + this._ownCount.ToString();
        }
    }
    /// <summary>
    /// Compares the offer's minimum-roll score with the equipped item of the same class. A higher
    /// score shows " U" in green, an equal one plain in beige, and a lower one " D" in red. For
    /// example, an offer of 120 against an equipped 100 shows "120 U". Other types clear the label.
    /// </summary>
    private void SetBasicValue()
    {
        if (this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || this._type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            ItemInfo equippedItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(this._itemData._class);
            ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equippedItemInfo);
            int score = itemInventory.GetScore();
            int storeItemScore = this.GetStoreItemScore(this._attList, this._itemData);
            if (storeItemScore > score)
            {
                this._itemBasicValue.Text = storeItemScore.ToString() + " U";
                this._itemBasicValue.Color = Color.green;
                return;
            }
            if (storeItemScore == score)
            {
                this._itemBasicValue.Text = storeItemScore.ToString();
                this._itemBasicValue.Color = new Color(0.8352941f, 0.77254903f, 0.6f);
                return;
            }
            this._itemBasicValue.Text = storeItemScore.ToString() + " D";
            this._itemBasicValue.Color = Color.red;
            return;
        }
        else
        {
            this._itemBasicValue.Text = string.Empty;
        }
    }
    /// <summary>
    /// Public entry point for recolouring the score after the player's equipped gear changes.
    /// </summary>
    public void RefreshBasicValue()
    {
        this.SetBasicValue();
    }
}
