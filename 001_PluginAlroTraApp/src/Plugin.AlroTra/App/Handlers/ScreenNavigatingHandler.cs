/*
 * Before the payment screen opens for a non-delivery order, shows a loyalty window and applies
 * what it returns to the order: a coupon with a positive discount, or else a card number. Errors
 * are logged, except OperationCanceledException, which propagates to the caller of the
 * notification.
 */
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Wpf.Models;
using Plugin.AlroTra.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.AlroTra.App.Handlers
{
    public sealed class ScreenNavigatingHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        internal ScreenNavigatingHandler()
        {
            var subscription = new CompositeDisposable();

            subscription.Add(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen));

            _subscription = subscription;
        }

        private void OnNavigatingToPaymentScreen((IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext operationContext) arg)
        {
            try
            {
                if (arg.order is IDeliveryOrder)
                {
                    return;
                }

                // The view fills this shared result object, which is read right after ShowView
                // returns.
                var viewResult = new ViewResult();

                PluginContext.ViewSession.ShowView(() => new LoyaltyView(viewResult, PluginContext.PosLoyaltyClient, arg.order, arg.viewManager));

                if (viewResult.Exception != null)
                {
                    // An exception captured by the view is rethrown here so the catch blocks below
                    // decide whether it is logged or propagated.
                    throw viewResult.Exception;
                }

                if (viewResult.LoyaltyResult != null)
                {
                    // A coupon wins over a card number: with Coupon set and Discount 0, nothing is
                    // applied and any card number is ignored.
                    if (!string.IsNullOrWhiteSpace(viewResult.LoyaltyResult.Coupon))
                    {
                        if (viewResult.LoyaltyResult.Discount > 0M)
                        {
                            // The coupon is set first, and the discount is added to the order that
                            // this call returns.
                            arg.order.SetMenuAppCoupon(viewResult.LoyaltyResult.Coupon, arg.operationService).AddMenuAppDiscount(viewResult.LoyaltyResult.Discount, arg.operationService);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(viewResult.LoyaltyResult.CardNumber))
                    {
                        arg.order.SetMenuAppCardNumber(viewResult.LoyaltyResult.CardNumber, arg.operationService);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so it reaches the notification's caller instead of
                // being logged.
                throw;
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
