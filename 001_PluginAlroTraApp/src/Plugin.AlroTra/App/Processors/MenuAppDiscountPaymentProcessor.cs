/*
 * Registers a POS payment type whose processor does no payment work of its own. CollectData only
 * refuses the payment when it carries no custom data, and the pay, return and cancel callbacks do
 * nothing. Register adds one instance to the POS and returns the handle it got back, or null when
 * registration fails. The processor is a MarshalByRefObject with no lifetime lease, so the host
 * reaches it by reference for as long as it is registered.
 */
using System;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Plugin.AlroTra.App.Processors
{
    /// <summary>
    /// Тип оплаты MenuApp - Скидка
    /// </summary>
    public sealed class MenuAppDiscountPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        #region Static and constant fields

        /// <summary>
        /// Key reported to the POS through PaymentSystemKey.
        /// </summary>
        public const string SystemKey = "menuapp_discount";
        private const string SystemName = "MenuApp discount";

        #endregion

        #region Static and constant properties

        /// <summary>
        /// Looked up on every read, so the message follows the current terminal culture.
        /// </summary>
        private string ManualEntryForThisTypeOfPaymentNotAvailableString => CultureHelper.GetCultureString("string_manual_entry_for_this_type_of_payment_not_available");

        #endregion


        #region Implementation of IPaymentProcessor

        /// <summary>
        /// Уникальный ключ типа оплаты (для массовой инъекции типов оплаты):
        /// </summary>
        public string PaymentSystemKey => SystemKey;

        public string PaymentSystemName => SystemName;

        #endregion

        #region Class ctors

        public MenuAppDiscountPaymentProcessor()
        {
        }

        #endregion

        /// <summary>
        /// A null lease means the remoting lifetime service never expires this object while the
        /// host holds it.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        /// <summary>
        /// A license restriction and any other failure are both logged and swallowed, so callers
        /// must handle a null result.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable result = null;
            try
            {
                result = PluginContext.Operations.RegisterPaymentSystem(
                    new MenuAppDiscountPaymentProcessor(), false);
                Serilog.Log.Information("{ProcessorName} was registered.", nameof(MenuAppDiscountPaymentProcessor));
            }
            catch (Resto.Front.Api.Exceptions.LicenseRestrictionException licenseException)
            {
                Serilog.Log.Error(licenseException, "{ProcessorName} was not registered.", nameof(MenuAppDiscountPaymentProcessor));
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
            return result;
        }

        #region Implementation of IPaymentProcessor

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // A payment with blank custom data is refused with a localized message. Any other
                // exception is only logged, and the payment is allowed to continue.
                if (string.IsNullOrWhiteSpace(context.GetCustomData()))
                {
                    throw new PaymentActionFailedException(ManualEntryForThisTypeOfPaymentNotAvailableString);
                }
            }
            catch (PaymentActionFailedException)
            {
                // Rethrown so that the general catch below does not swallow the refusal.
                throw;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // Always reports that a silent payment is possible; PaySilently then does nothing.
            return true;
        }

        /// <summary>
        /// No external call is made when the payment is processed, returned or cancelled; each of
        /// these callbacks is empty.
        /// </summary>
        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        #endregion
    }
}
