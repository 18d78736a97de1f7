/*
 * Checks a running game's panels and several parts used on their own: the Executer and its
 * processes, the BioCell lifetime of organisms, finite-time value processes, small scene
 * components and the studio name lists. Tests without a TestGame step time themselves, through
 * Executer.Tick or Engine.Step and Engine.Run, so the order of logged events is exact. An Organism
 * test double writes each lifecycle call to a shared list, which is what the cell tests compare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Panels, processes and living cells, and the small components.</summary>
    public class ComponentTests
    {
        [Fact]
        public void PanelsFollowTheGame()
        {
            // UIHidder.hidden is static and may be left set by an earlier test, so it is cleared
            // before the game starts.
            UIHidder.hidden.Value = false;
            using var t = TestGame.AfterTutorial();
            Purchaser.instance.ApplyPurchase("HARD_PACK1", "");
            Assert.Equal("500", t.Game.Installer.HardCurrency.text);
            var panel = t.Game.Installer.BottomPanel;
            Color Tab(GameObject tab) => tab.GetComponent<Image>().color;
            t.Player.Wait(4);
            t.Player.Click("fb");
            // The abacus opens the building menu: its tab turns white and the case tab gray until
            // the menu closes.
            t.Player.Click("abacus");
            Assert.Equal(("Building", Color.white, Color.gray), (panel.Botname, Tab(panel.bottomAbacus), Tab(panel.bottomCase)));
            t.Player.Click("closeMenu");
            Assert.Equal(("MainScreen", Color.white), (panel.Botname, Tab(panel.bottomCase)));

            // A long quick combo reaches x3 and hides the UI: the panel slides off until the combo ends.
            for (int i = 0; i < 45; i++) t.Player.Swipe();
            // After 45 quick swipes the UI is hidden and the panel has slid to -240; two seconds
            // without swipes end the combo and bring it back to 0.
            Assert.Equal((true, -240f), (UIHidder.hidden.Value, ((RectTransform)panel.transform).anchoredPosition.y));
            t.Player.Wait(2);
            Assert.Equal((false, 0f), (UIHidder.hidden.Value, ((RectTransform)panel.transform).anchoredPosition.y));

            // The friend list is stacked, and again once a refill has replaced its entries.
            t.Game.VkConnector.Login();
            var list = t.Game.WindowManager.GetWindow<InviteFriendsWindow>().content;
            // The second pass checks that a refill, which replaces the entries, lays them out
            // again rather than below the old ones.
            for (int refill = 0; refill < 2; refill++)
            {
                t.Game.Installer.BarygaVkController.InviteFriends();
                t.Player.Frames(2);
                // Twelve entries, 50 apart, from 0 down to -550.
                Assert.Equal(Enumerable.Range(0, 12).Select(i => i * -50f), list.Cast<Transform>().Select(e => e.localPosition.y));
            }
        }

        /// <summary>
        /// Logs every lifecycle call under its name; ToSleep also fires the once-only stream, which
        /// is what disposes anything handed to DisposeWhenAsleep.
        /// </summary>
        class Organism : IOrganism
        {
            readonly string name;
            readonly List<string> log;
            readonly OnceEmptyStream asleep = new OnceEmptyStream();
            public Organism(string name, List<string> log) => (this.name, this.log) = (name, log);
            public void Setup(IOrganism c, IRoot r) => log.Add(name + " setup");
            public void WakeUp() => log.Add(name + " wake");
            public void Spread() => log.Add(name + " spread");
            public void ToSleep()
            {
                log.Add(name + " sleep");
                asleep.Send();
            }
            public IOnceEmptyStream fellAsleep => asleep;
            public void DisposeWhenAsleep(IDisposable d) => asleep.Listen(d.Dispose, Priority.Normal);
        }

        class Root : IRoot { }

        /// <summary>
        /// Sets up, wakes and spreads a cell holding "first", with an empty cell and a bare root as
        /// its surroundings, so tests begin with a live cell.
        /// </summary>
        static BioCell<Organism> LiveCell(List<string> log)
        {
            var cell = new BioCell<Organism>(new Organism("first", log));
            cell.Setup(new BioCell<Organism>(), new Root());
            cell.WakeUp();
            cell.Spread();
            return cell;
        }

        [Fact]
        public void ProcessesRunTogetherUntilTheyOrTheirOwnerEnd()
        {
            var log = new List<string>();
            var cell = LiveCell(log);
            var executer = new Executer();
            // The delayed action is due at 1.25 s, which falls between the lerp's middle and end.
            var delayed = executer.Delay(() => log.Add("delayed"), 1.25f);
            IEnumerator Script()
            {
                yield return new BattleWait(0.5f);
                yield return new ChronoLerp(1, 0, 10, v => log.Add("lerp " + v));
                yield return delayed.Wait();
                log.Add("after delay");
                yield return new BattleWait(100);
            }
            // The script is tied to the cell, so it ends when the cell sleeps even though its last
            // wait is 100 s.
            var script = executer.Execute(Script(), cell);
            log.Clear();
            // Four ticks of 0.5 s: the first wait ends, the lerp from 0 to 10 over 1 s logs 0, 5
            // and 10, the delay fires before the last value, and the script then goes on past its
            // wait for the delay.
            for (int i = 0; i < 4; i++) executer.Tick(0.5f);
            Assert.Equal(new[] { "lerp 0", "lerp 5", "delayed", "lerp 10", "after delay" }, log);
            Assert.True(delayed.finished && !script.finished);
            // Putting the owner to sleep ends the script on the next tick and leaves the executer
            // empty.
            cell.ToSleep();
            executer.Tick(0.5f);
            Assert.True(script.finished && executer.empty);
        }

        /// <summary>A process that ends itself, through its executer, on its first tick.</summary>
        class SelfEnding : IProcess
        {
            public Executer executer;
            public bool finished { get; private set; }
            /// <summary>
            /// Terminates itself from inside a tick, so the executer must cope with its list
            /// changing during the pass; it logs nothing.
            /// </summary>
            public void Tick(float dt) => executer.Terminate(this);
            public void Dispose() => finished = true;
        }

        [Fact]
        public void ExecuterTicksInOrderAndDisposesWhatEnds()
        {
            var log = new List<string>();
            var executer = new Executer();
            // The finally block logs when the iterator is disposed, whether it ran out or was
            // stopped.
            IEnumerator Steps(string name, int count)
            {
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        log.Add(name);
                        yield return null;
                    }
                }
                finally { log.Add(name + " disposed"); }
            }
            executer.Execute(new SelfEnding { executer = executer });
            executer.Execute(Steps("a", 1), null, () => log.Add("first action"));
            var stopped = executer.Execute(Steps("stopped", 5), null);
            executer.Execute(new Pulse(10, 1, 1, 1, v => log.Add("pulse " + v)));
            executer.Execute(Steps("b", 5), null, () => log.Add("last action"));
            executer.Tick(0.1f);
            executer.Tick(0.1f);
            // Stop disposes at once: "stopped disposed" comes right after the second tick's lines
            // and before the third tick's.
            stopped.Stop();
            Assert.True(stopped.finished);
            executer.Tick(0.1f);
            executer.Dispose();
            executer.Dispose();
            // Trace: the first tick runs a, stopped, pulse and b, then disposes the finished a;
            // the second and third tick run the rest; the first Dispose disposes the pulse
            // (logging 0) and b, then runs b's action, and the second Dispose adds nothing.
            Assert.Equal(new[] { "a", "stopped", "pulse 1", "b", "a disposed", "stopped", "pulse 1", "b", "stopped disposed",
                "pulse 1", "b", "pulse 0", "b disposed", "last action" }, log);
            Assert.True(executer.empty);
        }

        [Fact]
        public void FiniteTimeProcsSeeTheShareOfTheirTimeThatHasPassed()
        {
            var values = new List<float>();
            var lerp = new ChronoLerp(2, 10, 20, values.Add);
            // Each value is the start plus the share of time passed: 0.5 of 2 s gives 12.5, 1 s
            // gives 15, and overshooting to 6 s stops at 20 and finishes.
            lerp.Tick(0.5f);
            lerp.Tick(0.5f);
            Assert.False(lerp.finished);
            lerp.Tick(5);
            Assert.True(lerp.finished);
            // In 0.125 s steps the pulse logs 3, 4, 3, 2, going from 2 up to 4 and back within 0.5
            // s.
            var pulse = new Pulse(1, 2, 4, 0.5f, values.Add);
            for (int i = 0; i < 4; i++) pulse.Tick(0.125f);
            var elastic = new Elastic(new ChronoLerp(1, 0, 100, values.Add));
            // Wrapped in Elastic, the lerp to 100 logs 125 after 0.1 s, beyond its end, and
            // settles on 100 at 1 s.
            elastic.Tick(0.1f);
            elastic.Tick(0.9f);
            Assert.True(elastic.finished);
            Assert.Equal(new[] { 12.5f, 15, 20, 3, 4, 3, 2, 125, 100 }, values.Select(v => MathF.Round(v, 1)));
        }

        [Fact]
        public void BioCellHandsItsStateToLaterValues()
        {
            var log = new List<string>();
            var cell = LiveCell(log);
            var second = new Organism("second", log);
            // Giving the cell a new value sends the old one to sleep before the new one is set up,
            // woken and spread.
            cell.value = second;
            Assert.Equal(new[] { "first setup", "first wake", "first spread", "first sleep", "second setup", "second wake", "second spread" }, log);
            Assert.True(cell.isAlive);

            // A value that falls asleep by itself leaves the cell, taking what the cell collected.
            var (withValue, withoutValue) = (new MemoryStream(), new MemoryStream());
            // A stream collected while the cell has a value stays open until that value falls
            // asleep.
            cell.Collect(withValue);
            Assert.True(withValue.CanRead);
            second.ToSleep();
            Assert.Null(cell.value);
            // With no value, a collected stream is closed at once.
            cell.Collect(withoutValue);
            Assert.False(withValue.CanRead || withoutValue.CanRead);

            var asleep = false;
            cell.fellAsleep.Listen(() => asleep = true, Priority.Normal);
            cell.value = new Organism("third", log);
            log.Clear();
            cell.ToSleep();
            Assert.True(asleep && !cell.isAlive);
            // The cell is asleep, so its new value is only set up, not woken or spread.
            cell.value = new Organism("fourth", log);
            Assert.Equal(new[] { "third sleep", "third sleep", "fourth setup" }, log);
            Assert.DoesNotContain(Debug.lines, l => l.Contains("error"));
        }

        /// <summary>
        /// A MonoSingleton subclass, so the test can check that Instance returns the component
        /// placed in the scene.
        /// </summary>
        public class Tracker : FlurryAnalytics.MonoSingleton<Tracker> { }

        [Fact]
        public void SmallComponentsDoTheirPart()
        {
            Engine.Reset();
            var entry = new GameObject("entry", typeof(MenuEntry)).GetComponent<MenuEntry>();
            TextMesh Text(string name, Component parent) => new GameObject(name, typeof(TextMesh)) { transform = { parent = parent.transform } }.GetComponent<TextMesh>();
            // The third text sits under "button", where SetButtonPrice looks for its entryStatus,
            // not under the entry itself.
            var texts = new[] { Text("entryName", entry), Text("entryStatus", entry), Text("entryStatus", Text("button", entry)) };
            entry.SetEntryName("Bank");
            entry.SetEntryStatus("Level 2");
            entry.SetButtonPrice("$100");
            Assert.Equal(new[] { "Bank", "Level 2", "$100" }, texts.Select(t => t.text));

            var bar = new GameObject("bar", typeof(SafeBar)).GetComponent<SafeBar>();
            bar.fillerSample = Engine.Prefab("filler", typeof(SpriteRenderer));
            // At half fill the bar has nine fillers and the ninth is at half alpha; at zero even
            // the first is clear.
            bar.SetRatio(0.5f);
            Assert.Equal((9, 0.5f), (bar.transform.childCount, bar.transform.GetChild(8).GetComponent<SpriteRenderer>().color.a));
            bar.SetRatio(0);
            Assert.Equal(0, bar.transform.GetChild(0).GetComponent<SpriteRenderer>().color.a);

            var cube = new GameObject("cube").transform;
            new GameObject("sequences", typeof(Sequences)).GetComponent<Sequences>().target = cube;
            var basics = new GameObject("basics", typeof(Basics)).GetComponent<Basics>();
            (basics.cubeA, basics.cubeB) = (new GameObject("A").transform, new GameObject("B").transform);
            var pop = UnityEngine.Object.Instantiate(Engine.Prefab("x2", typeof(PopMult))).GetComponent<PopMult>();
            pop.Init();
            // One step starts the new components; a further second moves the cube to (3, 2, 0),
            // both cubes to (-2, 2, 0) and raises the pop to about 2.
            Engine.Step();
            Engine.Run(1);
            var up = new Vector3(-2, 2, 0);
            Assert.Equal((new Vector3(3, 2, 0), up, up), (cube.position, basics.cubeA.position, basics.cubeB.position));
            Assert.InRange(pop.transform.position.y, 1.5f, 2.5f);
            // Eight more seconds bring the cube back to the origin at unit scale and destroy the
            // pop, which then tests false.
            Engine.Run(8);
            Assert.Equal((Vector3.zero, Vector3.one), (cube.position, cube.localScale));
            Assert.False(pop);

            var placed = new GameObject("tracker", typeof(Tracker)).GetComponent<Tracker>();
            Assert.Same(placed, Tracker.Instance);
            SponsorPay.SPUtils.printWarningMessage();
            // The warning names the method that called it, here the test itself.
            Assert.Equal("WARNING: the \"SmallComponentsDoTheirPart\" method does not do anything", Debug.lines.Last());
            Assert.Equal("Index:2 Value:bill / OldIndex:1 NewIndex:3 Value:7 / Index:0 OldValue:a NewValue:b",
                $"{new CollectionRemoveEvent<string>(2, "bill")} / {new CollectionMoveEvent<int>(1, 3, 7)} / {new CollectionReplaceEvent<string>(0, "a", "b")}");
        }

        [Fact]
        public void StudioNamesStayDistinct()
        {
            var games = new List<GameAnalyticsSDK.Game> { new GameAnalyticsSDK.Game("Run"), new GameAnalyticsSDK.Game("Run") };
            var studios = new List<Studio> { new Studio("Acme", "1", games), new Studio("Acme", "2", null) };
            // A repeated name gets a trailing space so the lists stay distinct; "-" leads unless
            // false is passed, and a null list gives only "-".
            Assert.Equal(new[] { "-", "Acme", "Acme " }, Studio.GetStudioNames(studios));
            Assert.Equal(new[] { "Acme", "Acme " }, Studio.GetStudioNames(studios, false));
            Assert.Equal(new[] { "-" }, Studio.GetStudioNames(null));
            Assert.Equal(new[] { "-", "Run", "Run " }, Studio.GetGameNames(0, studios));
            // The second studio has no game list, so its games show only "-".
            Assert.Equal(new[] { "-" }, Studio.GetGameNames(1, studios));
        }
    }
}
