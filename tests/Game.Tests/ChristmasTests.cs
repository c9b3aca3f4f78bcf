/*
 * Drives the Christmas timed event through the real scenes without moving the clock. SetActive
 * takes the first configured event, forces it in or out as the manager's active event, initializes
 * it and reloads through the loading screen. Items and Saved are properties read anew on every
 * access, so after any reload they reach the current collectable manager and its current stored
 * dictionary. Tests collect items, either by clicking dropped objects or by calling CollectedItem,
 * then check the counters, the saved entries and the popups. One test builds its own events to
 * check the date window and the choice between several events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ChristmasTests
    {
        // The process clock can't be moved in a test: the event is made active (or not) as TimedEventManager
        // selects it, and the game reloads through the loading screen, keeping the DontDestroyOnLoad manager.
        static TimedEvent SetActive(Play play, bool active)
        {
            // Reads the private _timedEvents array through Prefab.Get and uses index 0 as the
            // event under test, so every test here works on whichever event is configured first.
            var christmas = ((TimedEvent[])Prefab.Get(play.Get<TimedEventManager>(), "_timedEvents"))[0];
            // With active false the manager is left with no active event, and the reload that
            // follows shows the game with the event off.
            Select(play, active ? christmas : null);
            // Initialize runs even when the event was not selected, so an event switched off still
            // has its state set up when the scenes come back.
            christmas.Initialize();
            SceneManager.LoadScene("LoadingScreen");
            // One second of game time lets the loading screen finish before the caller looks at
            // the scene.
            play.Player.Wait(1);
            return christmas;
        }

        /// <summary>
        /// Sets ActiveEvent by reflection; no reload follows, so what is already on screen stays as
        /// it was.
        /// </summary>
        static void Select(Play play, TimedEvent timedEvent) =>
            typeof(TimedEventManager).GetProperty("ActiveEvent").SetValue(play.Get<TimedEventManager>(), timedEvent);

        static TimedEventCollectableItemManager Items => SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance;

        /// <summary>
        /// The cast and the key lookups throw if the collectable manager has not yet written its
        /// entry under Serializing in game storage.
        /// </summary>
        static Dictionary<string, object> Saved => (Dictionary<string, object>)Storage.Get(StorageLifecycle.Game)
            .GetDictionary("Serializing")["TimedEventCollectableItemManager"];

        static void Collect(int n)
        {
            // Stands in for clicking n dropped items; n of 0 does nothing.
            for (var i = 0; i < n; i++) Items.CollectedItem();
        }

        [Fact]
        public void SleighDropsItemsWhoseClicksFillTheProgressPopup()
        {
            using (var play = new Play())
            {
                SetActive(play, true);
                Assert.Contains("_timedEventButton: button christmas_button", play.Show());
                var clicked = new HashSet<GameObject>();
                // Polls every half second for up to 55 seconds of game time and stops once three
                // different items have been clicked. The clicked set keeps an item that stays
                // active from being counted twice.
                for (var t = 0f; t < 55 && clicked.Count < 3; t += 0.5f)
                {
                    play.Player.Wait(0.5f);
                    var item = EngineRuntime.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<TimedEventCollectableItem>() != null && !clicked.Contains(o));
                    if (item != null) { EngineRuntime.Click(item); clicked.Add(item); }
                }
                Assert.Equal(3, clicked.Count);
                Assert.Equal(3, Items.TotalCollected);
                // The stored count is already 3 without any SaveAll call, so each collection is
                // written into the storage dictionary as it happens.
                Assert.Equal(3, Saved["collectedEventItemsCount"]);
                play.Tap("HUDView", "OnProgressTimedEventClicked");
                var screen = play.Show();
                // 3 items of the 25 that the building needs (see the reward test: 3 + 22 opens its
                // button) give 3 / 25 = 0.12.
                Assert.Contains("_progressBar: bar 0.12", screen);
                Assert.Contains("_specialBuildingSprite: sprite christmas_tree", screen);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void WindowIsDec18ToDec31AndTheHighestPriorityActiveEventIsChosen()
        {
            var christmas = ScriptableObject.CreateInstance<ChristmasEvent>();
            var year = DateTime.Now.Year;
            // These four checks pin both edges: 23:59:59 on 17 December is out, midnight on 18
            // December is in, the last second of 31 December is in, and 1 January of the next year
            // is out.
            Assert.False(christmas.ActiveAtDateTime(new DateTime(year, 12, 17, 23, 59, 59)));
            Assert.True(christmas.ActiveAtDateTime(new DateTime(year, 12, 18)));
            Assert.True(christmas.ActiveAtDateTime(new DateTime(year, 12, 31, 23, 59, 59)));
            Assert.False(christmas.ActiveAtDateTime(new DateTime(year + 1, 1, 1)));

            EngineRuntime.Reset();
            try
            {
                // Priorities 1, 3, 5 and 3; the priority-5 event is inactive, so it is skipped
                // even though it ranks highest. Of the two active priority-3 events, the earlier
                // one at index 1 must win.
                var events = new[] { Dated(true, 1), Dated(true, 3), Dated(false, 5), Dated(true, 3) };
                var go = new GameObject("TimedEventManager");
                // The object stays inactive while _timedEvents is filled, because in Unity a
                // component added to an inactive object does not wake up until SetActive(true), so
                // the manager's start-up sees the array.
                go.SetActive(false);
                Prefab.Set(go.AddComponent<TimedEventManager>(), "_timedEvents", events.Cast<TimedEvent>().ToArray());
                go.SetActive(true);
                var manager = go.GetComponent<TimedEventManager>();
                Assert.Same(events[1], manager.ActiveEvent);
                Assert.True(manager.ActiveEvent.Initialized);
                Assert.True(manager.EventIsActiveAtThisMoment);
            }
            finally { EngineRuntime.Reset(); }
        }

        /// <summary>
        /// Swaps the calendar check for a plain flag, so a test can decide whether the event counts
        /// as active.
        /// </summary>
        class DatedEvent : ChristmasEvent
        {
            public bool Active;
            public override bool ActiveAtDateTime(DateTime date) => Active;
        }

        static DatedEvent Dated(bool active, int priority)
        {
            var e = ScriptableObject.CreateInstance<DatedEvent>();
            e.Active = active;
            Prefab.Set(e, "_priority", priority);
            // Gives each test event an empty _decorationOverrides array rather than leaving the
            // field unset.
            Prefab.Set(e, "_decorationOverrides", new CIGDecoration[0]);
            return e;
        }

        [Fact]
        public void RewardsUnlockShowTheExclamationAndPayOnceBuildingCountsAfterOk()
        {
            using (var play = new Play())
            {
                SetActive(play, true);
                var state = play.Get<CIGGameState>();
                var gold = state.Balance.GetValue("Gold");
                // The field holds a Component, so the cast is needed to reach the GameObject whose
                // activeSelf reports the exclamation.
                var exclamation = ((Component)Prefab.Get(play.Get<HUDView>(), "_timedEventExclamation")).gameObject;
                Collect(2);
                Assert.False(exclamation.activeSelf);
                Collect(1);
                // The exclamation first appears at the third item, which is where the first reward
                // unlocks.
                Assert.True(exclamation.activeSelf);
                var steps = Items.CurrencyCollectableRewards;
                // Collecting step 0 twice and step 1 while it is still locked pays only once,
                // giving gold + 5.
                steps[0].Collect();
                steps[0].Collect();
                steps[1].Collect();
                Assert.Equal(gold + 5, state.Balance.GetValue("Gold"));
                Assert.True(steps[0].Collected);
                Assert.False(steps[1].Collected);

                // 3 + 22 = 25 items unlock the building reward and its collect button.
                Collect(22);
                play.Tap("HUDView", "OnProgressTimedEventClicked");
                Assert.Contains("_collectSpecialBuildingButton: button collect", play.Show());
                play.Tap("TimedEventProgressPopupView", "OnCollectSpecialBuildingClicked");
                play.Player.Wait(1);
                // Cancelling the confirm leaves the building reward uncollected. Only OK, on the
                // second attempt, marks it collected and places the tile, and neither attempt
                // changes gold.
                play.Tap("HUDConfirmView", "OnCancelButtonClicked");
                Assert.False(Items.BuildingCollectableReward.Collected);
                Items.BuildingCollectableReward.Collect();
                play.Player.Wait(1);
                play.Tap("HUDConfirmView", "OnOKButtonClicked");
                Assert.True(Items.BuildingCollectableReward.Collected);
                Assert.Contains("tile christmas_tree", play.Show());
                Assert.Equal(gold + 5, state.Balance.GetValue("Gold"));
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void ProgressIsKeptAcrossStartsAndDroppedWhenExpiredOrTheEventIsOff()
        {
            using (var play = new Play())
            {
                SetActive(play, true);
                Collect(4);
                Items.CurrencyCollectableRewards[0].Collect();
                // A new start from the saved files (Play.Restart would boot outside the window and drop it).
                Storage.SaveAll(false);
                // Reset drops the in-memory storage, so the following SetActive loads progress
                // back from the files SaveAll just wrote.
                Storage.Reset();
                SetActive(play, true);
                Assert.Equal(4, Items.TotalCollected);
                Assert.True(Items.CurrencyCollectableRewards[0].Collected);

                // An expiration time one minute in the past (in ticks) makes the next reload wipe
                // both the count and the collected rewards.
                Saved["expirationDate"] = DateTime.Now.AddMinutes(-1).Ticks;
                SetActive(play, true);
                Assert.Equal(0, Items.TotalCollected);
                Assert.False(Items.CurrencyCollectableRewards[0].Collected);

                Collect(2);
                // With the event off, its saved dictionary is emptied, no _timedEvent widget is
                // shown, and after 50 seconds no moving object is active.
                SetActive(play, false);
                Assert.Empty(Saved);
                Assert.DoesNotContain("_timedEvent", play.Show());
                play.Player.Wait(50);
                Assert.DoesNotContain(EngineRuntime.AllObjects, o => o.GetComponent<TimedEventMovingObject>() != null && o.activeInHierarchy);
                SetActive(play, true);
                Assert.Equal(0, Items.TotalCollected);

                // Switched on again before the game reloads, the event saves the next item.
                var christmas = SetActive(play, false);
                // Selecting the event without reloading is enough for the next CollectedItem to
                // reach storage.
                Select(play, christmas);
                Collect(1);
                Assert.Equal(1, Saved["collectedEventItemsCount"]);
                Assert.Empty(EngineRuntime.Exceptions);
            }
        }

        [Fact]
        public void AnUnlockAfterTheHudIsDestroyedLeavesItsViewAlone()
        {
            using (var play = new Play())
            {
                SetActive(play, true);
                var exclamation = ((Component)Prefab.Get(play.Get<HUDView>(), "_timedEventExclamation")).gameObject;
                // HUDState's object is destroyed and then given a tenth of a second. When the
                // third item unlocks a reward afterwards, the exclamation stays off.
                UnityEngine.Object.Destroy(play.Get<HUDState>().gameObject);
                play.Player.Wait(0.1f);
                Collect(3);
                Assert.False(exclamation.activeSelf);
            }
        }
    }
}
