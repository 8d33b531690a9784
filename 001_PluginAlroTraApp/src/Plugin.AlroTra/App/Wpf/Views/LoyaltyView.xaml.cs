/*
 * Builds the loyalty screen for an order. The constructor creates the LoyaltyViewModel from the
 * order, the loyalty client and the view manager, and attaches a barcode scanner to this window.
 * On activation, it wires text boxes, buttons and info panels to the view model's properties and
 * commands. Card number and coupon text are bound both ways, while info, promotions, discount and
 * total values flow one way from the view model. A wait overlay follows the running state of six
 * commands, and every binding is released when the view deactivates.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Clients.MenuApp.Interfaces;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Wpf.Enums;
using Plugin.AlroTra.App.Wpf.Helpers;
using Plugin.AlroTra.App.Wpf.Models;
using Plugin.AlroTra.App.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System.Windows;

namespace Plugin.AlroTra.App.Wpf.Views
{
    /// <summary>
    /// LoyaltyView.xaml
    /// </summary>
    public partial class LoyaltyView : IViewFor<LoyaltyViewModel>
    {
        /// <summary>
        /// Backing store for ViewModel, registered with no default value, so ViewModel stays null
        /// until the constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(LoyaltyViewModel), typeof(LoyaltyView));

        public LoyaltyViewModel ViewModel
        {
            get => (LoyaltyViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // ReactiveUI uses this untyped accessor; the cast throws InvalidCastException if the
            // value is not a LoyaltyViewModel.
            set => ViewModel = (LoyaltyViewModel)value;
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter stops outside code from replacing
        /// it.
        /// </summary>
        public WindowBarcodeScanner BarcodeScanner { get; private set; }

        public LoyaltyView(
            ViewResult viewResult,
            IPosLoyaltyClient loyaltyClient,
            IOrder order,
            IViewManager viewManager)
        {
            // Must run first, because the named controls used by the bindings below exist only
            // after the XAML is loaded.
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            // The view passes itself to the view model, so the view model is created only after
            // the controls and language setup are in place.
            ViewModel = new LoyaltyViewModel(viewResult, this, loyaltyClient, order, viewManager);
            // Execute returns a cold observable, so RunAsync is what subscribes and actually
            // starts the command. Dispatcher.Invoke runs this on the view's UI thread and blocks
            // the scanner callback until the command has been started.
            BarcodeScanner = new WindowBarcodeScanner(this, barcode => Dispatcher.Invoke(() => ViewModel.BarcodeScannedCommand.Execute(barcode).RunAsync(CancellationToken.None)));
            // These bindings are created each time the view activates and disposed on
            // deactivation, so repeated activations do not stack duplicate bindings.
            this.WhenActivated(
                disposable =>
                {
                    this.Bind(
                            ViewModel,
                            x => x.CardNumber,
                            x => x.CardNumberTextBox.Text)
                        .DisposeWith(disposable);
                    // Each entry field's enabled state follows the other field's value: the card
                    // box follows Coupon here, and the coupon box follows CardNumber below.
                    this.OneWayBind(
                            ViewModel,
                            x => x.Coupon,
                            x => x.CardNumberTextBox.IsEnabled)
                        .DisposeWith(disposable);
                    // BindCommand also ties each button's enabled state to its command's
                    // CanExecute.
                    this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.CardNumberClearCommand,
                            view => view.CardNumberClear)
                        .DisposeWith(disposable);
                    this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.CardNumberApplyCommand,
                            view => view.CardApplyButton)
                        .DisposeWith(disposable);
                    this.Bind(
                            ViewModel,
                            x => x.Coupon,
                            x => x.CouponTextBox.Text)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.CardNumber,
                            x => x.CouponTextBox.IsEnabled)
                        .DisposeWith(disposable);
                    this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.CouponClearCommand,
                            view => view.CouponClear)
                        .DisposeWith(disposable);
                    this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.CouponApplyCommand,
                            view => view.CouponApplyButton)
                        .DisposeWith(disposable);
                    // The info panel's background reflects the Access value, while its visibility
                    // and text both come from InfoText.
                    this.OneWayBind(
                            ViewModel,
                            x => x.Access,
                            x => x.InfoBorder.Background)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.InfoText,
                            x => x.InfoBorder.Visibility)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.InfoText,
                            x => x.InfoTextBlock.Text)
                        .DisposeWith(disposable);
                    // The promotions grid's visibility and its text block both follow
                    // PromotionsInfoText; the item list below gets its rows from
                    // LoyaltyOrderItems.
                    this.OneWayBind(
                            ViewModel,
                            x => x.PromotionsInfoText,
                            x => x.PromotionsInfoGrid.Visibility)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.PromotionsInfoText, 
                            x => x.PromotionsInfoTextBlock.Text)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.LoyaltyOrderItems, 
                            x => x.PromotionsItemsControl.ItemsSource)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.Discount, 
                            x => x.DiscountTextBlock.Text)
                        .DisposeWith(disposable);
                    this.OneWayBind(
                            ViewModel,
                            x => x.TotalPrice, 
                            x => x.TotalTextBlock.Text)
                        .DisposeWith(disposable);
                    // All six of these bindings write to the same WaitBorder.Visibility, so the
                    // overlay shows the latest IsExecuting value from any command. For example, if
                    // the apply command ends while continue is still running, the apply command's
                    // false is the last value written.
                    this.WhenAnyObservable(x => x.ViewModel.ContinueCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.WhenAnyObservable(x => x.ViewModel.CardNumberApplyCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.WhenAnyObservable(x => x.ViewModel.CardNumberClearCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.WhenAnyObservable(x => x.ViewModel.CouponApplyCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.WhenAnyObservable(x => x.ViewModel.CouponClearCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    this.WhenAnyObservable(x => x.ViewModel.BarcodeScannedCommand.IsExecuting)
                        .BindTo(this, x => x.WaitBorder.Visibility)
                        .DisposeWith(disposable);
                    // Continue and Back are wired last; while either is disabled by its command,
                    // the user cannot leave the screen through that button.
                    this.BindCommand(
                            ViewModel, 
                            viewModel => viewModel.ContinueCommand, 
                            view => view.ContinueButton)
                        .DisposeWith(disposable);
                    this.BindCommand(
                            ViewModel, 
                            viewModel => viewModel.BackCommand, 
                            view => view.BackButton)
                        .DisposeWith(disposable);
                });
        }
    }
}
