/*
 * Checks engine building blocks one at a time: Currencies arithmetic and its MissingCurrencies
 * difference, Formatter output per locale, the round trip of Storage through its files, the order
 * of Serializing's callbacks, and the PopupManager holding requests back. The tests that touch
 * storage, components or popups open a Play, which gives them a fresh engine and their own save
 * folder and clears both when disposed.
 */
using System.Collections.Generic;
using IXBERO.Storage;
using IXBEROEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class EngineBaseTests
{
    [Fact]
    public void CurrenciesAddSubtractScaleDropZeroesAndNameWhatIsMissing()
    {
        // a is Cash 100 plus Gold 5, and the checks below start from it.
        var a = new Currencies("Cash", 100) + new Currencies("Gold", 5);
        Assert.Equal("Cash: 150, Gold: 5", (a + new Currencies("Cash", 50)).ToString());
        // Subtracting all the Gold drops that entry altogether instead of printing "Gold: 0".
        Assert.Equal("Cash: 100", (a - new Currencies("Gold", 5)).ToString());
        Assert.Equal("Cash: 300, Gold: 15", (a * 3).ToString());
        // Against Cash 150, Gold 5 and XP 7, a lacks 150 - 100 = 50 Cash and all 7 XP. Gold is
        // covered, so it is left out.
        Assert.Equal("Cash: 50, XP: 7", a.MissingCurrencies(new Currencies("Cash", 150) + new Currencies("Gold", 5) + new Currencies("XP", 7)).ToString());
        // When nothing is missing, the result prints as "0".
        Assert.Equal("0", a.MissingCurrencies(new Currencies("Cash", 100)).ToString());
    }

    [Fact]
    public void FormatterFormatsInTheChosenLanguagesLocale()
    {
        // Worked values: 1234.56 rounded to 0 places is 1,235, 3725 s is 1:02:05, 245 s is 4:05,
        // and 93784 s is 26 h 3 min 4 s, shown as 1d 2h.
        Assert.Equal(new[] { "1,234.5", "1,235", "75%", "1:02:05", "4:05", "1d 2h" }, new[] { Formatter.GameCurrency(1234.5m), Formatter.GameCurrency(1234.56m, 0),
            Formatter.Percentage(0.75f), Formatter.FormatTimeLeft(3725), Formatter.FormatTimeLeft(245), Formatter.RemainingTimeShort(93784) });
        // Switches to the second language's locale, which groups with dots and uses a comma for
        // decimals. The finally block restores English so that later tests keep the English
        // format.
        Formatter.Reset(Language.All[1].LocaleIdentifier);
        try { Assert.Equal("1.234,5", Formatter.GameCurrency(1234.5m)); }
        finally { Formatter.Reset(Language.English.LocaleIdentifier); }
    }

    [Fact]
    public void StorageRoundTripThroughItsFilesKeepsTheTypes()
    {
        using var _ = new Play();
        var root = Storage.Get(StorageLifecycle.Player).Root;
        root["values"] = new Dictionary<string, object>
        {
            { "i", 1 }, { "l", 5000000000L }, { "b", true }, { "s", "text" }, { "m", 1.25m },
            { "list", new List<object> { 2, "x" } }, { "c", new Currencies("Gold", 3) },
        };
        Storage.SaveAll(false);
        Storage.Reset();
        var values = (Dictionary<string, object>)Storage.Get(StorageLifecycle.Player).Root["values"];
        // After the reload each value keeps its exact type, so the long stays long, the decimal
        // stays decimal and the int stays int.
        Assert.Equal(new object[] { 1, 5000000000L, true, "text", 1.25m }, new[] { values["i"], values["l"], values["b"], values["s"], values["m"] });
        Assert.Equal(new List<object> { 2, "x" }, values["list"]);
        Assert.Equal(3, ((Currencies)values["c"]).GetValue("Gold"));
    }

    class Recorder : MonoBehaviour
    {
        public readonly List<string> Calls = new List<string>();
        void OnDeserialize(Dictionary<string, object> values) => Calls.Add("OnDeserialize " + values.Count);
        void OnDeserialized() => Calls.Add("OnDeserialized");
        void OnSerialize(Dictionary<string, object> values) => values["n"] = 7;
    }

    [Fact]
    public void SerializingLoadsThenReportsLoadedAndSerializeStores()
    {
        using var _ = new Play();
        Recorder Make() { var go = new GameObject("recorder"); go.AddComponent<Serializing>(); return go.AddComponent<Recorder>(); }
        var first = Make();
        EngineRuntime.Step(0.1f);
        // The first recorder loads an empty dictionary (0 values) and is then told that loading is
        // done.
        Assert.Equal(new[] { "OnDeserialize 0", "OnDeserialized" }, first.Calls);
        first.GetComponent<Serializing>().Serialize();
        var second = Make();
        EngineRuntime.Step(0.1f);
        // The second object has the same name and components and loads the one value the first
        // stored, n = 7.
        Assert.Equal(new[] { "OnDeserialize 1", "OnDeserialized" }, second.Calls);
    }

    [Fact]
    public void PopupsWaitWhilePopupsMayOpenIsFalse()
    {
        using var play = new Play();
        var manager = play.Get<PopupManager>();
        play.Tap("HUDView", "OnSettingsClicked");
        // With settings open, PopupsMayOpen is false, so the request is queued rather than opened.
        Assert.False(manager.PopupsMayOpen);
        State opened = null;
        manager.RequestPopup<GenericPopupState>(state => opened = state);
        play.Player.Wait(1);
        Assert.Null(opened);
        play.Tap("SettingsPopupView", "OnCloseClicked");
        play.Player.Wait(1);
        // Once settings closes, the queued popup opens, and the callback's state is the popup
        // FSM's current state.
        Assert.Same(manager.fsm.CurrentState, opened);
    }
}
