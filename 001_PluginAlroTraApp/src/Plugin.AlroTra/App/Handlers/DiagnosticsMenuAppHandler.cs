/*
 * Adds a plugin-menu button that opens a diagnostics window for the MenuApp integration. When the
 * configuration asks for it, the window also opens automatically at cafe session opening if any
 * check fails. Diagnostic returns four items in a fixed order: payment type setup, plugin user
 * credentials, host reachability and correctness of the client parameters, and the last two come
 * from one authentication token request. Both subscriptions live in one composite disposable, so
 * Dispose removes them together.
 */
using Clients.MenuApp.Interfaces;
using Clients.MenuApp.Models;
using Ninject;
using Plugin.AlroTra.App.Enums;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.AlroTra.App.Helpers;
using Plugin.AlroTra.App.Models;
using Plugin.AlroTra.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace Plugin.AlroTra.App.Handlers
{
    public sealed class DiagnosticsMenuAppHandler : IDisposable
    {
        /// <summary>
        /// Holds the menu button registration and the session-opening subscription, and disposing
        /// it releases both.
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Each label is looked up by key on every read rather than cached.
        /// </summary>
        private string MenuAppDiagnosticsString => CultureHelper.GetCultureString("string_diagnostics_menu_app");

        private string UserForPluginsString => CultureHelper.GetCultureString("string_user_for_plugins");

        private string SettingPaymentTypesString => CultureHelper.GetCultureString("string_setting_up_payment_types");

        private string HostAvailabilityMenuAppString => CultureHelper.GetCultureString("string_host_availability_menu_app");

        private string CheckInternetConnectionString => CultureHelper.GetCultureString("string_check_your_internet_connection");

        private string CorrectnessOfParametersString => CultureHelper.GetCultureString("string_correctness_of_parameters");

        private string DiscountPaymentTypeNotFoundString => CultureHelper.GetCultureString("string_payment_type_not_found_for_menu_app_discount");

        private string PluginUserNotFoundString => CultureHelper.GetCultureString("string_user_not_found_for_plugin_operation");

        internal DiagnosticsMenuAppHandler()
        {
            var subscription = new CompositeDisposable();

            subscription.Add(PluginContext.Operations.AddButtonToPluginsMenu(MenuAppDiagnosticsString, OpenMenuAppDiagnosticsButton));

            subscription.Add(PluginContext.Notifications.CafeSessionOpening.Subscribe(CafeSessionOpening));

            _subscription = subscription;
        }

        /// <summary>
        /// The notification delivers the printer first and the view manager second, so the values
        /// are put in the other order before the button handler is reused.
        /// </summary>
        private void CafeSessionOpening((IReceiptPrinter receiptPrinter, IViewManager viewManager) arg)
        {
            if (PluginContext.MenuAppConfig.OpenDiagnostic)
            {
                // Runs all checks, including the token request, synchronously in this handler; the
                // window opens only if at least one check reports Error.
                if (Diagnostic().Any(item => item.Status == DiagnosticsStatus.Error))
                {
                    OpenMenuAppDiagnosticsButton((arg.viewManager, arg.receiptPrinter));
                }
            }
        }

        private void OpenMenuAppDiagnosticsButton((IViewManager viewManager, IReceiptPrinter _) arg)
        {
            try
            {
                // The view gets the Diagnostic method itself rather than a list that has already
                // been computed.
                PluginContext.ViewSession.ShowView(() => new DiagnosticsMenuAppView(Diagnostic));
            }
            catch (Exception exception)
            {
                // Failures while opening the view are logged and swallowed so the menu action does
                // not throw.
                Log.Error(exception, exception.Message);
            }
        }

        private IEnumerable<DiagnosticsItem> Diagnostic()
        {
            var diagnosticsItems = new List<DiagnosticsItem>();

            // A missing discount payment type is reported as an error; otherwise the item succeeds
            // with empty information.
            var discountPaymentType = PluginContext.Operations.GetMenuAppDiscountPaymentType();

            if (discountPaymentType == null)
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = SettingPaymentTypesString,
                    Status = DiagnosticsStatus.Error,
                    Information = DiscountPaymentTypeNotFoundString
                });
            }
            else
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = SettingPaymentTypesString,
                    Status = DiagnosticsStatus.Success,
                    Information = string.Empty
                });
            }

            // Null credentials mean no user is set for plugin operations; SubmitChanges passes
            // these same credentials when it submits edits.
            if (PluginContext.Credentials == null)
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = UserForPluginsString,
                    Status = DiagnosticsStatus.Error,
                    Information = PluginUserNotFoundString
                });
            }
            else
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = UserForPluginsString,
                    Status = DiagnosticsStatus.Success,
                    Information = string.Empty
                });
            }

            var authBody = new AuthBody
            {
                ClientId = PluginContext.MenuAppConfig.ClientId,
                ClientSecret = PluginContext.MenuAppConfig.ClientSecret
            };

            // Each Diagnostic call makes a new token request with the configured client id and
            // secret, through the authentication client resolved from the kernel.
            var response = PluginContext.Kernel.Get<IAuthenticationClient>().GetAuthToken(authBody);

            // RestSharp reports status code 0 when no HTTP response arrived, which is treated here
            // as the host being unreachable.
            if (response.StatusCode == 0)
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = HostAvailabilityMenuAppString,
                    Status = DiagnosticsStatus.Error,
                    Information = CheckInternetConnectionString
                });
            }
            else
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = HostAvailabilityMenuAppString,
                    Status = DiagnosticsStatus.Success,
                    Information = string.Empty
                });
            }

            // IsSuccessful is also false for status 0, so an unreachable host fails both checks; a
            // reachable host that rejects the credentials, say with 401, passes the availability
            // check but fails this one.
            if (!response.IsSuccessful)
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = CorrectnessOfParametersString,
                    Status = DiagnosticsStatus.Error,
                    Information = string.Empty
                });
            }
            else
            {
                diagnosticsItems.Add(new DiagnosticsItem
                {
                    Name = CorrectnessOfParametersString,
                    Status = DiagnosticsStatus.Success,
                    Information = string.Empty
                });
            }

            return diagnosticsItems;
        }

        public void Dispose()
        {
            // Removes the menu button and stops the session-opening notifications.
            _subscription.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
