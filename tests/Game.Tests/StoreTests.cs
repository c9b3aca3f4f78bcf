/*
 * Tests the bank's product list, purchases, the fallback list used when no server answers, pending
 * purchases and the starter package. Started waits five seconds for the store's start-up pass
 * before any tap. Purchases answer unpaid unless MultiIAP.TestAnswersPaid is set, so most buys end
 * in "Purchase failed". Static switches on MultiIAP, PurchaseVerification, CIGWebService and IAP
 * are changed before or during a Play and put back in finally blocks.
 */
using System;
using System.IO;
using System.Threading;
using IXBERO.Storage;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class StoreTests
{
    static Play Started()
    {
        var play = new Play();
        play.Player.Wait(5); // the store's start-up consume pass
        return play;
    }

    [Fact]
    public void BankListsServerPacksAndAPurchaseAnswersUnpaid()
    {
        using (var play = Started())
        {
            play.Tap("HUDView", "OnAddCurrencyClicked");
            Assert.Contains("TitleLabel: \"15,000 Cash, 80 XP\"\n  PriceLabel: \"€5.99\"", play.Show());
            play.Tap("ShopItem@city.gold1", "OnClicked");
            Assert.Contains("titleLabel: \"Purchase failed\"", play.Show());
            Assert.Equal(10m, play.Balance("Gold"));
            Assert.False(CIGStore.HasMadePurchase);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void PaidPurchaseGivesCurrenciesRemovesOrderAndIsTrackedOnlyWhenVerified()
    {
        // Purchases answer paid from here on; the finally block turns this and verification off
        // again.
        MultiIAP.TestAnswersPaid = true;
        try
        {
            var log = Play.Printed(() =>
            {
                using (var play = Started())
                {
                    play.Tap("HUDView", "OnAddCurrencyClicked");
                    play.Tap("ShopItem@city.gold1", "OnClicked");
                    // The paid but unverified gold pack raises gold from 10 to 20, yet
                    // HasMadePurchase stays false and no purchase event is logged.
                    Assert.Contains("bodyLabel: \"You received 10 Gold, 10 XP.\"", play.Show());
                    Assert.Equal(20m, play.Balance("Gold"));
                    Assert.False(CIGStore.HasMadePurchase);
                    // With verification accepting everything, the cash pack adds 2,500 to the
                    // 5,000, leaves the purchase database empty and counts as a purchase.
                    PurchaseVerification.AcceptAll = true;
                    play.Tap("GenericPopupView", "OnGreenButtonClicked");
                    play.Tap("ShopItem@city.cash1", "OnClicked");
                    Assert.Equal(7500m, play.Balance("Cash"));
                    Assert.Empty(Storage.Get(StorageLifecycle.Forever).GetDictionary("PurchaseDatabase"));
                    Assert.True(CIGStore.HasMadePurchase);
                }
            });
            Assert.DoesNotContain("Action=city.gold1", log);
            Assert.Contains("GoogleEvent Category=Purchases Action=city.cash1", log);
            Assert.Contains("AdWordsConversion EuroValue=0.99", log);
        }
        finally { MultiIAP.TestAnswersPaid = PurchaseVerification.AcceptAll = false; }
    }

    [Fact]
    public void ProductsComeFromTheFallbackUntilTheServerAnswers()
    {
        // A server address with no server behind it makes the bank use its fallback products, such
        // as the 7,000 cash pack.
        CIGWebService.ServerBaseUrl = new Uri(Path.Combine(Path.GetTempPath(), "no-server") + "/").AbsoluteUri;
        try
        {
            using (var play = Started())
            {
                play.Tap("HUDView", "OnAddCurrencyClicked");
                var bank = play.Show();
                Assert.Contains("\"7,000 Cash, 30 XP\"", bank);
                Assert.DoesNotContain("15,000", bank);
                // Clearing the address before the restart lets the server's list, with the 15,000
                // pack, be loaded.
                CIGWebService.ServerBaseUrl = null;
                play.Restart();
                play.Tap("HUDView", "OnAddCurrencyClicked");
                Assert.Contains("\"15,000 Cash, 80 XP\"", play.Show());
            }
        }
        finally { CIGWebService.ServerBaseUrl = null; }
    }

    [Fact]
    public void PendingPurchaseIsConsumedAfterStart()
    {
        // A purchase queued before start must be consumed during the start-up pass, adding 2,500
        // cash and emptying the queue.
        IAP.androidPurchasedItems.Add(new GooglePurchase { orderId = "GPA.pending", productId = "city.cash1" });
        try
        {
            using (var play = Started())
            {
                Assert.Equal(7500m, play.Balance("Cash"));
                Assert.Contains("You received 2,500 Cash, 10 XP.", play.Show());
                Assert.Empty(IAP.androidPurchasedItems);
            }
        }
        finally { IAP.androidPurchasedItems.Clear(); }
    }

    [Fact]
    public void StarterPackageOpensAfterTutorialBuysUnpaidAndIsKeptAcrossStarts()
    {
        using (var play = Started())
        {
            play.EndTutorial();
            var screen = play.Show();
            // The offer opens right after the tutorial with under four hours left.
            Assert.Contains("_offerTimeLeftLabel: \"3h 59m", screen);
            Assert.Contains("_diamondBonusPercentageLabel: \"100%\"", screen);
            Assert.Contains("_diamondPriceLabel: \"€1.99\"", screen);
            Assert.Contains("AmountLabel: \"50\"\n  PriceLabel: \"€1.99\"", screen); // the HUD's gold pack button
            // The package purchase answers unpaid, so gold stays at 10.
            play.Tap("StartersPackagePopupView", "OnDiamondPackClick");
            Assert.Contains("titleLabel: \"Purchase failed\"", play.Show());
            Assert.Equal(10m, play.Balance("Gold"));
            // After the restart both the popup and the HUD button show 10,000 amounts, so the
            // package is still offered across starts.
            play.Restart();
            play.Player.Wait(2);
            screen = play.Show();
            Assert.Contains("_cashValueLabel: \"10,000\"", screen);
            Assert.Contains("AmountLabel: \"10,000\"", screen);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void StarterDealEndsAtItsTimeThenTheServerOpensANewOne()
    {
        // A one-second duration lets the deal end within the test.
        using (Play.Server("starterpack_duration_seconds=1"))
        using (var play = new Play())
        {
            play.EndTutorial();
            Assert.Contains("[StartersPackagePopupView]", play.Show());
            // Real time must pass beyond that second, besides the game wait, before the deal is
            // gone.
            Thread.Sleep(1100);
            play.Player.Wait(2);
            var screen = play.Show();
            Assert.DoesNotContain("[StartersPackagePopupView]", screen);
            Assert.DoesNotContain("AmountLabel", screen);
            play.Restart();
            play.Player.Wait(3);
            Assert.DoesNotContain("AmountLabel", play.Show());
            // With a 600-second deal from the server, a new offer opens after the restart showing
            // nine minutes left.
            using (Play.Server("startersPackageDealSeconds=600"))
            {
                play.Restart();
                play.Player.Wait(3);
                Assert.Contains("_offerTimeLeftLabel: \"9m", play.Show());
            }
        }
    }
}
