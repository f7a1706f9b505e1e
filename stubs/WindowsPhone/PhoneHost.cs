// Stand-in plumbing between the platform stand-in and the console phone that hosts it: message
// boxes, launched tasks, sounds and navigations go to the host; the host pumps the dispatcher.
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Threading;

namespace WindowsPhone
{
    public static class PhoneHost
    {
        // Shows a message box and returns the user's answer.
        public static Func<string, string, MessageBoxButton, MessageBoxResult> MessageBoxShown;

        // Tells the user what happened: navigations, launched tasks, sounds played.
        public static Action<string> Reported;

        public static string ClosedReason { get; private set; }

        public static bool IsClosed
        {
            get { return ClosedReason != null; }
        }

        // A new process: no queued work, settings read again from the store, the app running.
        public static void Reset()
        {
            Dispatcher.Current.Queue.Clear();
            IsolatedStorageSettings.Reload();
            ClosedReason = null;
        }

        // Carries out the queued work; an exception that escapes it goes to the app's handler,
        // and unhandled there closes the app.
        public static void Pump()
        {
            var queue = Dispatcher.Current.Queue;
            while (queue.Count > 0 && !IsClosed)
            {
                Run(queue.Dequeue());
            }
        }

        public static void Run(Action action)
        {
            if (IsClosed)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exception inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(inner))
                {
                    Close("unhandled " + inner.GetType().Name + ": " + inner.Message);
                }
            }
        }

        internal static MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button)
        {
            return MessageBoxShown == null ? MessageBoxResult.OK : MessageBoxShown(text, caption, button);
        }

        internal static void Launch(string request)
        {
            Report("launched: " + request);
        }

        internal static void Report(string text)
        {
            Reported?.Invoke(text);
        }

        internal static void Close(string reason)
        {
            ClosedReason = reason;
            Dispatcher.Current.Queue.Clear();
            Report("the app closed: " + reason);
        }
    }
}
