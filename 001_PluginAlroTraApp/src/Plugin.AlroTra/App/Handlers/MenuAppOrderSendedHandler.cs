/*
 * Watches the POS order-change stream and sends each closed, non-delivery order to the MenuApp
 * loyalty service in the background, once per order. The constructor marks every order that
 * already exists as handled. OnOrderChanged filters each notification and passes qualifying orders
 * to MenuAppSend. MenuAppSend builds a confirm request from the order's card number or coupon and
 * retries it while no HTTP response arrives. Dispose ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Polly;
using RestSharp;
using Clients.MenuApp.Models;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Models;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Plugin.AlroTra.App.Handlers
{
    public sealed class MenuAppOrderSendedHandler : IDisposable
    {
        /// <summary>
        /// Ids of orders already handled. OnOrderChanged adds an id after its first send attempt,
        /// whatever the outcome, so later notifications for that order are ignored.
        /// </summary>
        private readonly List<Guid> _sendedOrderIds;

        private readonly CompositeDisposable _subscriptions;

        internal MenuAppOrderSendedHandler()
        {
            // Every order returned here is marked as handled up front, so none of them is ever
            // sent, even if it closes later. Only orders that first appear after construction can
            // qualify.
            _sendedOrderIds = PluginContext.Operations
                .GetOrders(false, false)
                .Select(item => item.Id)
                .ToList();
            // The subscription is kept in a composite so that Dispose can detach it.
            _subscriptions = new CompositeDisposable
            {
                PluginContext.Notifications.OrderChanged
                    .Subscribe(OnOrderChanged)
            };
        }

        private void OnOrderChanged(EntityChangedEventArgs<IOrder> arg)
        {
            try
            {
                // The checks run cheapest first: already handled, then delivery orders, then any
                // status other than Closed. Each of these is skipped without touching the handled
                // list.
                if (_sendedOrderIds.Contains(arg.Entity.Id))
                    return;
                if (arg.Entity is IDeliveryOrder)
                    return;
                if (arg.Entity.Status != OrderStatus.Closed)
                    return;
                try
                {
                    MenuAppSend(arg.Entity);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, ex.Message);
                }
                finally
                {
                    // The id is recorded in finally, so a failed attempt is not repeated by the
                    // next notification for the same order. MenuAppSend only queues the work, so
                    // the id is added before the request finishes.
                    _sendedOrderIds.Add(arg.Entity.Id);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Returns as soon as the work is queued on the thread pool. Failures inside the task are
        /// logged here and never reach OnOrderChanged.
        /// </summary>
        private void MenuAppSend(IOrder order) => Task.Run(() =>
        {
            try
            {
                Serilog.Log.Information("Order accepted {OrderNumber}:{OrderId} to send to MENU APP.",
                    order.Number, order.Id);

                var coupon = order.GetMenuAppCoupon();
                var cardNumber = order.GetMenuAppCardNumber();
                // Retries only when StatusCode is 0, which RestSharp reports when no HTTP response
                // was received. There are 20 retries 20 seconds apart, so at most 21 attempts over
                // about 400 seconds of waiting.
                Polly.Retry.RetryPolicy<RestResponse<ResponseData<ConfirmData>>> retryPolicy = Policy
                    .HandleResult<RestResponse<ResponseData<ConfirmData>>>(item => item.StatusCode == 0)
                    .WaitAndRetry(20,
                        item => TimeSpan.FromSeconds(20),
                        onRetry: (result, timeSpan, retryNumber, context) =>
                        {
                            Serilog.Log.Information("Order sending failed. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                timeSpan, retryNumber);
                        });

                RestResponse<ResponseData<ConfirmData>> response = null;
                // A card number takes precedence over a coupon. With neither present no request is
                // made and response stays null.
                if (!string.IsNullOrWhiteSpace(cardNumber))
                {
                    response = retryPolicy.Execute(() => PluginContext.PosLoyaltyClient.ConfirmTicket(new ConfirmBody
                    {
                        LoyaltyCode = cardNumber,
                        Ticket = new Ticket
                        {
                            Id = order.Id.ToString(),
                            OrderType = Clients.MenuApp.Enums.OrderType.DineIn,
                            Items = order.Items.ToMenuAppItems()
                        }
                    }));
                }
                else if (!string.IsNullOrWhiteSpace(coupon))
                {
                    response = retryPolicy.Execute(() => PluginContext.PosLoyaltyClient.ConfirmTicket(new ConfirmBody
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
                            Id = order.Id.ToString(),
                            OrderType = Clients.MenuApp.Enums.OrderType.DineIn,
                            Items = order.Items.ToMenuAppItems()
                        }
                    }));
                }

                // A null response (no card or coupon) is not logged. A response still at status 0
                // after all retries is logged here with code 0.
                if (response is { IsSuccessful: false })
                    Serilog.Log.Error("Order {OrderNumber}:{OrderId} was not confirmed by MENU APP: {StatusCode} {ErrorMessage} {Content}",
                        order.Number, order.Id, (int)response.StatusCode, response.ErrorMessage, response.Content);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        });

        public void Dispose()
        {
            // Stops further OrderChanged callbacks. Sends already queued by Task.Run keep running,
            // since they take no cancellation.
            _subscriptions.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
