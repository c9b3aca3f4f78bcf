/*
 * Exercises the shop, the bank and building placement. Place opens the shop, taps a building's
 * "ShopItem@name" entry and presses Build, which leaves the building waiting in HUDConfirmView.
 * Each test then confirms, flips or cancels it. OnIsland looks for a placed CIGBuilding of that
 * name among the IXBEROEngine.Grid tiles, so null means nothing was placed. Prices and payments
 * are checked both in the dump and in the game state balance.
 */
using System.Linq;
using IXBEROEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class ShopTests
{
    /// <summary>
    /// Place stops before confirming, so callers choose OK, flip or cancel themselves.
    /// </summary>
    static void Place(Play play, string building)
    {
        play.Tap("HUDView", "OnShopClicked");
        play.Tap("ShopItem@" + building, "OnClicked");
        play.Tap("BuyBuildingPopupView", "OnBuildClicked");
    }

    /// <summary>
    /// FirstOrDefault returns null when no tile is a building with this name.
    /// </summary>
    static CIGBuilding OnIsland(Play play, string name) =>
        play.Get<IXBEROEngine.Grid>().Tiles.OfType<CIGBuilding>().FirstOrDefault(b => b.name == name);

    [Fact]
    public void ShopShowsCategoriesItemsAndBankBackReturnsCloseClosesAll()
    {
        using (var play = new Play())
        {
            play.EndTutorial();
            // One back press closes the popup that is open once the tutorial has ended, so the HUD
            // can be tapped.
            play.Player.Back();
            play.Tap("HUDView", "OnShopClicked");
            Assert.Contains("Commercial: button shop_commercial", play.Show());
            play.Tap("ShopPopupView", "OnCommercialClicked");
            var screen = play.Show();
            // Dump lines are separated by a newline and two-space indent, so this one string
            // requires the title, gold and cash labels to be adjacent and in this order.
            Assert.Contains("TitleLabel: \"Businesses\"\n  GoldLabel: \"10\"\n  CashLabel: \"5,000\"", screen);
            Assert.Contains("TitleLabel: \"Farm\"\n  PriceLabel: \"1,000 Cash\"", screen);
            // Back goes from the item list to the category list.
            play.Player.Back();
            play.Tap("ShopPopupView", "OnDecorationsClicked");
            play.Tap("ShopItemsPopupView", "OnAddCurrencyClicked");
            Assert.Contains("TitleLabel: \"Bank\"", play.Show());
            // Closing from the bank closes every popup, which the check against any "PopupView]"
            // header confirms.
            play.Tap("ShopItemsPopupView", "OnCloseClicked");
            Assert.DoesNotContain("PopupView]", play.Show());
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void LockedItemsOpenNothingAndASaleShowsItsIconAndSalePacks()
    {
        // Play.Server sets server answers while the using block lasts; here a gold sale with an
        // end time far ahead.
        using (Play.Server("sale_type=gold", "sale_end=2099-12-31T23:59:59Z"))
        using (var play = new Play())
        {
            play.EndTutorial();
            play.Player.Back();
            play.Tap("HUDView", "OnShopClicked");
            Assert.Contains("_saleIcon: sprite sale", play.Show());
            play.Tap("ShopPopupView", "OnCommercialClicked");
            // The bakery is locked at this stage, so tapping it opens no buy popup.
            play.Tap("ShopItem@bakery", "OnClicked");
            Assert.DoesNotContain("[BuyBuildingPopupView]", play.Show());
            play.Tap("ShopItemsPopupView", "OnAddCurrencyClicked");
            var bank = play.Show();
            // The bank lists the "52 Gold" pack and not the "35 Gold" one while the sale is on.
            Assert.Contains("\"52 Gold", bank);
            Assert.DoesNotContain("\"35 Gold", bank);
        }
    }

    [Fact]
    public void BuyingAHousePaysPlacesItConstructingAndTracksConstruction()
    {
        // Play.Printed collects the output written during the action, so the tracking line is
        // checked after the Play is disposed.
        var log = Play.Printed(() =>
        {
            using (var play = new Play())
            {
                play.Tap("HUDView", "OnShopClicked");
                Assert.Contains("TitleLabel: \"Houses\"", play.Show()); // the tutorial's tab
                play.Tap("ShopItem@house", "OnClicked");
                Assert.Contains("InfoLabel: \"Price: 500 Cash", play.Show());
                play.Tap("BuyBuildingPopupView", "OnBuildClicked");
                Assert.Contains("hintLabel: \"Place the building\"", play.Show());
                play.Tap("HUDConfirmView", "OnOKButtonClicked");
                // The 500 price of the house is taken from the starting 5,000, leaving 4,500.
                Assert.Equal(4500m, play.Balance("Cash"));
                // A building that has just been bought starts under construction with time left.
                Assert.True(OnIsland(play, "house").ConstructionTimeLeft > 0);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        });
        Assert.Contains("Action=Construction Label=house", log);
    }

    [Fact]
    public void CancelPlacesNothingAndFlipMirrors()
    {
        using (var play = new Play())
        {
            Place(play, "house");
            // Flipping mirrors the building, so its x scale becomes -1.
            play.Tap("HUDConfirmView", "OnFlipButtonClicked");
            Assert.Equal(-1f, Host.Player.FindObject("house").transform.localScale.x);
            // Cancelling removes the building and charges nothing, so cash stays at 5,000.
            play.Tap("HUDConfirmView", "OnCancelButtonClicked");
            Assert.Null(OnIsland(play, "house"));
            Assert.Equal(5000m, play.Balance("Cash"));
            Assert.DoesNotContain("[HUDConfirmView]", play.Show());
        }
    }

    [Fact]
    public void ShortOfCashPaysWithGold()
    {
        using (var play = new Play())
        {
            var state = play.Get<CIGGameState>();
            // Spending 4,800 of the starting 5,000 leaves 200 cash, short of the 500 house price.
            state.SpendCurrencies(new Currencies("Cash", 4800), false, null);
            Place(play, "house");
            play.Tap("HUDConfirmView", "OnOKButtonClicked");
            var screen = play.Show();
            Assert.Contains("TitleLabel: \"You need more cash\"", screen);
            Assert.Contains("Label: \"2,500 Cash, 10 XP (€0.99)\"", screen);
            // Paying with the second option leaves the 200 cash untouched and takes 1 of the 10
            // gold, places the house and closes the popup.
            play.Tap("BuyMoreCurrencyButton@2", "OnClicked"); // "1 Gold"
            Assert.Equal("200 Cash, 9 Gold", state.Balance.LocalizedString());
            Assert.NotNull(OnIsland(play, "house"));
            Assert.DoesNotContain("MoreCashGoldPopupView", play.Show());
        }
    }

    [Fact]
    public void ShortOfMoneyStoreOfferAnswersUnpaidBankOpensShopGoldWithCashPays()
    {
        using (var play = new Play())
        {
            play.Player.Wait(5); // the store's start-up consume pass
            var state = play.Get<CIGGameState>();
            state.SpendCurrencies(new Currencies("Cash", 4800), false, null);
            Place(play, "house");
            play.Tap("HUDConfirmView", "OnOKButtonClicked");
            // The first option is a store purchase, which answers unpaid here and shows "Purchase
            // failed".
            play.Tap("BuyMoreCurrencyButton@1", "OnClicked");
            Assert.Contains("titleLabel: \"Purchase failed\"", play.Show());
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            // Going to the bank closes the short-of-money popup and opens the bank; the house is
            // not placed and cash is still 200.
            play.Tap("MoreCashGoldPopupView", "OnGoToBankClicked");
            var screen = play.Show();
            Assert.Contains("TitleLabel: \"Bank\"", screen);
            Assert.DoesNotContain("MoreCashGoldPopupView", screen);
            Assert.Null(OnIsland(play, "house"));
            Assert.Equal(200m, state.Balance.GetValue("Cash"));
            play.Tap("ShopItemsPopupView", "OnCloseClicked");

            // 200 + 30,000 gives 30,200 cash. Asking for 50,000 with the second argument true
            // opens the short-of-money popup instead of failing at once.
            state.GiveCurrencies(new Currencies("Cash", 30000));
            Currencies spent = null;
            state.SpendCurrencies(new Currencies("Cash", 50000), true, (ok, s) => spent = s);
            play.Player.Wait(0.1f);
            // The offer takes all 30,200 cash plus 1 gold for the rest, and the callback receives
            // the spent 30,200 cash while gold goes from 10 to 9.
            Assert.Contains("Label: \"30,200 Cash, 1 Gold\"", play.Show());
            play.Tap("BuyMoreCurrencyButton@1", "OnClicked");
            Assert.Equal(30200m, spent.GetValue("Cash"));
            Assert.Equal("9 Gold", state.Balance.LocalizedString());

            // 10 cash and 21 gold short: the gold-only option converts the cash price.
            state.GiveCurrencies(new Currencies("Cash", 79990));
            state.SpendCurrencies(new Currencies("Cash", 80000) + new Currencies("Gold", 30), true, null);
            // A short wait lets the popup come up before the dump is read.
            play.Player.Wait(0.1f);
            Assert.Contains("Label: \"4 Gold\"", play.Show());
        }
    }
}
