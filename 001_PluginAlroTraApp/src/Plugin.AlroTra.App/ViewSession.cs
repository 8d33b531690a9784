using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Plugin.AlroTra.App
{
    /// <summary>
    ///     Shows one plug-in window at a time, modally, on an STA thread of its own.
    /// </summary>
    public sealed class ViewSession
    {
        private Window _window;

        /// <summary>
        ///     Creates the window and shows it; returns when it is closed.
        /// </summary>
        public void ShowView(Func<Window> createView)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    _window = createView();
                    _window.ShowDialog();
                }
                catch (Exception exception)
                {
                    error = ExceptionDispatchInfo.Capture(exception);
                }
                finally
                {
                    _window = null;
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            error?.Throw();
        }

        /// <summary>
        ///     Closes the window being shown, from any thread.
        /// </summary>
        public void Close()
        {
            var window = _window;
            window?.Dispatcher.Invoke(window.Close);
        }
    }
}
