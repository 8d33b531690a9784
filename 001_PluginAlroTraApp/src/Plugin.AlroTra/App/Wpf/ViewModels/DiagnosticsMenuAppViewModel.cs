/*
 * Runs a supplied diagnostic function off the UI thread and exposes its result list for binding,
 * along with a command that closes the owning window. The constructor wires both commands, routes
 * their errors to Serilog and starts one diagnostic run at once, so DiagnosticsItems fills in
 * asynchronously after construction.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Plugin.AlroTra.App.Models;
using Plugin.AlroTra.App.Wpf.Views;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;

namespace Plugin.AlroTra.App.Wpf.ViewModels
{
    public sealed class DiagnosticsMenuAppViewModel : ReactiveObject, IValidatableViewModel
    {

        #region Constructors
        
        public DiagnosticsMenuAppViewModel() { }
        
        public DiagnosticsMenuAppViewModel(
            Func<IEnumerable<DiagnosticsItem>> diagnosticAction,
            DiagnosticsMenuAppView view
            )
        {
            try
            {
                _view = view;
                
                _diagnosticAction = diagnosticAction;

                // Observable.Start runs Diagnostic on a background scheduler, so the supplied
                // function must not touch WPF controls directly.
                DiagnosticCommand = ReactiveCommand.CreateFromObservable(Diagnostic);
                
                CloseCommand = ReactiveCommand.CreateFromObservable(Close);

                // Until the first run completes, the helper holds its default value, so
                // DiagnosticsItems reads null rather than an empty list.
                _diagnosticsItems = DiagnosticCommand.ToProperty(this, x => x.DiagnosticsItems);

                var disposables = new CompositeDisposable();
                
                // Subscribing to ThrownExceptions stops a failing command from rethrowing through
                // ReactiveUI's default exception handler, so errors here are only logged.
                disposables.Add(CloseCommand.ThrownExceptions.Subscribe(ex =>
                {
                    Serilog.Log.Error(ex, ex.Message);
                }));
                
                disposables.Add(DiagnosticCommand.ThrownExceptions.Subscribe(ex =>
                {
                    Serilog.Log.Error(ex, ex.Message);
                }));

                _disposables = disposables;

                // This comes after the error subscriptions so that a failure in this first run is
                // logged; the returned task is started but not awaited.
                DiagnosticCommand.Execute().RunAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                // If wiring up the commands fails, the whole plugin view session is closed instead
                // of leaving a half-built window open.
                Serilog.Log.Error(ex, ex.Message);
                PluginContext.ViewSession.Close();
            }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Observable.Start runs this on a background thread, so the close is marshalled
        /// synchronously onto the window's dispatcher before the observable completes.
        /// </summary>
        public IObservable<Unit> Close() =>
            Observable.Start(() => { _view.Dispatcher.Invoke(_view.Close); });

        public IObservable<IEnumerable<DiagnosticsItem>> Diagnostic() =>
            Observable.Start(() => { return _diagnosticAction.Invoke(); });

        #endregion

        #region Variables

        private readonly CompositeDisposable _disposables;
        
        private readonly DiagnosticsMenuAppView _view;
        
        #endregion

        #region Commands
        
        /// <summary>
        /// Команда на закртыие окна
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }
        
        public ReactiveCommand<Unit, IEnumerable<DiagnosticsItem>> DiagnosticCommand { get; }

        #endregion

        #region Property
        
        public IEnumerable<DiagnosticsItem> DiagnosticsItems => _diagnosticsItems.Value;
        
        #endregion
        

        #region OAPH
        
        /// <summary>
        /// Информация о диагностике
        /// </summary>
        private readonly ObservableAsPropertyHelper<IEnumerable<DiagnosticsItem>> _diagnosticsItems;

        #endregion

        #region Interfaces
        
        /// <summary>
        /// Контекст Валидации для наследования IValidatableViewModel
        /// </summary>
        public ValidationContext ValidationContext { get; } = new ValidationContext();
        
        private readonly Func<IEnumerable<DiagnosticsItem>> _diagnosticAction;

        #endregion
    }
}
