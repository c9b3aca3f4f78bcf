/*
 * Covers the exchange office, the social popup with redeem codes, the promo and other games
 * popups, and rating requests. Started ends the tutorial and closes the popups that follow it.
 * Wait moves game time forward in five-second steps and closes achievement rewards as they come
 * up. Level tops XP up to a level's threshold, and Deals reads the deal buttons from the dump.
 * Tests that change static state, such as installed apps or the server address, put it back in a
 * finally block so later tests start from the default.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using IXBERO.Core;
using IXBEROEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class SocialTests
{
    static Play Started()
    {
        var play = new Play();
        play.EndTutorial();
        CloseAll(play); // the starter package offer
        return play;
    }

    // Waits, closing the achievement rewards that come up meanwhile.
    static void Wait(Play play, float seconds)
    {
        // The loop waits in whole five-second steps, so 35 seconds means seven steps and 33 would
        // also become 35.
        for (var t = 0f; t < seconds; t += 5)
        {
            play.Player.Wait(5);
            play.CloseRewards();
        }
    }

    static void Redeem(Play play, string code)
    {
        play.Tap("HUDView", "OnSocialClicked");
        // The "type" command enters the code into the redeem input box before the redeem button is
        // tapped.
        play.Player.Run("type RedeemInputbox " + code);
        play.Tap("SocialPopupView", "OnRedeemClicked");
        play.Player.Wait(0.5f);
    }

    static void CloseAll(Play play)
    {
        // Back is pressed while any popup view exists, at most 30 times, so a popup that ignores
        // back cannot hold the loop forever.
        for (var i = 0; i < 30 && Player.Find<PopupBaseView>() != null; i++) play.Player.Back();
    }

    static void Restart(Play play)
    {
        play.Restart();
        // The two-second wait lets start-up popups appear before they are closed.
        play.Player.Wait(2);
        CloseAll(play);
    }

    static void Level(Play play, int level)
    {
        var state = play.Get<CIGGameState>();
        // Earning the level's XP threshold minus the current XP leaves the balance exactly at that
        // threshold.
        state.EarnCurrencies(new Currencies("XP", state.Levels[level - 1].XP - state.Balance.GetValue("XP")));
        play.Player.Wait(1);
        CloseAll(play);
    }

    // Each deal button: "price -> reward", its button's state and the lock.
    static string[] Deals(Play play)
    {
        // Group 1 is the price, group 2 the reward, group 3 whatever follows "button " on the
        // button line, added directly, and group 4 the optional lock sprite. In the expected
        // strings an enabled button therefore adds nothing.
        return Regex.Matches(play.Show(), "PriceLabel: \"(.*)\"\n  RewardLabel: \"(.*)\"\n  Button: button (.*)\n  Label: \"\"\n(  LockedSprite: sprite locked)?")
            .Select(m => m.Groups[1].Value + " -> " + m.Groups[2].Value + m.Groups[3].Value + (m.Groups[4].Success ? " locked" : "")).ToArray();
    }

    static void Office(Play play)
    {
        play.Place("exchange_office");
        // Thirty-five seconds lets construction finish while rewards are closed along the way.
        Wait(play, 35);
        play.Player.Click("exchange_office");
        play.Tap("BuildingPopupView", "OnUpgradeClicked"); // activates it
        // Back closes the building popup, and the second click opens the office's deal list.
        play.Player.Back();
        play.Player.Click("exchange_office");
    }

    [Fact]
    public void ExchangeOfficeListsDealsUnlockedInTurnAndExchangesGoldForCash()
    {
        using (var play = Started())
        {
            var state = play.Get<CIGGameState>();
            Office(play);
            // Only the first deal is open at first; the other two are disabled and locked.
            Assert.Equal(new[] { "5 Gold -> 10,000 Cash", "10 Gold -> 22,000 Cash (disabled) locked", "25 Gold -> 60,000 Cash (disabled) locked" }, Deals(play));
            var (cash, gold) = (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold"));
            Assert.Contains("Category=Gold plus Action=Exchange office Label=XP Level 1 Value=5", Play.Printed(() => play.Tap("ExchangeButton", "OnExchangeClicked")));
            // Using the first deal adds 10,000 cash and takes 5 gold.
            Assert.Equal((cash + 10000, gold - 5), (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold")));
            // Using the first deal unlocks the second; the third stays locked.
            Assert.Equal(new[] { "5 Gold -> 10,000 Cash", "10 Gold -> 22,000 Cash", "25 Gold -> 60,000 Cash (disabled) locked" }, Deals(play));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void ExchangeShortOfGoldAsksForMoreLockedDealsDoNothingAndUnlocksAreKept()
    {
        using (var play = Started())
        {
            var state = play.Get<CIGGameState>();
            // With 40 more gold on top of the starting 10, every deal is affordable, so only the
            // locks decide what happens.
            state.EarnCurrencies(new Currencies("Gold", 40));
            Office(play);
            // The third deal is still locked, so the tap opens nothing.
            play.Tap("ExchangeButton@3", "OnExchangeClicked");
            Assert.DoesNotContain("MoreCashGoldPopupView", play.Show());
            play.Tap("ExchangeButton", "OnExchangeClicked");
            play.Tap("ExchangeButton@2", "OnExchangeClicked");
            // Spending all gold but 1 makes the now unlocked third deal unaffordable.
            state.SpendCurrencies(new Currencies("Gold", state.Balance.GetValue("Gold") - 1), false, null);
            var cash = state.Balance.GetValue("Cash");
            play.Tap("ExchangeButton@3", "OnExchangeClicked");
            Assert.Contains("TitleLabel: \"You need more gold\"", play.Show());
            // The refused exchange leaves cash unchanged and gold at 1.
            Assert.Equal((cash, 1m), (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold")));
            Assert.Equal(new[] { true, true, false }, play.Get<CIGCurrencyExchangeOffice>().deals.Select(d => d.Active));

            Restart(play);
            play.Player.Click("exchange_office");
            // After the restart the third deal shows without a lock, so unlocks are saved.
            Assert.Equal("25 Gold -> 60,000 Cash", Deals(play)[2]);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void SocialShowsTheFriendCodeRedeemsAGoodCodeAndOpensThePages()
    {
        using (var play = Started())
        {
            var state = play.Get<CIGGameState>();
            play.Tap("HUDView", "OnSocialClicked");
            // The friend code is eight upper-case letters or digits.
            Assert.Matches("FriendcodeLabel: \"Your friend code: [A-Z0-9]{8}\"", play.Show());
            Assert.Equal(true, state.GetValue("socialPopupOpened"));
            // Both taps must print their OpenURL lines in this order and nothing else.
            Assert.Equal("OpenURL: https://www.facebook.com/examplegamepage/\nOpenURL: https://twitter.com/ExampleStudio\n",
                Play.Printed(() => { play.Tap("SocialPopupView", "OnFacebookClicked"); play.Tap("SocialPopupView", "OnTwitterClicked"); }));
            play.Player.Back();
            var (cash, gold) = (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold"));
            // The code pays 1,000 cash and 5 gold, shown in a reward popup.
            Redeem(play, "GIFT");
            Assert.Contains("[ReceiveRewardPopupView]\n  TitleLabel: \"You received\"\n  IconSprite: sprite reward_smiles\n  Reward1: \"1,000\"\n  Reward2: \"5\"", play.Show());
            Assert.Equal((cash + 1000, gold + 5), (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold")));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void UsedUnknownAndBlankCodesPayNothingAndTheFriendCodeAndUsedCodesAreKept()
    {
        using (var play = Started())
        {
            var state = play.Get<CIGGameState>();
            // Redeeming a good code first marks it as used for the check after the restart.
            Redeem(play, "CITYCASH");
            play.Player.Back();
            var code = play.Get<SocialPopupState>().FriendCode;
            var balance = (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold"));
            Redeem(play, "NOSUCHCODE");
            Assert.Contains("bodyLabel: \"This code is not valid.\"", play.Show());
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            // A blank code opens no popup at all.
            Redeem(play, "  ");
            Assert.DoesNotContain("[GenericPopupView]", play.Show());
            play.Player.Back();

            Restart(play);
            // The game state is fetched again after the restart instead of reusing the earlier
            // reference.
            state = play.Get<CIGGameState>();
            Redeem(play, "CITYCASH");
            // The code used before the restart is refused, the balance is unchanged and the friend
            // code is the same.
            Assert.Contains("bodyLabel: \"This code is not valid.\"", play.Show());
            Assert.Equal(balance, (state.Balance.GetValue("Cash"), state.Balance.GetValue("Gold")));
            Assert.Equal(code, play.Get<SocialPopupState>().FriendCode);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void PromoShowsFromLevelTenAndOpensTheStoreAndOtherGamesLeaveOutInstalledOnes()
    {
        // Marks an app as installed on the device stub so the other games list has to leave it
        // out; the finally block clears the list.
        DeviceNative.InstalledApps.Add("com.example.valleyfarm");
        try
        {
            using (var play = Started())
            {
                Level(play, 10);
                Wait(play, 65);
                Assert.Contains("[PromoPopupView]\n  promoImage: texture promo_harbor", play.Show());
                Assert.Contains("OpenURL: market://details?id=com.example.harbortycoon", Play.Printed(() => play.Tap("PromoPopupView", "OnPromoClicked")));
                play.Player.Back();
                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnOtherGamesClicked");
                // The list holds exactly the two entries shown before the audio lines begin.
                Assert.Contains("[OtherGamesPopupView]\n  _nameLabel: \"Harbor Tycoon\"\n  _image: texture promo_harbor\n  _nameLabel: \"Little Railways\"\naudio", play.Show());
                Assert.Contains("OpenURL: market://details?id=com.example.littlerailways", Play.Printed(() => play.Tap("OtherGameItem@2", "OnClick")));
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }
        finally { DeviceNative.InstalledApps.Clear(); }
    }

    [Fact]
    public void NoPromoBelowLevelTenNorSoonAfterTheLastAndNoneWithoutTheServer()
    {
        using (var play = Started())
        {
            // At level 9 no promo appears even after 125 seconds.
            Level(play, 9);
            Wait(play, 125);
            Assert.DoesNotContain("[PromoPopupView]", play.Show());
            Level(play, 10);
            Wait(play, 60);
            Assert.Contains("[PromoPopupView]", play.Show());
            play.Player.Back();
            // No second promo comes within 300 seconds of closing the first.
            Wait(play, 300);
            Assert.DoesNotContain("[PromoPopupView]", play.Show());
        }
        // A fresh temp folder path, made unique by a GUID, is used as the server address, so no
        // server answers; it is set back to null in the finally block.
        CIGWebService.ServerBaseUrl = new Uri(Path.GetTempPath() + "no-server-" + Guid.NewGuid().ToString("N") + "/").AbsoluteUri;
        try
        {
            using (var play = Started())
            {
                Level(play, 10);
                Wait(play, 65);
                Assert.DoesNotContain("[PromoPopupView]", play.Show());
                play.Tap("HUDView", "OnSettingsClicked");
                play.Tap("SettingsPopupView", "OnOtherGamesClicked");
                // Without a server answer the other games popup lists no games.
                Assert.DoesNotContain("_nameLabel", play.Show());
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }
        finally { CIGWebService.ServerBaseUrl = null; }
    }

    [Fact]
    public void RatingIsAskedAfterAWhileAndYesOpensTheStorePage()
    {
        using (var play = Started())
        {
            // 365 seconds runs as 73 five-second steps, after which the rating request is showing.
            Wait(play, 365);
            Assert.Contains("bodyLabel: \"Please rate us in the store!\"\n  titleLabel: \"Enjoying the game?\"", play.Show());
            Assert.Contains("OpenURL: market://details?id=", Play.Printed(() => play.Tap("GenericPopupView", "OnGreenButtonClicked")));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void RatingWaitsWhileAPopupIsOpenAndNeverAsksAgainAfterNo()
    {
        using (var play = Started())
        {
            var rating = ServiceLocator.Find<IRatingRequestManager>();
            play.Tap("HUDView", "OnSocialClicked");
            // Three events while the social popup is open bring no request, even after it closes.
            for (var i = 0; i < 3; i++) rating.NotifyInterestingEvent();
            play.Player.Back();
            Assert.DoesNotContain("[GenericPopupView]", play.Show());
            // A fourth event with no popup open brings up the request.
            rating.NotifyInterestingEvent();
            play.Player.Wait(0.5f);
            Assert.Contains("titleLabel: \"Enjoying the game?\"", play.Show());
            // The red button declines, and later events bring no request.
            play.Tap("GenericPopupView", "OnRedButtonClicked");
            rating.NotifyInterestingEvent();
            play.Player.Wait(0.5f);
            Assert.DoesNotContain("[GenericPopupView]", play.Show());

            Restart(play);
            rating = ServiceLocator.Find<IRatingRequestManager>();
            // After the restart four events still bring none, so the refusal is saved.
            for (var i = 0; i < 4; i++) rating.NotifyInterestingEvent();
            play.Player.Wait(0.5f);
            Assert.DoesNotContain("[GenericPopupView]", play.Show());
        }
    }
}
