/*
 * Minimizes the given window while the permission popup is shown and maximizes it again in
 * finally, even when the popup throws.
 */
using System.Windows;
using IViewManager = Resto.Front.Api.UI.IViewManager;

namespace Plugin.AlroTra.App.Extensions
{
    public static class ViewManagerExtensions
    {
        public static bool ShowCheckPermissionPopup(this IViewManager viewManager, Window view)
        {
            try
            {
                view.Dispatcher.Invoke(() => view.WindowState = WindowState.Minimized);

                // Succeeds when the popup returns a non-null result.
                return viewManager.ShowCheckPermissionPopup("B_ADM", true) != null;
            }
            finally
            {
                view.Dispatcher.Invoke(() => view.WindowState = WindowState.Maximized);
            }
        }
    }
}
