/*
 * Plugin settings type with no members of its own. Default returns a fresh instance, which the
 * loader uses as its fallback.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Plugin.AlroTra.App.Interfaces;
using ReactiveUI;

namespace Plugin.AlroTra.App.Models
{
    public class AlroTraPluginConfig : IAlroTraPluginConfig
    {
        public static AlroTraPluginConfig Default => new AlroTraPluginConfig();
    }
}
