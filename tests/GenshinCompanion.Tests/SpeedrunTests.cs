/*
 * Checks the speedrun page's split timing, undo, pause, out-of-order step toggling and the prompt
 * on leaving, using a clock the test moves by hand. Start boots a TestApp whose setup marks the
 * navigation tutorial as shown and registers the test's ManualClock as the TimeProvider, so every
 * time the view model reads comes from _clock.Now. Open imports the backend's overworld map data,
 * selects the run for a category and returns its SpeedrunViewModel. Tests then drive the run
 * through screen taps or its commands and compare the formatted step times.
 */
using System;
using System.Linq;
using GenshinCompanion.Core;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using MvvmCross;
using Newtonsoft.Json;
using Xunit;

namespace GenshinCompanion.Tests
{
    public class SpeedrunTests
    {
        /// <summary>The run's clock, moved on by hand in hundredths of a second.</summary>
        private sealed class ManualClock : TimeProvider
        {
            /// <summary>
            /// Raw tick count. With a TimestampFrequency of 100, each unit is a hundredth of a
            /// second, so adding 500 moves the run five seconds.
            /// </summary>
            public long Now;
            public override long GetTimestamp() => Now;
            public override long TimestampFrequency => 100;
        }

        /// <summary>
        /// xUnit creates a new SpeedrunTests for each test, so each clock starts at zero and the
        /// singleton registered in Start belongs to that test alone.
        /// </summary>
        private readonly ManualClock _clock = new ManualClock();

        /// <summary>
        /// The setup action runs on every boot of this app. It keeps the tutorial off screen and
        /// makes the view model time itself with _clock instead of a real clock.
        /// </summary>
        private TestApp Start()
        {
            var app = new TestApp(_ =>
            {
                TestApp.Resolve<IAppSettings>().AndroidNavigationTutorialShown = true;
                Mvx.IoCProvider.RegisterSingleton<TimeProvider>(_clock);
            });
            app.Do("answer OK"); // the map, shown first, says that no map data is downloaded
            return app;
        }

        /// <summary>Downloads the overworld map data, opens the page from the menu and selects the category's run.</summary>
        private static SpeedrunViewModel Open(TestApp app, string category)
        {
            TestApp.Resolve<IMapDataService>().Import(new[] { JsonConvert.DeserializeObject<MapData>(app.Get("api/mapdata/overworld")) });
            app.Do("menu");
            app.Do("tap " + app.NumberOf("Speedrun"));
            app.Do("pick " + app.NumberOf("[picker") + " " + category);
            app.Do("tap " + app.NumberOf("[Select run]"));
            // Takes the view model of the page now active, so tests can call its commands and read
            // its steps directly.
            return FormsApp.GetCurrentActiveViewModel<SpeedrunViewModel>();
        }

        private static string Tap(TestApp app, string button) => app.Do("tap " + app.NumberOf("[" + button + "]"));

        /// <summary>Pauses the run, so its clock's timer ends before the next test boots.</summary>
        private static void StopTicks(SpeedrunViewModel vm) => vm.PlayPauseCommand.Execute();

        /// <summary>
        /// One entry per step in order: null for a step not done, otherwise text such as
        /// 00:00:07.50.
        /// </summary>
        private static string[] Times(SpeedrunViewModel vm) => vm.Steps.Select(s => s.Time).ToArray();

        /// <summary>
        /// Waits of 500, 250, 125 and then 100 hundredths give split times of 5.00, 7.50, 8.75 and
        /// 9.75 seconds. Each split is the total since the start, not the gap since the previous
        /// step.
        /// </summary>
        [Fact]
        public void ARunMarksTheStepsInOrderWithSplitTimesUntilFinalizedAndStartsOverOnReset()
        {
            using (var app = Start())
            {
                var vm = Open(app, "Anemoculus");
                var scrolled = new System.Collections.Generic.List<string>();
                vm.ScrollToStep += (s, step) => scrolled.Add(step.Step.Name);
                Assert.Contains("Statue of The Seven", Tap(app, "Start run"));
                foreach (var wait in new[] { 500, 250, 125 })
                {
                    _clock.Now += wait;
                    Tap(app, "Next step");
                }
                _clock.Now += 100;
                var screen = Tap(app, "Finalize");
                Assert.Equal(new[] { "00:00:05.00", "00:00:07.50", "00:00:08.75", "00:00:09.75" }, Times(vm));
                Assert.Contains("00:00:07.50", screen);
                Assert.Contains("[Reset run]", screen);
                // A step name arrives on Start run and on each Next step. Finalize adds none, so
                // four names arrive in step order.
                Assert.Equal(new[] { "Teleport Waypoint", "Anemoculus 1", "Anemoculus 2", "Statue of The Seven" }, scrolled);

                // Finalize stops the clock, so ten more seconds leave the total at 9.75.
                _clock.Now += 1000;
                Assert.Equal("00:00:09.75", vm.TotalTime);
                Assert.Contains("00:00:00.00", Tap(app, "Reset run"));
                Assert.Contains("[Start run]", app.Screen.Render());
                Assert.All(vm.Steps, s => Assert.Null(s.Time));
            }
        }

        /// <summary>
        /// Undo at 2.00 s takes back the second split only, keeps the first split of 1.00 s and
        /// makes step 1 current again.
        /// </summary>
        [Fact]
        public void UndoTakesBackTheLastStepDoneAndReopensAFinishedRun()
        {
            using (var app = Start())
            {
                var vm = Open(app, "Anemoculus");
                Assert.Contains("[Undo] (disabled)", Tap(app, "Start run"));
                _clock.Now += 100;
                vm.NextStepCommand.Execute();
                _clock.Now += 100;
                vm.NextStepCommand.Execute();
                vm.UndoCommand.Execute();
                Assert.Equal(new[] { "00:00:01.00", null, null, null }, Times(vm));
                Assert.True(vm.Steps[1].IsCurrent);

                _clock.Now += 100;
                vm.NextStepCommand.Execute();
                vm.NextStepCommand.Execute();
                vm.NextStepCommand.Execute();
                // The three Next steps from step 1 complete the last step, so the run stops going.
                // The Undo after them reopens it with Finalize as the next action.
                Assert.False(vm.RunIsGoing);
                vm.UndoCommand.Execute();
                Assert.Equal("Finalize", vm.NextStepText);
                // The run was reopened at 3.00 s. One more second gives a total of 4.00, so the
                // clock counts again after the reopening undo.
                _clock.Now += 100;
                Assert.Equal("00:00:04.00", vm.TotalTime);

                vm.UndoCommand.Execute();
                vm.UndoCommand.Execute();
                // Steps 0 to 2 are done before these undos. Undo stays enabled while any step is
                // done and turns disabled once none is.
                Assert.DoesNotContain("[Undo] (disabled)", app.Screen.Render());
                vm.UndoCommand.Execute();
                Assert.Contains("[Undo] (disabled)", app.Screen.Render());
                Assert.True(vm.Steps[0].IsCurrent);
                StopTicks(vm);
            }
        }

        [Fact]
        public void APausedClockStandsStillAndCountsOnWhenContinued()
        {
            using (var app = Start())
            {
                var vm = Open(app, "Anemoculus");
                vm.PlayPauseCommand.Execute();
                Assert.Equal("Pause", vm.PlayPauseText);
                Tap(app, "Start run");
                _clock.Now += 300;
                Assert.Contains("[Continue]", Tap(app, "Pause"));
                // Ten seconds pass while paused and are not counted.
                _clock.Now += 1000;
                Assert.Equal("00:00:03.00", vm.TotalTime);
                // A step marked while paused takes the frozen total of 3.00 as its split.
                vm.NextStepCommand.Execute();
                Assert.Equal("00:00:03.00", vm.Steps[0].Time);

                Tap(app, "Continue");
                // Continue resumes from 3.00, so 50 hundredths later the total reads 3.50.
                _clock.Now += 50;
                Assert.Equal("00:00:03.50", vm.TotalTime);
                StopTicks(vm);
            }
        }

        [Fact]
        public void TogglingMarksAnOpenStepDoneAndADoneStepOpenOnceTheRunStarted()
        {
            using (var app = Start())
            {
                var vm = Open(app, "Anemoculus");
                // Before the run starts, toggling leaves the step without a time.
                vm.ToggleStepStateCommand.Execute(vm.Steps[2]);
                Assert.Null(vm.Steps[2].Time);

                Tap(app, "Start run");
                _clock.Now += 100;
                // Taps the screen line just above the one naming Anemoculus 2. The asserts below
                // show that this toggles Steps[2], out of order, at 1.00 s.
                app.Do("tap " + (int.Parse(app.NumberOf("Anemoculus 2")) - 1));
                Assert.Equal(new[] { null, null, "00:00:01.00", null }, Times(vm));
                Assert.True(vm.Steps[0].IsCurrent);
                // A step done out of order is shown at half opacity and does not move the current
                // step away from step 0.
                Assert.Equal(0.5, vm.Steps[2].Opacity);
                vm.ToggleStepStateCommand.Execute(vm.Steps[2]);
                Assert.Null(vm.Steps[2].Time);

                // Toggling marks steps done in any order. With three of the four done the next
                // action is Finalize, and with all four done it is Reset run.
                vm.ToggleStepStateCommand.Execute(vm.Steps[3]);
                vm.ToggleStepStateCommand.Execute(vm.Steps[0]);
                vm.ToggleStepStateCommand.Execute(vm.Steps[2]);
                Assert.Equal("Finalize", vm.NextStepText);
                vm.ToggleStepStateCommand.Execute(vm.Steps[1]);
                Assert.Equal("Reset run", vm.NextStepText);

                // Reopening a step of a finished run makes it current and sets the run going
                // again.
                vm.ToggleStepStateCommand.Execute(vm.Steps[0]);
                Assert.True(vm.Steps[0].IsCurrent);
                Assert.True(vm.RunIsGoing);
                // Undo takes back the step marked most recently, Steps[1], not the one placed last
                // in the list.
                vm.UndoCommand.Execute();
                Assert.Null(vm.Steps[1].Time);
                StopTicks(vm);
            }
        }

        /// <summary>
        /// Both the menu and back ask before leaving a running run. No keeps the page and the run
        /// going, while Yes resets the run.
        /// </summary>
        [Fact]
        public void LeavingARunGoingAsksFirstAndALeftRunIsReset()
        {
            using (var app = Start())
            {
                var vm = Open(app, "Common Chest");
                Tap(app, "Start run");
                app.Do("menu");
                Assert.Contains("open another page?", app.Do("tap " + app.NumberOf("Information")));
                app.Do("answer No");
                Assert.Contains("== Speedrun ==", app.Do("menu"));

                Assert.Contains("Do you really want to leave it?", app.Do("back"));
                app.Do("answer No");
                Assert.True(vm.RunIsGoing);
                app.Do("back");
                Assert.Contains("[Start run]", app.Do("answer Yes"));
                Assert.False(vm.RunIsGoing);

                app.Do("menu");
                // Once the run has been reset, a page change goes through without asking.
                Assert.Contains("== Information ==", app.Do("tap " + app.NumberOf("Information")));
            }
        }
    }
}
