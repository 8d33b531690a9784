/*
 * Turns a fast burst of key presses on a WPF window into one scanned code string. Each KeyDown
 * translates the key, appends it to a buffer, records the time and starts a timer if it is not
 * already running. The timer ticks every 300 ms on a worker thread and hands off to the window's
 * dispatcher. Once 300 ms have passed without a key, the buffer goes to the callback. The buffer
 * is cleared after every finished burst, whether or not it was delivered, and Dispose stops the
 * timer.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.Helpers;

public sealed class WindowBarcodeScanner : IDisposable
{
    /// <summary>
    /// The quiet gap that ends a scan. It is also the timer interval, so delivery happens roughly
    /// 300 to 600 ms after the last key.
    /// </summary>
    private readonly TimeSpan _delay = TimeSpan.FromMilliseconds(300);
    private readonly Action<string> _processBarcode;
    private readonly Timer _processBarcodeTimer;
    /// <summary>
    /// Time of the most recent KeyDown. It comes from DateTime.Now so it can be compared with the
    /// timer's SignalTime, which is also local time.
    /// </summary>
    private DateTime _lastKeystroke = DateTime.MinValue;
    /// <summary>
    /// Characters collected since the last delivery. It starts as null; string concatenation treats
    /// null as empty and IsNullOrWhiteSpace treats it as blank.
    /// </summary>
    private string _barcode;

    /// <summary>
    /// Subscribes to KeyDown at once, so keys start collecting as soon as the scanner exists. The
    /// timer is created stopped and is first started by a key press.
    /// </summary>
    public WindowBarcodeScanner(Window view, Action<string> processBarcode)
    {
        view.KeyDown += View_KeyDown;
        _processBarcode = processBarcode;
        _processBarcodeTimer = new Timer(_delay.TotalMilliseconds);
        // Elapsed fires on a thread-pool thread. Invoke runs the handler synchronously on the
        // window's UI thread, so the buffer and the timestamp are only touched from that thread.
        _processBarcodeTimer.Elapsed += (sender, e) => view.Dispatcher.Invoke(() => Elapsed(sender, e));
    }

    /// <summary>
    /// Runs on every tick. If a key arrived within the last 300 ms, the tick does nothing and the
    /// timer keeps running. Otherwise the timer is stopped and the buffer is processed.
    /// </summary>
    private void Elapsed(object sender, ElapsedEventArgs e)
    {
        // Example: last key at 10:00:00.100 and a tick at 10:00:00.350 gives 250 ms, which is not
        // more than 300, so the burst is still open. The next tick at 10:00:00.650 gives 550 ms
        // and ends the burst.
        if (e.SignalTime - _lastKeystroke > _delay)
            try
            {
                _processBarcodeTimer.Stop();
                if (!string.IsNullOrWhiteSpace(_barcode))
                {
                    // Bursts shorter than three characters are dropped. The finally block still
                    // clears the buffer on this early return.
                    if (_barcode.Length < 3)
                        return;
                    Log.Information("Barcode scanned: {Barcode}", _barcode);
                    // The callback runs on the UI thread inside the try. If it throws, the finally
                    // block still resets the buffer.
                    _processBarcode?.Invoke(_barcode);
                }
            }
            finally
            {
                // Clearing here means each finished burst leaves the next scan starting from an
                // empty buffer.
                _barcode = string.Empty;
            }
    }

    /// <summary>
    /// Translates the key, appends it, then moves the timestamp forward so the next tick sees the
    /// burst as still open.
    /// </summary>
    private void View_KeyDown(object sender, KeyEventArgs e)
    {
        var key = e.Key;
        // A null keyboard device counts as no modifiers.
        var modifierKeys = e.KeyboardDevice?.Modifiers ?? ModifierKeys.None;

        // Every appended piece is lower-cased, so letters enter the buffer in lower case whatever
        // the Shift state. Keys with no mapping add an empty string.
        _barcode += ConvertKeyToString(key, modifierKeys)
            .ToLower().Replace("\n", "");

        _lastKeystroke = DateTime.Now;
        // Only the first key of a burst starts the timer; later keys only move the timestamp
        // forward.
        if (!_processBarcodeTimer.Enabled)
            _processBarcodeTimer.Start();
    }

    /// <summary>
    /// Stops and releases the timer so no more ticks are dispatched to the window.
    /// </summary>
    public void Dispose()
    {
        if (_processBarcodeTimer != null)
        {
            _processBarcodeTimer.Stop();
            _processBarcodeTimer.Dispose();
        }
    }

    /// <summary>
    /// Maps a key and its modifier set to text. Shift counts only when it is the only modifier,
    /// because the check is equality with ModifierKeys.Shift; for example, Shift+Ctrl on a digit
    /// returns the unshifted form. Keys not listed return an empty string and so add nothing to the
    /// buffer.
    /// </summary>
    public string ConvertKeyToString(Key key, ModifierKeys modifierKeys)
    {
        // A new KeyConverter is created on every call and supplies the invariant text for digit
        // and letter keys.
        var keyConverter = new KeyConverter();

        switch (key)
        {
            case Key.Space:
                return " ";
            // Digit row: with Shift alone a fixed symbol is returned, for example Shift+D2 gives
            // "@". Otherwise the converter's text for the key is returned.
            case Key.D0:
                return modifierKeys == ModifierKeys.Shift
                    ? ")"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D1:
                return modifierKeys == ModifierKeys.Shift
                    ? "!"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D2:
                return modifierKeys == ModifierKeys.Shift
                    ? "@"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D3:
                return modifierKeys == ModifierKeys.Shift
                    ? "#"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D4:
                return modifierKeys == ModifierKeys.Shift
                    ? "$"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D5:
                return modifierKeys == ModifierKeys.Shift
                    ? "%"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D6:
                return modifierKeys == ModifierKeys.Shift
                    ? "^"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D7:
                return modifierKeys == ModifierKeys.Shift
                    ? "&"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D8:
                return modifierKeys == ModifierKeys.Shift
                    ? "*"
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D9:
                return modifierKeys == ModifierKeys.Shift
                    ? "("
                    : keyConverter.ConvertToInvariantString(key);
            // Letters: with Shift alone the converter's text is upper-cased. The caller
            // lower-cases it again when appending.
            case Key.A:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.B:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.C:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.D:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.E:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.F:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.G:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.H:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.I:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.J:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.K:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.L:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.M:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.N:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.O:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.P:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.Q:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.R:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.S:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.T:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.U:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.V:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.W:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.X:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.Y:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            case Key.Z:
                return modifierKeys == ModifierKeys.Shift
                    ? keyConverter.ConvertToInvariantString(key).ToUpper()
                    : keyConverter.ConvertToInvariantString(key);
            // Numeric keypad and OEM keys return fixed characters, whatever modifiers are held.
            case Key.Multiply:
                return "*";
            case Key.Add:
                return "+";
            case Key.Subtract:
                return "-";
            case Key.Decimal:
                return "^";
            case Key.Divide:
                return ":";
            case Key.Oem1:
                return ":";
            case Key.OemPlus:
                return "+";
            case Key.OemComma:
                return ",";
            case Key.OemMinus:
                return "-";
            case Key.OemPeriod:
                return ".";
            case Key.Oem2:
                return "/";
            case Key.Oem3:
                return "~";
            case Key.Oem4:
                return "(";
            case Key.Oem5:
                return "|";
            case Key.Oem6:
                return ")";
            case Key.Oem7:
                return "\"";
            case Key.Oem102:
                return "\\";
            default:
                return string.Empty;
        }
    }
}
