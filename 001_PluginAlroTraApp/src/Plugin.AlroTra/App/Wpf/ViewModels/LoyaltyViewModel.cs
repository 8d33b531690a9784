/*
 * Runs a point-of-sale loyalty dialog in which the cashier enters either a loyalty card number or
 * a coupon, never both, and applies it to the current order. Applying a card only marks it
 * accepted. Applying a coupon sends the order's items to the loyalty client, which returns
 * discount lines, a discount and a new total. Commands do their work on a background thread
 * through Observable.Start and push every UI-bound change back through the view's Dispatcher.
 * Continue and Back hand the outcome to the shared ViewResult and close the view, and a scanned
 * barcode is routed to the card or the coupon path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Clients.MenuApp.Enums;
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Models;
using Plugin.AlroTra.App.Wpf.Enums;
using Plugin.AlroTra.App.Wpf.Models;
using Plugin.AlroTra.App.Wpf.ValidationRules;
using Plugin.AlroTra.App.Wpf.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.ViewModels
{
    /// <summary>
    /// Bindable state for the loyalty dialog; an edit to CardNumber or Coupon resets Access,
    /// InfoText, Discount, TotalPrice and PromotionsInfoText, so any earlier apply result is
    /// dropped.
    /// </summary>
    public sealed class LoyaltyViewModel : ReactiveObject, IValidatableViewModel
    {
        private readonly IOrder _order;
        private readonly ViewResult _viewResult;
        private readonly LoyaltyView _view;
        private readonly IViewManager _viewManager;
        private readonly IPosLoyaltyClient _loyaltyClient;
        private readonly CompositeDisposable _disposables;

        /// <summary>
        /// Filled from the results of LoadLoyaltiesCommand and raised on the main thread scheduler,
        /// so bindings update there even though the command runs elsewhere.
        /// </summary>
        private readonly ObservableAsPropertyHelper<IEnumerable<LoyaltyOrderItem>> _loyaltyOrderItems;

        /// <summary>
        /// Each of these strings is looked up again on every read, so messages follow the culture
        /// current at the moment they are shown.
        /// </summary>
        private string PleaseEnterCouponOrCardString =>
            CultureHelper.GetCultureString("string_apply_promotion_or_accumulate_points");

        private string CouponNotFoundString => CultureHelper.GetCultureString("string_coupon_not_found");

        private string NoDiscountInOrderString =>
            CultureHelper.GetCultureString("string_there_no_discount_item_in_order_for_this_coupon");

        private string FailedCalculateSharesString =>
            CultureHelper.GetCultureString("string_failed_to_calculate_shares");

        private string CouponDiscountNotFoundString =>
            CultureHelper.GetCultureString("string_coupon_discount_items_were_not_found");

        private string BonusesWillBeAwardedString =>
            CultureHelper.GetCultureString("string_bonuses_will_be_awarded_for_order");

        private string CardSuccessfullyScannedString =>
            CultureHelper.GetCultureString("string_card_number_been_successfully_scanned");

        private string CouponSuccessfullyScannedString =>
            CultureHelper.GetCultureString("string_coupon_been_successfully_scanned");

        /// <summary>
        /// Part of IValidatableViewModel; no validation rules are added to this context in the
        /// constructor.
        /// </summary>
        public ValidationContext ValidationContext { get; } = new ValidationContext();

        [Reactive]
        [Obsolete("По сути не является устаревшим, но вывод находится под вопросом")]
        public decimal PointsAccrued { get; set; }

        [Reactive]
        public string CardNumber { get; set; }

        [Reactive]
        public string Coupon { get; set; }

        [Reactive]
        public string InfoText { get; set; }

        [Reactive]
        public string PromotionsInfoText { get; set; }

        [Reactive]
        public decimal Discount { get; set; }

        [Reactive]
        public decimal TotalPrice { get; set; }

        /// <summary>
        /// Outcome of the last apply: Success after a card apply or a coupon that produced discount
        /// lines, Fail when the coupon was rejected, and None after a reset or when the coupon gave
        /// no usable result.
        /// </summary>
        [Reactive]
        public AccessStatus Access { get; set; }

        /// <summary>
        /// Holds whatever LoadLoyalties returned last, which is an empty list on every failure
        /// branch and null when the response had no Discounts collection.
        /// </summary>
        public IEnumerable<LoyaltyOrderItem> LoyaltyOrderItems => _loyaltyOrderItems.Value;

        public ReactiveCommand<Unit, Unit> ContinueCommand { get; }
        public ReactiveCommand<Unit, Unit> BackCommand { get; }
        public ReactiveCommand<Unit, Unit> CardNumberApplyCommand { get; }
        public ReactiveCommand<Unit, Unit> CouponApplyCommand { get; }
        public ReactiveCommand<Unit, Unit> CardNumberClearCommand { get; }
        public ReactiveCommand<Unit, Unit> CouponClearCommand { get; }

        /// <summary>
        /// Takes the coupon code and returns the flattened discount lines; CouponApply drives it,
        /// and its results flow into LoyaltyOrderItems.
        /// </summary>
        public ReactiveCommand<string, IEnumerable<LoyaltyOrderItem>> LoadLoyaltiesCommand { get; }
        /// <summary>
        /// Takes raw barcode text and decides between card and coupon; see OnBarcodeScanned.
        /// </summary>
        public ReactiveCommand<string, Unit> BarcodeScannedCommand { get; }

        /// <summary>
        /// Apply is disabled while Access is Success and re-enabled by any edit, because an edit
        /// resets Access to None; whitespace-only input such as "  " keeps it disabled.
        /// </summary>
        private IObservable<bool> CanCardNumberApplyObservable =>
            this.WhenAnyValue(
                x => x.Access,
                x => x.CardNumber,
                (item, cardNumber) => item != AccessStatus.Success && !string.IsNullOrWhiteSpace(cardNumber));

        private IObservable<bool> CanCouponApplyObservable =>
            this.WhenAnyValue(
                x => x.Access,
                x => x.Coupon,
                (item, coupon) => item != AccessStatus.Success && !string.IsNullOrWhiteSpace(coupon));

        /// <summary>
        /// Clear only tests for an empty string, so a field holding "  " can be cleared but not
        /// applied.
        /// </summary>
        private IObservable<bool> CanCardNumberClearObservable =>
            this.WhenAnyValue(x => x.CardNumber, item => !string.IsNullOrEmpty(item));

        private IObservable<bool> CanCouponClearObservable =>
            this.WhenAnyValue(x => x.Coupon, item => !string.IsNullOrEmpty(item));

        /// <summary>
        /// Creates no commands and sets no dependencies, so every command and injected field stays
        /// null.
        /// </summary>
        public LoyaltyViewModel()
        {
        }

        public LoyaltyViewModel(
            ViewResult viewResult,
            LoyaltyView view,
            IPosLoyaltyClient loyaltyClient,
            IOrder order,
            IViewManager viewManager)
        {
            // Any failure during wiring is logged and the plugin's view session is closed instead
            // of showing a half-built dialog.
            try
            {
                _view = view;
                _order = order;
                _viewResult = viewResult;
                _viewManager = viewManager;
                _loyaltyClient = loyaltyClient;

                // Must be created before the ToProperty call below, which subscribes to it.
                LoadLoyaltiesCommand =
                    ReactiveCommand.CreateFromObservable<string, IEnumerable<LoyaltyOrderItem>>(LoadLoyalties);

                ContinueCommand = ReactiveCommand.CreateFromObservable(Continue);
                BackCommand = ReactiveCommand.CreateFromObservable(Back);
                CardNumberApplyCommand = ReactiveCommand.CreateFromObservable(CardNumberApply, CanCardNumberApplyObservable);
                CouponApplyCommand = ReactiveCommand.CreateFromObservable(CouponApply, CanCouponApplyObservable);
                CardNumberClearCommand = ReactiveCommand.CreateFromObservable(CardNumberClear, CanCardNumberClearObservable);
                CouponClearCommand = ReactiveCommand.CreateFromObservable(CouponClear, CanCouponClearObservable);
                BarcodeScannedCommand = ReactiveCommand.CreateFromObservable<string, Unit>(OnBarcodeScanned);

                // Starting state: no discount, the order's own ResultSum as total, and the prompt
                // text.
                Discount = decimal.Zero;
                TotalPrice = _order.ResultSum;
                PromotionsInfoText = PleaseEnterCouponOrCardString;

                // Every successful LoadLoyaltiesCommand result replaces the LoyaltyOrderItems
                // value and raises its change notification.
                _loyaltyOrderItems = LoadLoyaltiesCommand.ToProperty(
                    this,
                    x => x.LoyaltyOrderItems,
                    scheduler: RxApp.MainThreadScheduler);
                
                // Holds every subscription set up here: error logging for each command, which
                // keeps thrown exceptions from going unobserved, and the three field watchers
                // below.
                _disposables = new CompositeDisposable
                {
                    ContinueCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    BackCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    CardNumberApplyCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    CouponApplyCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    CardNumberClearCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    CouponClearCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    BarcodeScannedCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                    LoadLoyaltiesCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),

                    this.WhenAnyValue(vm => vm.CardNumber, vm => vm.Coupon).Subscribe(_ =>
                    {
                        // WhenAnyValue also emits the current values on subscribing, so this reset
                        // runs once during construction and then on every change to either field.
                        _view.Dispatcher.Invoke(() =>
                        {
                            Access = AccessStatus.None;
                            InfoText = string.Empty;
                            Discount = decimal.Zero;
                            TotalPrice = _order.ResultSum;
                            PromotionsInfoText = PleaseEnterCouponOrCardString;
                        });
                    }),
                    this.WhenAnyValue(vm => vm.CardNumber).Where(cardNumber => !string.IsNullOrEmpty(cardNumber)).Subscribe(_ =>
                    {
                        // A non-empty card number clears the coupon; together with the coupon
                        // watcher below this keeps at most one of the two fields filled.
                        _view.Dispatcher.Invoke(() =>
                        {
                            // Setting Coupon to empty passes the coupon watcher's non-empty
                            // filter, so the two watchers do not bounce changes back and forth.
                            Coupon = string.Empty;
                        });
                    }),
                    this.WhenAnyValue(vm => vm.Coupon).Where(coupon => !string.IsNullOrEmpty(coupon)).Subscribe(_ =>
                    {
                        _view.Dispatcher.Invoke(() =>
                        {
                            CardNumber = string.Empty;
                        });
                    })
                };
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Copies the entered values into the shared ViewResult before closing; Discount is zero
        /// unless a coupon apply succeeded, in which case it is the ticket discount from the
        /// loyalty response.
        /// </summary>
        public IObservable<Unit> Continue()
        {
            return Observable.Start(() =>
            {
                _viewResult.LoyaltyResult = new LoyaltyViewResult
                {
                    CardNumber = CardNumber,
                    Coupon = Coupon,
                    Discount = Discount
                };

                _view.Dispatcher.Invoke(_view.Close);
            });
        }

        public IObservable<Unit> Back()
        {
            return Observable.Start(() =>
            {
                // The caller receives an OperationCanceledException in ViewResult instead of a
                // LoyaltyResult.
                _viewResult.Exception = new OperationCanceledException();

                _view.Dispatcher.Invoke(_view.Close);
            });
        }

        /// <summary>
        /// Makes no network call: the card is accepted locally, and the order total stays at
        /// ResultSum with zero discount.
        /// </summary>
        public IObservable<Unit> CardNumberApply()
        {
            return Observable.Start(() =>
            {
                _view.Dispatcher.Invoke(() =>
                {
                    Access = AccessStatus.Success;
                    InfoText = CardSuccessfullyScannedString;
                    Discount = decimal.Zero;
                    TotalPrice = _order.ResultSum;
                    PromotionsInfoText = BonusesWillBeAwardedString;
                });
            });
        }

        public IObservable<Unit> CouponApply()
        {
            return Observable.Start(() =>
            {
                // Blocks this background thread until LoadLoyalties finishes, so
                // CouponApplyCommand stays busy, and its CanExecute stays false, for the whole
                // remote call.
                LoadLoyaltiesCommand.Execute(Coupon).Wait();
            });
        }

        public IObservable<Unit> CardNumberClear()
        {
            return Observable.Start(() =>
            {
                _view.Dispatcher.Invoke(() =>
                {
                    // Clearing the field also fires the reset watcher, which returns Access to
                    // None.
                    CardNumber = string.Empty;
                });
            });
        }

        public IObservable<Unit> CouponClear()
        {
            return Observable.Start(() =>
            {
                _view.Dispatcher.Invoke(() =>
                {
                    Coupon = string.Empty;
                });
            });
        }

        /// <summary>
        /// Calls CalculateDiscount with a single discount carrying the coupon as redemption code
        /// and a dine-in ticket built from the order's items, then maps each kind of response onto
        /// Access, InfoText, Discount and TotalPrice.
        /// </summary>
        public IObservable<IEnumerable<LoyaltyOrderItem>> LoadLoyalties(string coupon)
        {
            return Observable.Start(() =>
            {
                IEnumerable<LoyaltyOrderItem> loyaltyOrderItems = Enumerable.Empty<LoyaltyOrderItem>().ToList();
                var response = _loyaltyClient.CalculateDiscount(new CalculateBody
                {
                    Discounts = new[]
                    {
                        new Discount
                        {
                            RedemptionCode = coupon
                        }
                    },
                    Ticket = new Ticket
                    {
                        Id = _order.Id.ToString(),
                        OrderType = OrderType.DineIn,
                        Items = _order.Items.ToMenuAppItems()
                    }
                });

                // A failed call and a non-OK status both set Fail with the not-found message,
                // while a successful call with no data sets None with the failed-to-calculate
                // message.
                if (!response.IsSuccessful)
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.Fail;
                        InfoText = CouponNotFoundString;
                        Discount = decimal.Zero;
                        TotalPrice = _order.ResultSum;
                    });

                    return loyaltyOrderItems;
                }

                var data = response.Data;
                if (data == null)
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.None;
                        InfoText = FailedCalculateSharesString;
                        Discount = decimal.Zero;
                        TotalPrice = _order.ResultSum;
                    });
                    return loyaltyOrderItems;
                }

                // The status is compared to the exact text "OK", so any other value, including a
                // different letter case, counts as a rejection.
                if (data.Status != "OK")
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.Fail;
                        InfoText = CouponNotFoundString;
                        Discount = decimal.Zero;
                        TotalPrice = _order.ResultSum;
                    });
                    return loyaltyOrderItems;
                }

                var calculateData = data.Data;
                if (calculateData == null)
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.Fail;
                        InfoText = CouponNotFoundString;
                        Discount = decimal.Zero;
                        TotalPrice = _order.ResultSum;
                    });
                    return loyaltyOrderItems;
                }

                // Flattens the items of every discount into one list; for example, two discounts
                // holding 2 and 1 items give 3 LoyaltyOrderItem entries.
                loyaltyOrderItems = calculateData.Discounts?
                                        .SelectMany(discount =>
                                            discount.Items.Select(LoyaltyOrderItem.FromOrderItem))
                                        .ToList();

                // Success requires at least one discount line; the discount and total then come
                // from the ticket in the response instead of the order.
                if (loyaltyOrderItems is not null && loyaltyOrderItems.Any())
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.Success;
                        InfoText = CouponSuccessfullyScannedString;
                        Discount = calculateData.Ticket.Discount;
                        TotalPrice = calculateData.Ticket.Total;
                    });
                }
                else
                {
                    // The coupon was accepted but matched no item in the order, so
                    // PromotionsInfoText changes too, unlike the failure branches above.
                    _view.Dispatcher.Invoke(() =>
                    {
                        Access = AccessStatus.None;
                        InfoText = NoDiscountInOrderString;
                        Discount = decimal.Zero;
                        TotalPrice = _order.ResultSum;
                        PromotionsInfoText = CouponDiscountNotFoundString;
                    });
                }

                return loyaltyOrderItems;
            });
        }
        
        public IObservable<Unit> OnBarcodeScanned(string barcode) =>
            Observable.Start(() =>
            {
                // The card rule is tested first, so a barcode that passes both rules is treated as
                // a card, and one that passes neither is ignored.
                if (new CardNumberValidationRule().Validate(barcode).IsValid)
                {
                    // The fields are set before the apply runs, because setting them fires the
                    // reset watcher, which would otherwise wipe the result of the apply.
                    _view.Dispatcher.Invoke(() =>
                    {
                        Coupon = string.Empty;
                        CardNumber = barcode;
                    });
                    // Waiting keeps this command running until the card apply has finished.
                    CardNumberApplyCommand.Execute().RunAsync(CancellationToken.None).Wait();
                }
                else if (new CouponValidationRule().Validate(barcode).IsValid)
                {
                    _view.Dispatcher.Invoke(() =>
                    {
                        CardNumber = string.Empty;
                        Coupon = barcode;
                    });
                    // Runs the coupon path and, through CouponApply, waits for the remote discount
                    // calculation to finish.
                    CouponApplyCommand.Execute().RunAsync(CancellationToken.None).Wait();
                }
            });
    }
}
