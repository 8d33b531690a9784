// Stand-in for the iikoFront host program, which is not rebuilt here: a plain in-memory host that tests and tries use.
// It keeps orders, their external data and payments, payment types, users with PINs, plug-in menu buttons and a log,
// raises the notifications its caller asks for, and holds no licence: a plug-in class it is asked to load is refused,
// and so is every payment system registration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.StandIn
{
    public sealed class FrontHost : IOperationService, INotificationService, IIntegrationService, IHostTerminalSettings
    {
        private readonly List<Order> _orders = new List<Order>();
        private readonly Dictionary<(Guid, string), string> _externalData = new Dictionary<(Guid, string), string>();
        private readonly Dictionary<IPaymentType, string> _paymentSystemKeys = new Dictionary<IPaymentType, string>();
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();

        public FrontHost(string configsDirectory)
        {
            ConfigsDirectory = configsDirectory;
            Directory.CreateDirectory(configsDirectory);
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            PluginContext.Log = Log;
        }

        public string ConfigsDirectory { get; }
        public FrontLog Log { get; } = new FrontLog();
        public CultureInfo UICulture { get; set; } = new CultureInfo("en-US");
        public List<(string Caption, Action<(IViewManager vm, IReceiptPrinter printer)> Callback)> PluginMenuButtons { get; } =
            new List<(string, Action<(IViewManager, IReceiptPrinter)>)>();
        public List<IPaymentType> PaymentTypes { get; } = new List<IPaymentType>();
        public List<string> Messages { get; } = new List<string>();

        public Subject<EntityChangedEventArgs<IOrder>> OrderChanges { get; } = new Subject<EntityChangedEventArgs<IOrder>>();
        public Subject<(IOrder order, IPointOfSale pos, IOperationService os, IViewManager vm, INavigatingToPaymentScreenOperationContext context)> PaymentScreenNavigations { get; } =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public Subject<(IReceiptPrinter printer, IViewManager vm)> CafeSessionOpenings { get; } = new Subject<(IReceiptPrinter, IViewManager)>();

        public IFrontPlugin LoadPlugin(Type pluginType)
        {
            var moduleId = pluginType.GetCustomAttribute<PluginLicenseModuleIdAttribute>()?.ModuleId;
            Log.Info($"Loading {pluginType.FullName}, licence module {moduleId}.");
            throw new LicenseRestrictionException($"No licence for module {moduleId} on this terminal: {pluginType.FullName} is not started.");
        }

        public Order AddOrder(Order order)
        {
            _orders.Add(order);
            return order;
        }

        public void AddUser(string pin, string name) => _users[pin] = new User { Id = Guid.NewGuid(), Name = name };

        public IPaymentType AddPaymentType(string name, PaymentTypeKind kind, string paymentSystemKey = null)
        {
            var paymentType = new PaymentType { Id = Guid.NewGuid(), Name = name, Kind = kind };
            PaymentTypes.Add(paymentType);
            _paymentSystemKeys[paymentType] = paymentSystemKey;
            return paymentType;
        }

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool excludeDeliveryOrders = false) =>
            _orders.Where(o => (includeDeleted || o.Status != OrderStatus.Deleted) && !(excludeDeliveryOrders && o is IDeliveryOrder)).ToList();

        public IOrder GetOrderById(Guid orderId) =>
            _orders.FirstOrDefault(o => o.Id == orderId) ?? throw new KeyNotFoundException($"Order {orderId} not found.");

        public string TryGetOrderExternalDataByKey(IOrderStub order, string key) =>
            _externalData.TryGetValue((order.Id, key), out var value) ? value : null;

        public IEditSession CreateEditSession() => new EditSession();

        /// <summary>
        /// The queued changes are applied straight to this host's lists and an empty result comes
        /// back, so nothing submitted can be read from it. In iikoFront the result gives back the
        /// submitted entities.
        /// </summary>
        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));
            foreach (var change in ((EditSession)editSession).Changes)
                change(this);
            return new SubmittedEntities();
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType) =>
            _paymentSystemKeys.TryGetValue(paymentType, out var key) ? key : null;

        /// <summary>
        /// Every call throws here, so no payment processor is ever registered. A licensed iikoFront
        /// terminal registers the processor and returns a handle that unregisters it.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessPaymentReturnWithoutOrder = false) =>
            throw new LicenseRestrictionException($"No licence to register payment system {paymentSystem.PaymentSystemKey}.");

        public IHostTerminalSettings GetHostTerminalSettings() => this;

        public ICredentials AuthenticateByPin(string pin) =>
            _users.TryGetValue(pin, out var user) ? user : throw new UnauthorizedAccessException("Wrong PIN.");

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)
        {
            var button = (caption, callback);
            PluginMenuButtons.Add(button);
            return Disposable.Create(() => PluginMenuButtons.Remove(button));
        }

        /// <summary>
        /// The timeout is ignored here and the text only lands in Messages, while iikoFront shows
        /// the message on the terminal screen.
        /// </summary>
        public void AddErrorMessage(string message, string sender, TimeSpan? timeout = null) => Messages.Add($"[ERROR] {sender}: {message}");

        public void AddWarningMessage(string message, string sender, TimeSpan? timeout = null) => Messages.Add($"[WARN] {sender}: {message}");

        public void AddNotificationMessage(string message, string sender, TimeSpan? timeout = null) => Messages.Add($"[INFO] {sender}: {message}");

        public string GetConfigsDirectoryPath() => ConfigsDirectory;

        IObservable<EntityChangedEventArgs<IOrder>> INotificationService.OrderChanged => OrderChanges;

        IObservable<(IOrder order, IPointOfSale pos, IOperationService os, IViewManager vm, INavigatingToPaymentScreenOperationContext context)> INotificationService.NavigatingToPaymentScreen => PaymentScreenNavigations;

        IObservable<(IReceiptPrinter printer, IViewManager vm)> INotificationService.CafeSessionOpening => CafeSessionOpenings;

        private sealed class EditSession : IEditSession
        {
            public List<Action<FrontHost>> Changes { get; } = new List<Action<FrontHost>>();

            public void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order) =>
                Changes.Add(host => host._externalData[(order.Id, key)] = value);

            public void AddExternalPaymentItem(decimal sum, bool isProcessed, IPaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrderStub order) =>
                Changes.Add(host => ((Order)host.GetOrderById(order.Id)).Payments.Add(new PaymentItem
                    { Id = Guid.NewGuid(), Sum = sum, IsProcessed = isProcessed, Type = paymentType, AdditionalData = additionalData }));
        }

        private sealed class SubmittedEntities : ISubmittedEntities
        {
        }

        private sealed class User : IUser, ICredentials
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        private sealed class PaymentType : IPaymentType
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public PaymentTypeKind Kind { get; set; }
        }

        private sealed class PaymentItem : IPaymentItem
        {
            public Guid Id { get; set; }
            public decimal Sum { get; set; }
            public bool IsProcessed { get; set; }
            public IPaymentType Type { get; set; }
            public IPaymentItemAdditionalData AdditionalData { get; set; }
        }
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public List<OrderProductItem> Items { get; } = new List<OrderProductItem>();
        public List<IPaymentItem> Payments { get; } = new List<IPaymentItem>();
        public decimal ResultSum => Items.Where(i => !i.Deleted).Sum(i => i.Price * i.Amount + i.AssignedModifiers.Where(m => !m.Deleted).Sum(m => m.Price * m.Amount));
        IReadOnlyList<IOrderRootItem> IOrder.Items => Items;
        IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder
    {
    }

    public sealed class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public sealed class OrderProductItem : IOrderProductItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public bool Deleted { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public List<OrderModifierItem> AssignedModifiers { get; } = new List<OrderModifierItem>();
        IReadOnlyList<IOrderModifierItem> IOrderProductItem.AssignedModifiers => AssignedModifiers;
    }

    public sealed class OrderModifierItem : IOrderModifierItem
    {
        public bool Deleted { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
    }

    public sealed class FrontLog : ILog
    {
        public List<(string Level, string Message, Exception Exception)> Entries { get; } = new List<(string, string, Exception)>();

        public void Debug(string message) => Write("DEBUG", message, null);

        public void Info(string message) => Write("INFO", message, null);

        public void Warn(string message) => Write("WARN", message, null);

        public void Error(string message) => Write("ERROR", message, null);

        public void Error(string message, Exception exception) => Write("ERROR", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            lock (Entries)
                Entries.Add((level, message, exception));
            Console.WriteLine($"[iikoFront {level}] {message}{(exception == null ? string.Empty : " | " + exception.Message)}");
        }
    }
}
