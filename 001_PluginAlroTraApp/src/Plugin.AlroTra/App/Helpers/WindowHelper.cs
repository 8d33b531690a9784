/*
 * Positions WPF windows on a Windows Forms screen. Screen bounds are in device pixels, while
 * Window Top, Left, Width and Height are in WPF units, so PixelsToPoints and PointsToPixels
 * convert between the two. Both conversions scale by the ratio of the primary screen's work area
 * as seen by each system.
 */
using System.Windows;

namespace Plugin.AlroTra.App.Helpers
{
    public static class WindowHelper
    {
        public enum Direction
        {
            Y,
            X
        }

        public static void CenterWindow(Window window, System.Windows.Forms.Screen screen = null)
        {
            if (screen == null)
                screen = System.Windows.Forms.Screen.PrimaryScreen;

            int iMonitorW = screen.Bounds.Width;
            int iMonitorH = screen.Bounds.Height;
            int iMonitorT = screen.Bounds.Top;
            int iMonitorL = screen.Bounds.Left;
            // Worked example at a 1.25 pixel-per-unit ratio: a window 800 units wide is 1000 px.
            // On a 1920 px monitor at left 0 that gives (1920 - 1000) / 2 = 460 px, which becomes
            // Left = 368 units.
            window.Top = PixelsToPoints((int) (iMonitorT + (iMonitorH - PointsToPixels(window.Height, Direction.Y)) / 2), Direction.Y);
            window.Left = PixelsToPoints((int) (iMonitorL + (iMonitorW - PointsToPixels(window.Width, Direction.X)) / 2),
                Direction.X);
        }

        public static void LeftWindow(Window window, System.Windows.Forms.Screen screen = null)
        {
            if (screen == null)
                screen = System.Windows.Forms.Screen.PrimaryScreen;

            int iMonitorW = screen.Bounds.Width;
            int iMonitorH = screen.Bounds.Height;
            // Fills the left half of the screen. The origin comes from the working area, but the
            // height and half-width come from the full bounds, so the size ignores any area the
            // working area excludes.
            window.Top =
                PixelsToPoints(screen.WorkingArea.Location.Y, Direction.Y);
            window.Left =
                PixelsToPoints(screen.WorkingArea.Location.X, Direction.X);
            window.Height = PixelsToPoints(iMonitorH, Direction.Y);
            window.Width = PixelsToPoints(iMonitorW / 2, Direction.X);
        }

        public static double PixelsToPoints(int pixels, Direction direction)
        {
            // The scale always comes from the primary screen, whichever screen is being
            // positioned.
            return direction == Direction.X
                ? (pixels * SystemParameters.WorkArea.Width / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width)
                : (pixels * SystemParameters.WorkArea.Height / System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
        }

        public static double PointsToPixels(double wpfPoints, Direction direction)
        {
            return direction == Direction.X
                ? wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / SystemParameters.WorkArea.Width
                : wpfPoints * System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / SystemParameters.WorkArea.Height;
        }
    }
}
