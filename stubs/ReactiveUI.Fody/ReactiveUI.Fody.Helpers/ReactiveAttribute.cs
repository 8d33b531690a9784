// Stand-in for ReactiveUI.Fody's helpers (not served here): marks an auto-property whose setter the
// ReactiveUI weaver (stubs/ReactiveUI.Fody/ReactiveUI.Fody) turns into RaiseAndSetIfChanged.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
