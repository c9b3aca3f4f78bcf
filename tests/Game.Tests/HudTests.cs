/*
 * Checks the HUD by tapping views and reading the text that Play.Show renders for the screen.
 * Place buys a shop item and confirms its spot, and BuildHouse also waits out construction and
 * closes the reward popup, so later steps start with no popup open. Buttons reads achievement
 * button names from the screen, and Sorted works out the names expected from the achievement
 * manager's order. Sale tests point the game at a temporary server folder, and level-up tests
 * capture printed output to see the ads.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using IXBEROEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class HudTests
{
    static void Has(string screen, params string[] parts) { foreach (var p in parts) Assert.Contains(p, screen); }

    // Buys the shop's item-th item (on the tutorial's tab while it runs) and places it.
    static void Place(Play play, int item = 1)
    {
        play.Tap("HUDView", "OnShopClicked");
        play.Tap("ShopItem@" + item, "OnClicked");
        play.Tap("BuyBuildingPopupView", "OnBuildClicked");
        play.Tap("HUDConfirmView", "OnOKButtonClicked");
    }

    static void BuildHouse(Play play)
    {
        Place(play);
        // Eleven seconds of game time cover the house's construction before its reward popup is
        // closed.
        play.Player.Wait(11);
        play.Tap("ReceiveRewardPopupView", "OnCloseClicked");
    }

    /// <summary>
    /// Names look like "3Buildings" and are sorted on their leading number, so 10 comes after 9
    /// rather than after 1.
    /// </summary>
    static string[] Buttons(string screen) => Regex.Matches(screen, @"(\w+): button achievement_").Select(m => m.Groups[1].Value)
        .OrderBy(n => int.Parse(Regex.Match(n, @"^\d+").Value)).ToArray();

    // The first 6 active achievements in sorted order, named with their place (+3) as UpdateAchievements does.
    static string[] Sorted(Play play, bool rocks) => play.Get<CIGAchievementManager>().SortedAchievements.Select((a, i) => (a, i))
        .Where(p => p.a.IsActive && (rocks || p.a.Key != "Remove_Rocks")).Select(p => p.i + 3 + p.a.Key).Take(6).ToArray();

    [Fact]
    public void HudStatusFollowsTheCity()
    {
        using var play = new Play();
        Has(play.Show(), "LevelLabel: \"1\"", "LevelProgressLabel: \"0%\"", "MoneyLabel: \"5,000\"", "GoldLabel: \"10\"", "HappynessLabel: \"0%\"", "smiley_ok", "PopulationLabel: \"0/0\"", "JobsLabel: \"0/0\"");
        BuildHouse(play);
        play.Player.Click("house");
        play.Tap("BuildingPopupView", "OnUpgradeClicked");
        play.Get<CIGGameState>().AddHappiness(12);
        // Building and upgrading take Cash from 5,000 to 4,500 and give 1 Gold, and the house
        // brings housing for 10.
        Has(play.Show(), "MoneyLabel: \"4,500\"", "GoldLabel: \"11\"", "LevelProgressLabel: \"5%\"", "PopulationLabel: \"0/10\"", "HappynessLabel: \"120%\"", "smiley_happy");
        Assert.Empty(EngineRuntime.Exceptions);
    }

    [Fact]
    public void GameStatePaysOnlyWhatItHoldsGeneratesLevelsPastTheTableAndKeepsAcrossStarts()
    {
        using var play = new Play();
        var state = play.Get<CIGGameState>();
        var paid = 0;
        // 6000 Cash is more than the 5,000 held, so the more-cash popup opens and this callback
        // has not run. Only the 1000 spend is counted, leaving 4000.
        state.SpendCurrencies(new Currencies("Cash", 6000), false, (ok, spent) => paid++);
        Assert.Contains("[MoreCashGoldPopupView]", play.Show());
        state.SpendCurrencies(new Currencies("Cash", 1000), false, (ok, spent) => paid++);
        Assert.Equal((1, 4000m), (paid, state.Balance.GetValue("Cash")));
        state.EarnCurrencies(new Currencies("XP", 21090)); // the table ends at level 20 (19000 XP), then each gap grows 10%
        Assert.Equal((21, 23389f), (state.Level, state.CurrentGeneratedLevelXP));
        // The restart reuses the same save folder, so generated level 21 is kept.
        play.Restart();
        Assert.Equal(21, play.Get<CIGGameState>().Level);
    }

    [Fact]
    public void AtMostSixAchievementButtonsSortedWithMarkAndRocksHiddenWhenTooFewLeft()
    {
        using var play = new Play();
        Assert.Equal(Sorted(play, true), Buttons(play.Show()));
        BuildHouse(play);
        // The _mark sprite sits directly under the 3Buildings button after the first house is
        // finished.
        Assert.Contains("3Buildings: button achievement_buildings\n  _mark: sprite mark", play.Show().Replace("\r", ""));
        play.Player.Click("rock1");
        play.Tap("GenericPopupView", "OnGreenButtonClicked");
        // Remove_Rocks is now among the first two, but 2 rocks are left where its next level needs 4.
        Assert.Contains("Remove_Rocks", Sorted(play, true)[0] + Sorted(play, true)[1]);
        // Remove_Rocks is left out of the expected list because it has to be hidden now.
        Assert.Equal(Sorted(play, false), Buttons(play.Show()));
    }

    static string SaleScreen(string type, double hours, bool tap = false)
    {
        // The sale end is written in UTC in round-trip ("o") format, and hours below zero give a
        // sale that has already ended.
        using var server = Play.Server("sale_type=" + type, "sale_end=" + DateTime.UtcNow.AddHours(hours).ToString("o"));
        using var play = new Play();
        if (tap) play.Tap("HUDView", "OnSaleClicked");
        Assert.Empty(EngineRuntime.Exceptions);
        // Carriage returns are stripped so checks can match "\n" however the screen text ends its
        // lines.
        return play.Show().Replace("\r", "");
    }

    [Fact]
    public void SaleShowsIconAndCountdownAndOpensTheBank()
    {
        // 48.1 hours is 2d 0h 6m. By the time the screen is read a few moments have passed, so it
        // shows 5m.
        Has(SaleScreen("gold", 48.1, true), "SaleIcon: button sale_gold", "SaleLabel: \"2d 0h 5m", "TitleLabel: \"Bank\"");
    }

    [Fact]
    public void SaleIconFollowsTheSaleTypeAndAnEndedSaleShowsNone()
    {
        // For the list "gold,cash" the icon is sale_gold, and "expansions" has no icon name at
        // all.
        foreach (var (type, icon) in new[] { ("cash", "sale_cash"), ("gold,cash", "sale_gold"), ("expansions", "") })
            Assert.Contains("SaleIcon: button " + icon + "\n", SaleScreen(type, 1));
        // An ended sale shows the market icon and no countdown label.
        var ended = SaleScreen("gold", -1);
        Assert.Contains("SaleIcon: button market", ended);
        Assert.DoesNotContain("SaleLabel", ended);
    }

    [Fact]
    public void LevelUpGivesRewardAndShowsTheUnlockedBuildings()
    {
        using var play = new Play();
        play.Get<CIGGameState>().EarnCurrencies(new Currencies("XP", 100));
        // 100 XP reaches level 2, whose 1,000 Cash reward takes 5,000 to 6,000.
        Has(play.Show(), "You reached level 2!", "You received 1,000 Cash", "_buildingLabel1: \"Bakery\"", "_buildingLabel2: \"School\"", "MoneyLabel: \"6,000\"");
    }

    [Fact]
    public void EachLevelReachedGetsItsPopupWithItsBuildingsOrCurrencyAndClosingTellsTheAdManager()
    {
        using var play = new Play();
        play.Get<CIGGameState>().EarnCurrencies(new Currencies("XP", 2100)); // level 7
        string[] screens = null;
        // Six popups, one per level from 2 to 7, open one after another, so screens[1] is level 3,
        // screens[2] level 4 and screens[5] level 7. Printed captures the console so the ad
        // message can be checked.
        var output = Play.Printed(() => screens = Enumerable.Range(2, 6).Select(level =>
        {
            play.Player.Wait(1);
            var screen = play.Show();
            play.Tap("LevelUpPopupView", "OnCloseClicked");
            return screen;
        }).ToArray());
        Has(screens[1], "_buildingLabel1: \"Apartment\"");
        Assert.DoesNotContain("_buildingLabel2", screens[1]);
        Has(screens[2], "_currencyLabel: \"3,000 Cash!\"");
        Has(screens[5], "_currencyLabel: \"2 Gold!\"");
        Assert.DoesNotContain("_buildingLabel1", screens[5]);
        Has(output, "interstitial ad shown: level_up_");
        Assert.Empty(EngineRuntime.Exceptions);
    }

    [Fact]
    public void CityAdvisorAdvisesOnTheBiggestShortage()
    {
        using var play = new Play();
        var state = play.Get<CIGGameState>();
        string Advice()
        {
            // Each call opens the advisor and closes it again, so the next call starts with no
            // popup open.
            play.Tap("HUDView", "OnCityAdvisorClicked");
            var screen = play.Show();
            play.Tap("GenericPopupView", "OnGreenButtonClicked");
            return screen;
        }
        Has(Advice(), "Your city is doing well!");
        state.AddJobs(20);
        // 20 jobs against 0 population means 20 jobs with no workers.
        Has(Advice(), "Build houses: 20 jobs have no workers.");
        state.AddHousing(40);
        state.AddPopulation(24);
        state.AddHappiness(38);
        // Population 24 against 20 jobs leaves 4 citizens with no job.
        Has(Advice(), "Build shops: 4 citizens have no job.");
        state.AddHappiness(-28);
        // Lowering happiness to 10 turns the advice toward parks.
        Has(Advice(), "Build parks: 30 homes stay empty.");
    }

    [Fact]
    public void QuittingTheTutorialAsksThenEndsItOnce()
    {
        using var play = new Play();
        var tutorial = play.Get<CIGTutorialManager>();
        var finished = 0;
        tutorial.TutorialFinishedEvent += () => finished++;
        Has(play.Show(), "QuitTutorialButton: button", "AttentionArrow: shown");
        play.Tap("HUDView", "OnQuitTutorialClicked");
        Has(play.Show(), "Do you want to skip the tutorial?");
        play.Tap("GenericPopupView", "OnGreenButtonClicked");
        play.Tap("StartersPackagePopupView", "OnCloseClicked");
        // Calling QuitTutorial after the popup already ended the tutorial must not fire
        // TutorialFinishedEvent a second time.
        tutorial.QuitTutorial();
        var screen = play.Show();
        Assert.Equal((true, 1), (tutorial.IsFinished, finished));
        Assert.DoesNotContain("QuitTutorialButton", screen);
        Assert.DoesNotContain("AttentionArrow", screen);
    }

    [Fact]
    public void TutorialStepsEndWhenTheirBuildingIsPlaced()
    {
        using var play = new Play();
        var tutorial = play.Get<CIGTutorialManager>();
        var finished = 0;
        tutorial.TutorialFinishedEvent += () => finished++;
        // The farm step's shop lists the exchange office first: not a farm, the step waits.
        foreach (var (item, next) in new[] { (1, CIGTutorialState.BuildFarm), (1, CIGTutorialState.BuildFarm), (2, CIGTutorialState.BuildPark), (1, CIGTutorialState.Finished) })
        {
            Place(play, item);
            Assert.Equal(next, tutorial.state);
        }
        Assert.Equal(1, finished);
        // The finished tutorial stays finished after a restart from the same save.
        play.Restart();
        Assert.True(play.Get<CIGTutorialManager>().IsFinished);
    }

    [Fact]
    public void EyeHidesBuildingsAndUpgradesButtonHidesLevelIcons()
    {
        using var play = new Play();
        BuildHouse(play);
        Assert.Contains("tile house: shown, level icon", play.Show());
        play.Tap("HUDView", "OnEyeClicked");
        play.Tap("HUDView", "OnShowUpgradesClicked");
        var screen = play.Show().Replace("\r", "");
        // Both toggles are switched back after the capture, so the final check shows the house and
        // its level icon again.
        play.Tap("HUDView", "OnEyeClicked");
        play.Tap("HUDView", "OnShowUpgradesClicked");
        // "hidden\n" makes sure the hidden house has no level icon, and rock1 stays shown while
        // buildings are hidden.
        Has(screen, "tile house: hidden\n", "tile rock1: shown");
        Assert.Contains("tile house: shown, level icon", play.Show());
    }
}
