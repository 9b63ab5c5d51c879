// Stands in for Xamarin.Essentials' MainThread: work is handed to the host's main-thread hook,
// or run inline when the host has set none.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get
            {
                var hook = DeviceState.IsMainThread;
                return hook == null || hook();
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var dispatcher = DeviceState.MainThreadDispatcher;
            // As on the phone, work already on the main thread runs at once.
            if (dispatcher == null || IsMainThreadWithHook())
                action();
            else
                dispatcher(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (DeviceState.MainThreadDispatcher == null || IsMainThreadWithHook())
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceState.MainThreadDispatcher(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (funcTask == null) throw new ArgumentNullException(nameof(funcTask));
            if (DeviceState.MainThreadDispatcher == null || IsMainThreadWithHook())
            {
                try
                {
                    return funcTask();
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceState.MainThreadDispatcher(async () =>
            {
                try
                {
                    await funcTask().ConfigureAwait(false);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        // Only when the host tells which thread is the main one can work already on it run inline.
        private static bool IsMainThreadWithHook()
        {
            var hook = DeviceState.IsMainThread;
            return hook != null && hook();
        }
    }
}
