// Store, inventory, item detail, equipment upgrade and in-app purchase jobs, driven through the
// host's taps from a returning player's home screen, on the offers and items of data/.
using System;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Path prefix of the store's offer cards. The host picks among same-named clones by a trailing
    /// number counted from 1, so "_buyButton 2" is the buy button on the second card.
    /// </summary>
    const string Card = "StoreUI/_scrollList/StoreItem(Clone)/";
    /// <summary>
    /// Ends in a space so a 1-based card number can be appended directly, as TapCard does with i +
    /// 1.
    /// </summary>
    const string Item = "InventoryUI/_list/ItemCard(Clone)/_button ";

    /// <summary>
    /// Read through GameManager.Instance on every use, never cached, so after TestGame.Boot builds
    /// the game again it gives the reloaded profile that
    /// StoreBuysWithCoinsAndGemsAreKeptOnNextStart checks.
    /// </summary>
    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    // A returning player: a first start saved with the tutorials finished, then started again,
    // on the home screen with the initial save's 20 gems.
    static string Returning() { return TestGame.Returning(); }

    /// <summary>
    /// Drops the save folder Returning gives. Wait(1) runs 30 frames so the store has opened before
    /// the first tap.
    /// </summary>
    static void OpenStore()
    {
        Returning();
        TestGame.Do("tap StoreButton");
        TestGame.Wait(1);
    }

    /// <summary>
    /// Gives null when no general popup exists, so an Assert.Equal on the message fails with a
    /// readable null instead of throwing.
    /// </summary>
    static string Popup()
    {
        GeneralPopupControl p = TestGame.Find<GeneralPopupControl>();
        return p == null ? null : p._message.Text;
    }

    [Fact]
    public void StoreBuysWithCoinsAndGemsAreKeptOnNextStart()
    {
        // The save folder is kept so the game can be booted again on it further down.
        string dir = Returning();
        TestGame.Do("tap StoreButton");
        TestGame.Wait(1);
        // Coin balance before the sword, compared after the restart.
        int sc = Profile.CurrentSoftCurrency;
        TestGame.Do("tap " + Card + "_buyButton 2");     // Long Sword, 500 coins
        Assert.Equal("Purchase successful!", Popup());
        // Its right button is hidden: show leaves it out, and so does a tap.
        Assert.Contains("no active control", TestGame.Said("tap GeneralPopup(Clone)/_rightButton"));
        TestGame.Do("tap " + Card + "_buyButton 3");     // War Axe, 10 gems
        // Quitting and then booting on the same folder skips Fresh: the engine is reset but the
        // save stays, so the assertions below read only what was written to disk.
        Program.Quit();
        TestGame.Boot(dir);
        Assert.True(Profile.PlayerInventory.HasItemWithId("sword_02"));
        Assert.True(Profile.PlayerInventory.HasItemWithId("axe_01"));
        Assert.Equal(sc - 500, Profile.CurrentSoftCurrency);
        // 20 starting gems minus 10 for the War Axe.
        Assert.Equal(10, Profile.CurrentHardCurrency);
    }

    [Fact]
    public void StoreGemBuyChargesTheWalletOnceThenTooPoorGetsThePopup()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_buyButton 3");     // War Axe, 10 gems
        Assert.True(Profile.PlayerInventory.HasItemWithId("axe_01"));
        // 20 - 10 = 10 gems are left, which is less than the Starter Pack's 20, so the next buy is
        // refused.
        Assert.Equal(10, Profile.CurrentHardCurrency);
        TestGame.Do("tap " + Card + "_buyButton 1");     // Starter Pack, 20 gems
        Assert.Equal("Not enough gems.", Popup());
        // A refused buy leaves the gems untouched and grants none of the pack's items.
        Assert.Equal(10, Profile.CurrentHardCurrency);
        Assert.False(Profile.PlayerInventory.HasItemWithId("helm_02"));
    }

    [Fact]
    public void StoreCategoryFilterJumpsToItsFirstOffer()
    {
        OpenStore();
        Assert.Contains("PlayHaven.Show store_launch", AAds.Calls);   // the store's ads placement
        TestGame.Do("tap StoreCategoryUI/_filterButton");
        TestGame.Do("tap _filterBaseAnchor/StoreFilter(Clone)/_filterButton 4");   // Potions
        // ScrollIndex counts from 0, so 8 is the ninth card: the Health Potion that "_buyButton 9"
        // taps in StoreStopsHealthPotionsAtTheCap.
        Assert.Equal(8, TestGame.Find<StoreUIController>()._scrollList.ScrollIndex);
    }

    [Fact]
    public void InAppPurchaseIsUnpaidSoItFailsAndCreditsNothing()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_buyButton 12");    // Pouch of Gems, iap_hc_1
        // Gives the store purchase a second to report back before the popup is read.
        TestGame.Wait(1);
        Assert.Equal("The purchase failed.", Popup());
        // Still the initial 20 gems: a failed purchase credits nothing.
        Assert.Equal(20, Profile.CurrentHardCurrency);
    }

    // Taps the inventory card showing the first item of that id whose equipped state is as given.
    static ItemInventory TapCard(string id, bool equipped)
    {
        // Walks the cards in list order and returns the first match, or null when no card matches.
        UIPageScrollList list = TestGame.Find<InventoryController>()._list;
        for (int i = 0; i < list.Count; i++)
        {
            ItemInventory item = list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>().ItemInventory;
            // The equipped flag tells apart two copies of one item, such as the worn Leather Armor
            // and a bought one.
            if (item.ItemData._nameId == id && item.ItemInfo.IsEquiped == equipped)
            {
                // Card positions count from 0 here but from 1 in the host's tap names.
                TestGame.Do("tap " + Item + (i + 1));
                return item;
            }
        }
        return null;
    }

    [Fact]
    public void InventoryJumpsSelectsEquipsAndSells()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_buyButton 5");     // Leather Armor, 150 coins
        TestGame.Do("tap StorePanel/_storeBack");
        TestGame.Do("tap InventoryButton");
        TestGame.Wait(1);
        InventoryController inv = TestGame.Find<InventoryController>();
        TestGame.Do("tap InventoryFilterUI/_filterButton");
        TestGame.Do("tap FilterButton(Clone) 5");      // Chest
        // The Chest filter scrolls the list so its first Chest card, the bought armor, sits at
        // ScrollIndex.
        Assert.Equal("breast_01", ((ItemCardBoxController)inv._list.GetItem(inv._list.ScrollIndex).gameObject.GetComponent<ItemCardBoxController>()).ItemInventory.ItemData._nameId);
        // The returning player already wears a breast_01, so the unequipped copy is the one just
        // bought.
        ItemInventory bought = TapCard("breast_01", false);
        // Equipping the bought copy takes the starting armor off, so a later TapCard for an
        // unequipped breast_01 finds the old one.
        TestGame.Do("tap InventoryUI/_buttonEquip");
        Assert.True(bought.ItemInfo.IsEquiped);
        ItemCardBoxController card = null;
        // The card is found by reference to the bought item, not by its id, because two cards
        // carry breast_01.
        for (int i = 0; i < inv._list.Count; i++)
            if (inv._list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>().ItemInventory == bought)
                card = inv._list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>();
        Assert.Equal(LanguageTextManager.GetString(bought.ItemData._displayName), card._itemName.Text);
        Assert.Equal(LanguageTextManager.GetString("IDS_EQUIPPED"), card._equippedText.Text);
        ItemInventory old = TapCard("breast_01", false);
        // Expected coins: balance plus score times sell price, cut to an int, so a product of 74.6
        // adds 74.
        int sc = Profile.CurrentSoftCurrency + (int)(old.GetScore() * old.ItemData._sellPrice);
        TestGame.Do("tap InventoryUI/_buttonSell");
        Assert.Equal(sc, Profile.CurrentSoftCurrency);
        // Checked by reference, since one breast_01 stays in the inventory.
        Assert.DoesNotContain(old, Profile.PlayerInventory.Inventory);
        // After the sale a jump lands on the first potion of the shorter list.
        TestGame.Do("tap InventoryFilterUI/_filterButton");
        // The inventory filter list is ordered differently from the store's, so Potions is button
        // 9 here but 4 there.
        TestGame.Do("tap FilterButton(Clone) 9");      // Potions
        Assert.Equal("potion_hp", inv._list.GetItem(inv._list.ScrollIndex).gameObject.GetComponent<ItemCardBoxController>().ItemInventory.ItemData._nameId);
    }

    [Fact]
    public void InventoryRefusesEquipBelowTheItemsLevelAndSellingWhatIsWorn()
    {
        OpenStore();
        // Returning players are below level 3, so the sword can be bought but not worn.
        TestGame.Do("tap " + Card + "_buyButton 2");     // Long Sword, from level 3
        TestGame.Do("tap StorePanel/_storeBack");
        TestGame.Do("tap InventoryButton");
        TestGame.Wait(1);
        ItemInventory sword = TapCard("sword_02", false);
        TestGame.Do("tap InventoryUI/_buttonEquip");
        // The equip is refused and the sword stays unequipped.
        Assert.False(sword.ItemInfo.IsEquiped);
        // Selects the sword that is worn from the start, to try to sell it.
        TapCard("sword_01", true);
        int sc = Profile.CurrentSoftCurrency;
        TestGame.Do("tap InventoryUI/_buttonSell");
        Assert.True(Profile.PlayerInventory.HasItemWithId("sword_01"));
        // Neither the item nor the coins change when a worn item is offered for sale.
        Assert.Equal(sc, Profile.CurrentSoftCurrency);
    }

    [Fact]
    public void ItemDetailComparesWithTheWornItemThenBuysAndEquips()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_detailButton 5");  // Leather Armor, 150 coins
        ItemDetailController detail = TestGame.Find<ItemDetailController>();
        // Opened from the store, the detail's equipped slot shows the armor already worn, so it
        // can be compared with the offer.
        Assert.Equal("Leather Armor", detail._equippedName.Text);
        int sc = Profile.CurrentSoftCurrency;
        // The action button both buys, for 150 coins, and equips.
        TestGame.Do("tap ItemDetailUI/_actionButton");
        Assert.Equal(sc - 150, Profile.CurrentSoftCurrency);
        Assert.Equal(2, Profile.PlayerInventory.Inventory.FindAll(x => x.ItemData._nameId == "breast_01").Count);
        // The last breast_01 in the list is taken as the one just bought.
        Assert.True(Profile.PlayerInventory.Inventory.FindLast(x => x.ItemData._nameId == "breast_01").ItemInfo.IsEquiped);
    }

    [Fact]
    public void InventoryCardOpensTheDetailAgainstTheWornItemAndBackOrATapClosesIt()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_buyButton 2");     // Long Sword, 500 coins
        TestGame.Do("tap StorePanel/_storeBack");
        TestGame.Do("tap InventoryButton");
        TestGame.Wait(1);
        TapCard("sword_01", true);                      // the upgrade screen and its back button first
        TestGame.Do("tap InventoryUI/_buttonUpgrade");
        TestGame.Do("tap _upgradeBack");
        // Taps the detail button of each sword_02 card. Only one Long Sword was bought, so it
        // opens once.
        UIPageScrollList list = TestGame.Find<InventoryController>()._list;
        for (int i = 0; i < list.Count; i++)
            if (list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>().ItemInventory.ItemData._nameId == "sword_02")
                TestGame.Do("tap InventoryUI/_list/ItemCard(Clone)/_detailButton " + (i + 1));
        ItemDetailController detail = TestGame.Find<ItemDetailController>();
        Assert.Equal("Long Sword", detail._currentName.Text);
        Assert.Equal("Short Sword", detail._equippedName.Text);
        // The comparison view is the open screen, and Escape below must close it back to the
        // inventory.
        Assert.True(HomeUIController.Instance.isShowingCompre);
        TestGame.Do("key Escape");
        Assert.False(HomeUIController.Instance.isShowingCompre);
        Assert.False(detail._panel.IsShowing);
        Assert.True(HomeUIController.Instance.isShowingInventory);
        // Its "Tap to exit": a tap on the view closes it too.
        TestGame.Do("tap InventoryUI/_list/ItemCard(Clone)/_detailButton 1");
        Assert.True(detail._panel.IsShowing);
        TestGame.Do("tap ItemDetailUI/TapToExit");
        Assert.False(detail._panel.IsShowing);
    }

    [Fact]
    public void PackDetailBuysEveryItemOfThePackWithGems()
    {
        OpenStore();
        TestGame.Do("tap " + Card + "_detailButton 1");  // Starter Pack, 20 gems
        TestGame.Do("tap ItemPackDetailUI/_buyButton");
        // The pack costs all 20 starting gems.
        Assert.Equal(0, Profile.CurrentHardCurrency);
        Assert.True(Profile.PlayerInventory.HasItemWithId("sword_02"));
        Assert.True(Profile.PlayerInventory.HasItemWithId("helm_02"));
        // Three health potions are held at the start (see StoreStopsHealthPotionsAtTheCap), so 6
        // means the pack added three.
        Assert.Equal(6, Profile.PlayerInventory.GetDrugCount(0));
        // OK closes the detail, and one back key then leaves the store.
        TestGame.Do("tap GeneralPopup(Clone)/_actionButton");
        TestGame.Do("key Escape");
        Assert.False(HomeUIController.Instance.isShowingStore);
    }

    [Fact]
    public void IapPackDetailShowsTheGiftAndCloses()
    {
        OpenStore();
        // The gift button opens the pack's contents instead of buying it.
        TestGame.Do("tap " + Card + "_iapGiftButton 13"); // Chest of Gems, with a War Axe
        IAPPackDetailController pack = TestGame.Find<IAPPackDetailController>();
        Assert.Equal("Chest of Gems", pack._titleText.Text);
        Assert.Equal("550 Gems", pack._iapCurrencyCount.Text);
        Assert.True(HomeUIController.Instance.isShowingIAPPackDetails);
        TestGame.Do("tap IAPPackDetailUI/_okButton");
        Assert.False(HomeUIController.Instance.isShowingIAPPackDetails);
    }

    [Fact]
    public void OneTimeIapRecommendOffersTheNextPackAndItsBuyFails()
    {
        Returning();
        // The purchase history the game would have from its server: a Pouch of Gems, and the
        // player holds less than half its gems.
        IAPRecommendManager.Instance.IapPurchaseData._isValid = true;
        // A Pouch of Gems as the last purchase makes the store offer the next, larger pack when it
        // opens.
        IAPRecommendManager.Instance.IapPurchaseData._lastIapID = "iap_hc_1";
        TestGame.Do("tap StoreButton");
        TestGame.Wait(1);
        Assert.Equal("Chest of Gems", TestGame.Find<IapOneTimeRecommendPopupController>()._packNameText.Text);
        // The flag is saved in the profile, so the popup is shown only once.
        Assert.True(Profile.IsIapRecommendShowed);
        // The right button buys the recommended pack, and it fails as unpaid like the store's own
        // in-app purchase.
        TestGame.Do("tap IapOneTimeRecommendPopup/_rightButton");
        TestGame.Wait(1);
        Assert.Equal("The purchase failed.", Popup());
        Assert.Equal(20, Profile.CurrentHardCurrency);
    }

    [Fact]
    public void EquipmentUpgradeWithGemsAlwaysSucceedsAndShowsTheSuccessScreen()
    {
        OpenStore();
        TestGame.Do("tap StorePanel/_storeBack");
        TestGame.Do("tap InventoryButton");
        TestGame.Wait(1);
        ItemInventory sword = TapCard("sword_01", true);
        TestGame.Do("tap InventoryUI/_buttonUpgrade");
        TestGame.Do("tap EquipmentUpgradeUI/_upgradeHcButton");
        // Wait(5) runs 150 frames so the upgrade can finish and show its success screen.
        TestGame.Wait(5);
        // 20 gems minus 2 for the gem upgrade.
        Assert.Equal(18, Profile.CurrentHardCurrency);
        Assert.Equal(1, sword.GetForgedTime());
        Assert.Equal(4, Profile.PlayerInventory.GetElementCount(1));
        Assert.Equal("Upgrade succeeded!", TestGame.Find<EquipmentUpgradeSuccessUIController>()._titleText.Text);
    }

    [Fact]
    public void StoreStopsHealthPotionsAtTheCap()
    {
        OpenStore();
        // With 3 held, the first two taps make 4 and then 5. The third is refused at the cap and
        // raises the popup checked below.
        for (int i = 0; i < 3; i++) TestGame.Do("tap " + Card + "_buyButton 9");   // Health Potion; 3 held, cap 5
        Assert.Equal(5, Profile.PlayerInventory.GetDrugCount(0));
        Assert.Equal("You can hold at most 5 of these.", Popup());
    }
}
