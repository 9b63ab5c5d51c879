// Stands in for Xamarin.Essentials' MainThread: work is handed to the host's main-thread hook,
// or run inline when the host has set none.
using System;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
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

        // Only when the host tells which thread is the main one can work already on it run inline.
        private static bool IsMainThreadWithHook()
        {
            var hook = DeviceState.IsMainThread;
            return hook != null && hook();
        }
    }
}
