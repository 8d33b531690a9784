/*
 * Code-behind for the configurator window that creates its own view model and ties the credential
 * and server text boxes, the diagnostics check box, the access status text and the buttons to it.
 * All bindings are registered inside WhenActivated and disposed on deactivation, so they exist
 * only while the window is active.
 */
using System.Reactive.Disposables;
using System.Windows;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Wpf.ViewModels.Configs;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.AlroTra.App.Wpf.Views.Configs
{
    public partial class MenuAppConfiguratorView : IViewFor<MenuAppConfiguratorViewModel>
    {
        #region Constructors

        public MenuAppConfiguratorView(IViewManager viewManager)
        {
            // Must run first so that the named controls used by the bindings below exist.
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            // The view passes itself to its view model, and the view model is assigned before
            // WhenActivated registers bindings against it.
            ViewModel = new MenuAppConfiguratorViewModel(viewManager, this);
            this.WhenActivated(disposable =>
            {
                // Two-way bindings keep each text box and its view model property in step in both
                // directions.
                this.Bind(ViewModel, viewModel => viewModel.ClientId, view => view.ClientIdTextBox.Text)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, viewModel => viewModel.ClientIdClearCommand, view => view.ClientIdClear)
                    .DisposeWith(disposable);

                this.Bind(ViewModel, viewModel => viewModel.ClientSecret, view => view.ClientSecretTextBox.Text)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, viewModel => viewModel.ClientSecretClearCommand, view => view.ClientSecretClear)
                    .DisposeWith(disposable);

                this.Bind(ViewModel, viewModel => viewModel.Server, view => view.ServerTextBox.Text)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, viewModel => viewModel.ServerClearCommand, view => view.ServerClear)
                    .DisposeWith(disposable);

                this.Bind(ViewModel, viewModel => viewModel.OpenDiagnostic, view => view.OpenDiagnosticCheckBox.IsChecked)
                    .DisposeWith(disposable);

                // Access drives both the status text and its brush, so ReactiveUI's binding type
                // converters must turn its value into a string and into a Brush.
                this.OneWayBind(ViewModel, viewModel => viewModel.Access, view => view.AccessStatusTextBlock.Text)
                    .DisposeWith(disposable);
                this.OneWayBind(ViewModel, viewModel => viewModel.Access, view => view.AccessStatusTextBlock.Foreground)
                    .DisposeWith(disposable);
                this.BindCommand(ViewModel, viewModel => viewModel.VerificationCommand, view => view.VerificationButton)
                    .DisposeWith(disposable);
                // IsExecuting is a boolean converted to Visibility, which shows the wait overlay
                // while verification runs; the apply binding below writes to the same property, so
                // whichever command emitted last decides.
                this.WhenAnyObservable(x=>x.ViewModel.VerificationCommand.IsExecuting)
                    .BindTo(WaitBorder, x => x.Visibility)
                    .DisposeWith(disposable);
                this.WhenAnyObservable(x=>x.ViewModel.ApplyCommand.IsExecuting)
                    .BindTo(WaitBorder, x => x.Visibility)
                    .DisposeWith(disposable);
                
                this.BindCommand(ViewModel, viewModel => viewModel.ApplyCommand, view => view.ApplyButton)
                    .DisposeWith(disposable);
                
                this.BindCommand(ViewModel, viewModel => viewModel.CloseCommand, view => view.CloseButton)
                    .DisposeWith(disposable);
            });
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Backing dependency property, so the view model is stored and read through WPF's property
        /// system.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(MenuAppConfiguratorViewModel), typeof(MenuAppConfiguratorView));

        public MenuAppConfiguratorViewModel ViewModel
        {
            get => (MenuAppConfiguratorViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        object IViewFor.ViewModel
        {
            get => ViewModel;
            // Assigning an object of another type through the untyped interface throws
            // InvalidCastException; null passes through.
            set => ViewModel = (MenuAppConfiguratorViewModel)value;
        }
        #endregion
    }
}
