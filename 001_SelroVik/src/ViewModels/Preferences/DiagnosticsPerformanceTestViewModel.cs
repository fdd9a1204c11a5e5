/*
 * Times a fixed list of API calls, one after another. RunTests awaits each PerformanceTest in list
 * order, so the timings never overlap; a failed call marks only its own test, because Run catches
 * its own exceptions and the loop continues. Each PerformanceTest wraps a delegate that returns a
 * task, measures it with a Stopwatch, and exposes running, finished and failed flags and a
 * formatted time for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using ZallaRa.Models;
using ZallaRa.Services;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Xamarin.Essentials;

namespace SelroVik.ViewModels.Preferences
{
    public class DiagnosticsPerformanceTestViewModel : ReactiveViewModel
    {
        public ReactiveCommand<Unit, Unit> RunTests { get; }

        /// <summary>
        /// The list order is the run order, which the numbered names mirror.
        /// </summary>
        public ObservableCollection<PerformanceTest> Tests { get; } = new ObservableCollection<PerformanceTest>()
        {
            new PerformanceTest("1. Heartbeat", () => IBSSAPIService.HeartBeat(App.LastAPICode)),
            new PerformanceTest("2. Auth", () => IBSSAPIService.Login(App.User.Token)),
            new PerformanceTest("3. Auth Rights", () => IBSSAPIService.GetAppRightsAsync(1)),
            new PerformanceTest("4. Supported Version", () => IBSSAPIService.CheckVersion(App.Version ?? "", DeviceInfo.Platform == DevicePlatform.iOS ? 0 : 1, 0)),
            new PerformanceTest("5. Nodes", IBSSAPIService.GetOrganisationTreeAsync),
            new PerformanceTest("6. All Spaces", () => IBSSAPIService.GetAllSpacesAsync(1)),
            new PerformanceTest("7. Todays Bookings", () => IBSSAPIService.GetAllWhatsNextItemsAsync(1)),
        };

        public DiagnosticsPerformanceTestViewModel() : base()
        {
            RunTests = ReactiveCommand.CreateFromTask(RunTestsImpl);
        }

        private async Task RunTestsImpl()
        {
            foreach (var test in Tests)
                await test.Run();
        }
    }

    public class PerformanceTest : ReactiveObject
    {
        private readonly Stopwatch _stopwatch;
        private readonly Func<Task> _testAction;
        private TimeSpan _time;

        public string TestName { get; }

        /// <summary>
        /// TimeText is computed from Time and has no backing field, so the setter raises its change
        /// by hand as well.
        /// </summary>
        public TimeSpan Time
        {
            get => _time;
            set
            {
                this.RaiseAndSetIfChanged(ref _time, value);
                this.RaisePropertyChanged(nameof(TimeText));
            }
        }
        /// <summary>
        /// Rounds to whole milliseconds, e.g. 1234.6 ms shows as "1235ms".
        /// </summary>
        public String TimeText => $"{Time.TotalMilliseconds:F0}ms";

        [Reactive] public bool IsRunning { get; private set; }
        [Reactive] public bool IsFinished { get; private set; }
        [Reactive] public bool IsFailed { get; private set; }

        public PerformanceTest(string name, Func<Task> testAction)
        {
            _stopwatch = new Stopwatch();
            _testAction = testAction;
            TestName = name;
        }

        public async Task Run()
        {
            try
            {
                // The flags are reset first so that a second run clears the result of the previous
                // one.
                IsFinished = false;
                IsFailed = false;
                IsRunning = true;
                _stopwatch.Start();
                var call = _testAction();
                await call;
                _stopwatch.Stop();
                // The API client answers a failed call instead of throwing: a response that isn't
                // successful (or Login's false) fails the check as an exception does.
                var answer = call.GetType().GetProperty("Result")?.GetValue(call);
                // && binds tighter than ||, so this reads as (unsuccessful response) or (result
                // equals false).
                if (answer is ResponseModel response && !response.IsSuccessful || answer is false)
                    throw new InvalidOperationException(TestName);
                // Time is set only on success, so a failed test keeps the time of its last
                // successful run. The stopwatch was stopped before the result check, so the check
                // is not counted.
                Time = _stopwatch.Elapsed;
                IsFinished = true;
            }
            catch(Exception)
            {
                IsFailed = true;
            }
            finally
            {
                IsRunning = false;
                // Reset stops and zeroes the stopwatch, including when the call threw before Stop;
                // without it the next Start would add onto the old elapsed time.
                _stopwatch.Reset();
            }

        }
    }
}
