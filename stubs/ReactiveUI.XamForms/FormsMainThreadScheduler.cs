// Stand-in for the main-thread scheduler that ReactiveUI's platform registrations set on a Xamarin.Forms device:
// RxApp.MainThreadScheduler runs its work on the Forms UI thread (Device.BeginInvokeOnMainThread / StartTimer).
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    internal sealed class FormsMainThreadScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new MultipleAssignmentDisposable();
            void Run()
            {
                if (!work.IsDisposed)
                    work.Disposable = action(this, state);
            }
            if (dueTime <= TimeSpan.Zero)
                Device.BeginInvokeOnMainThread(Run);
            else
                Device.StartTimer(dueTime, () => { Run(); return false; });
            return work;
        }
    }
}
