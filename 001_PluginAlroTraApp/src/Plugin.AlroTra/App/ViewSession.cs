using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Plugin.AlroTra.App
{
    /// <summary>
    ///     Shows the plug-in's windows modally, one at a time, on an STA thread of its own
    ///     (one dispatcher for every window, so that ReactiveUI's main thread scheduler stays the same).
    /// </summary>
    public sealed class ViewSession
    {
        private readonly object _lock = new object();
        private Dispatcher _dispatcher;
        private Window _window;

        /// <summary>
        ///     Creates the window and shows it; returns when it is closed.
        /// </summary>
        public void ShowView(Func<Window> createView)
        {
            GetDispatcher().Invoke(() =>
            {
                // The caller's window is kept so that a ShowView call made from inside a dialog
                // restores it when the inner dialog closes. ShowDialog runs a nested message loop
                // on this same thread, so calls like that can happen.
                var outer = _window;
                try
                {
                    _window = createView();
                    _window.ShowDialog();
                }
                finally
                {
                    _window = outer;
                }
            });
        }

        /// <summary>
        ///     Closes the window being shown, from any thread.
        /// </summary>
        public void Close()
        {
            // Reads the innermost window currently shown, from any thread. Nothing is closed when
            // no window is open.
            var window = _window;
            window?.Dispatcher.Invoke(window.Close);
        }

        private Dispatcher GetDispatcher()
        {
            lock (_lock)
            {
                if (_dispatcher != null)
                    return _dispatcher;

                using (var started = new ManualResetEventSlim())
                {
                    var thread = new Thread(() =>
                    {
                        // This is set before Set(), so once Wait() returns _dispatcher is never
                        // null.
                        _dispatcher = Dispatcher.CurrentDispatcher;
                        started.Set();
                        // Blocks for the life of the process. IsBackground lets the process exit
                        // while this loop still runs.
                        Dispatcher.Run();
                    }) { IsBackground = true, Name = "AlroTra views" };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    started.Wait();
                }

                return _dispatcher;
            }
        }
    }
}
