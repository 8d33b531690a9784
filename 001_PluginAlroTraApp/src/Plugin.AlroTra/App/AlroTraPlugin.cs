/*
 * Everything the constructor starts goes onto one shared stack of disposables, including each
 * converter's unregistration and whatever Workers.Initialize pushes onto the stack it is handed.
 * Dispose empties that stack before the log is flushed. The logger is created first so that every
 * later step, including the config load that runs last, can log.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Plugin.AlroTra.App.Handlers;
using Plugin.AlroTra.App.Helpers.Config;
using Plugin.AlroTra.App.Processors;
using Plugin.AlroTra.App.Wpf.Converters;
using Plugin.Extension;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Splat;

namespace Plugin.AlroTra.App
{
    /// <summary>
    ///     The plug-in iikoFront starts: it sets logging, binding converters, the MenuApp discount payment system and
    ///     every handler going, and releases them in reverse order when iikoFront disposes it.
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class AlroTraPlugin : IFrontPlugin
    {
        /// <summary>
        /// Popped in Dispose, so the last entry pushed is released first and the converter
        /// unregistrations, pushed first, run last.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public AlroTraPlugin()
        {
            // Replaces the global Serilog logger before anything else logs; PluginContext's kernel
            // hands out Log.Logger at each resolution, so its clients use this one.
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            Log.Information("{PluginName} {ReleaseVersion} is starting.", Consts.PluginName, Consts.ReleaseVersion);

            RegisterConverter(new AccessStatusToColorBrushConverter());
            RegisterConverter(new AccessStatusToStringConverter());
            RegisterConverter(new BoolToVisibilityConverter());
            RegisterConverter(new NullStringToTrueConverter());
            RegisterConverter(new NullStringToVisibilityConverter());
            RegisterConverter(new VisibilityToBoolConverter());

            _subscriptions.Push(MenuAppDiscountPaymentProcessor.Register());
            _subscriptions.Push(new PluginButtonsHandler());
            _subscriptions.Push(new DiagnosticsMenuAppHandler());
            _subscriptions.Push(new ScreenNavigatingHandler());
            _subscriptions.Push(new MenuAppOrderSendedHandler());
            // Receives the same stack, so anything it pushes is disposed before the handlers
            // above.
            Workers.Workers.Initialize(_subscriptions);

            new AlroTraPluginConfigLoader().Load();
            Log.Information("{PluginName} started.", Consts.PluginName);
        }

        public void Dispose()
        {
            // Pops until the stack is empty; a null entry is skipped by the ?. rather than
            // stopping the loop.
            while (_subscriptions.Count > 0)
                _subscriptions.Pop()?.Dispose();

            Log.Information("{PluginName} stopped.", Consts.PluginName);
            // Flushed last, so the stopped message and anything logged while disposing still reach
            // the sink.
            Log.CloseAndFlush();
        }

        private void RegisterConverter(IBindingTypeConverter converter)
        {
            Locator.CurrentMutable.RegisterConstant(converter, typeof(IBindingTypeConverter));
            // UnregisterCurrent removes the latest registration for the type, not this converter
            // by identity; because the stack pops in reverse, each of the six calls removes the
            // converter most recently still registered, so all six go.
            _subscriptions.Push(Disposable.Create(() => Locator.CurrentMutable.UnregisterCurrent(typeof(IBindingTypeConverter))));
        }
    }
}
