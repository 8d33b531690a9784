/*
 * One row of a diagnostics display: a name, a status and information text, plus a brush colour
 * derived from the status.
 */
using System.Windows.Media;
using Plugin.AlroTra.App.Enums;

namespace Plugin.AlroTra.App.Models
{
    public class DiagnosticsItem
    {
        private readonly Color _red = Color.FromRgb(237, 88, 1);
        private readonly Color _green = Color.FromRgb(112, 185, 108);
        private readonly Color _yellow = Color.FromRgb(255, 168, 0);

        public string Name { get; set; }

        public DiagnosticsStatus Status { get; set; }

        public SolidColorBrush StatusColorBrush
        {
            get
            {
                // Success maps to green, Error to red, and any other status to yellow. A new brush
                // is created on every read.
                switch (Status)
                {
                    case DiagnosticsStatus.Success:
                        return new SolidColorBrush(_green);
                    case DiagnosticsStatus.Error:
                        return new SolidColorBrush(_red);
                    default:
                        return new SolidColorBrush(_yellow);
                }
            }
        }

        public string Information { get; set; }
    }
}
