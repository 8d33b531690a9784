/*
 * Holds an exception and a loyalty result together as one view outcome. Either one may be left
 * null.
 */
using System;

namespace Plugin.AlroTra.App.Wpf.Models;

public sealed class ViewResult
{
    public Exception Exception { get; set; }
    public LoyaltyViewResult LoyaltyResult { get; set; }
}
