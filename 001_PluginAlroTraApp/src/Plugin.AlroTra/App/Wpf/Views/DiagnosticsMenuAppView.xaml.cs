/*
 * The constructor loads the XAML, applies the culture's resource dictionary, and builds the view
 * model from the diagnostic function it is given and from the view itself. Bindings exist only
 * while the view is activated and are disposed when it deactivates: the item list follows the view
 * model's DiagnosticsItems, a wait overlay follows whether the diagnostic command is running, and
 * the close button fires the close command.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Models;
using Plugin.AlroTra.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.AlroTra.App.Wpf.Views
{
    /// <summary>
    /// DiagnosticsMenuAppView.xaml
    /// </summary>
    public partial class DiagnosticsMenuAppView : IViewFor<DiagnosticsMenuAppViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DiagnosticsMenuAppViewModel), typeof(DiagnosticsMenuAppView));

        public DiagnosticsMenuAppViewModel ViewModel
        {
            get => (DiagnosticsMenuAppViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (DiagnosticsMenuAppViewModel)value;
        }

        public DiagnosticsMenuAppView(Func<IEnumerable<DiagnosticsItem>> diagnosticAction)
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            // Set after InitializeComponent, so the named controls exist before anything binds to
            // them; the view model gets a reference to this window.
            ViewModel = new DiagnosticsMenuAppViewModel(diagnosticAction, this);
            this.WhenActivated(
                disposable =>
                {
                    this.OneWayBind(
                            ViewModel,
                            x => x.DiagnosticsItems,
                            x => x.DiagnosticsItemsControl.ItemsSource)
                        .DisposeWith(disposable);
                    // The bool IsExecuting is bound to Visibility through ReactiveUI's binding
                    // type converters, which include the ones AlroTraPlugin registers.
                    this.WhenAnyObservable(x => x.ViewModel.DiagnosticCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.CloseCommand,
                            view => view.CloseButton)
                        .DisposeWith(disposable);
                });
        }
    }
}
