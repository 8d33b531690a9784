/*
 * Backs the MenuApp connection settings dialog. It loads the stored config into bindable fields,
 * lets the user check the credentials against the server, and saves only after a successful check.
 * Editing the server, client id or secret resets the access status to None, and Apply is enabled
 * only while the status is Success, so every edit must be checked again before saving. Network and
 * save work run through Observable.Start off the UI thread, and property writes go back through
 * the view's dispatcher.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Clients.MenuApp.Clients;
using Clients.MenuApp.Models;
using Microsoft.Extensions.Caching.Memory;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Helpers.Config;
using Plugin.AlroTra.App.Wpf.Enums;
using Plugin.AlroTra.App.Wpf.ValidationRules;
using Plugin.AlroTra.App.Wpf.Views.Configs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.AlroTra.App.Wpf.ViewModels.Configs;

public sealed class MenuAppConfiguratorViewModel : ReactiveObject, IValidatableViewModel
{
    private readonly CompositeDisposable _disposables;

    private readonly MenuAppConfiguratorView _view;
    private readonly IViewManager _viewManager;
    public ReactiveCommand<Unit, Unit> CloseCommand;

    [Reactive] public string Server { get; set; }

    [Reactive] public int ClientId { get; set; }

    [Reactive] public string ClientSecret { get; set; }

    [Reactive] public bool OpenDiagnostic { get; set; }

    [Reactive] public AccessStatus Access { get; set; }

    public ValidationContext ValidationContext { get; }

    /// <summary>
    /// The getter builds a new MenuAppConfig from the current fields on each read, so a command
    /// takes a snapshot at the moment it runs. The setter copies the same four fields back.
    /// </summary>
    public MenuAppConfig Config
    {
        get => new()
        {
            ClientId = ClientId,
            ClientSecret = ClientSecret,
            OpenDiagnostic = OpenDiagnostic,
            Server = Server
        };
        set
        {
            Server = value.Server;
            ClientSecret = value.ClientSecret;
            OpenDiagnostic = value.OpenDiagnostic;
            ClientId = value.ClientId;
        }
    }

    public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

    public ReactiveCommand<Unit, Unit> VerificationCommand { get; }

    public ReactiveCommand<Unit, Unit> ClientIdClearCommand { get; }
    public ReactiveCommand<Unit, Unit> ClientSecretClearCommand { get; }
    public ReactiveCommand<Unit, Unit> ServerClearCommand { get; }

    public MenuAppConfiguratorViewModel(IViewManager viewManager, MenuAppConfiguratorView view)
    {
        try
        {
            _viewManager = viewManager;
            _view = view;
            Config = PluginContext.MenuAppConfig;
            ValidationContext = new ValidationContext();

            VerificationCommand = ReactiveCommand.CreateFromObservable(CheckAccess, CanVerificationObservable);
            ApplyCommand = ReactiveCommand.CreateFromObservable(ConfigSave, CanApplyObservable);
            ClientIdClearCommand = ReactiveCommand.CreateFromObservable(ClientIdClear, CanClientIdClearObservable);
            ClientSecretClearCommand = ReactiveCommand.CreateFromObservable(ClientSecretClear, CanClientSecretClearObservable);
            ServerClearCommand = ReactiveCommand.CreateFromObservable(ServerClear, CanServerClearObservable);
            CloseCommand = ReactiveCommand.Create(PluginContext.ViewSession.Close);

            // WhenAnyValue emits the current values when subscribed. As a result, Access is set to
            // None right after loading and again on any later change to those three fields. Each
            // command's ThrownExceptions is subscribed so that failures are logged rather than
            // left unobserved.
            _disposables = new CompositeDisposable
            {
                this.WhenAnyValue(x => x.Server, x => x.ClientId, x => x.ClientSecret).Subscribe(ResetAccessStatus),
                VerificationCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                ApplyCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                ClientIdClearCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                ClientSecretClearCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                ServerClearCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message)),
                CloseCommand.ThrownExceptions.Subscribe(ex => Log.Error(ex, ex.Message))
            };
        }
        catch (Exception e)
        {
            // If any step of setup fails, the error is logged and the view session is closed.
            Log.Error(e, e.Message);
            PluginContext.ViewSession.Close();
        }
    }

    /// <summary>
    /// Apply requires Access to be Success, and only CheckAccess sets that value.
    /// </summary>
    public IObservable<bool> CanApplyObservable =>
        this.WhenAnyValue(x => x.Access)
            .Select(x => x == AccessStatus.Success);

    /// <summary>
    /// The client id can be cleared only while it is positive. Clearing sets it to 0, which
    /// disables the command again.
    /// </summary>
    public IObservable<bool> CanClientIdClearObservable =>
        this.WhenAnyValue(x => x.ClientId)
            .Select(item => item > 0);

    public IObservable<bool> CanClientSecretClearObservable =>
        this.WhenAnyValue(x => x.ClientSecret)
            .Select(item => !string.IsNullOrEmpty(item));

    public IObservable<bool> CanServerClearObservable =>
        this.WhenAnyValue(x => x.Server)
            .Select(item => !string.IsNullOrEmpty(item));

    /// <summary>
    /// Verification requires a server address that UriBuilder accepts and a non-blank secret.
    /// ClientId is not checked here.
    /// </summary>
    public IObservable<bool> CanVerificationObservable
    {
        get
        {
            return this.WhenAnyValue(x => x.Server, x => x.ClientSecret)
                .Select(x => new ServerAddressValidationRule().Validate(x.Item1).IsValid &&
                             new NotNullStringValidationRule().Validate(x.Item2).IsValid);
        }
    }

    /// <summary>
    /// Emits the field's validation state when subscribed and again on every change.
    /// </summary>
    public IObservable<ReactiveUI.Validation.States.IValidationState> ServerValidation =>
        this.WhenAnyValue(x => x.Server)
            .Select(x => new ServerAddressValidationRule().Validate(x));

    public IObservable<ReactiveUI.Validation.States.IValidationState> ClientSecretValidation =>
        this.WhenAnyValue(x => x.ClientSecret)
            .Select(new NotNullStringValidationRule().Validate);

    /// <summary>
    /// Requests a token with the current client id and secret on a background scheduler, then sets
    /// Access on the UI thread. The result is Fail if the response is unsuccessful, the body or its
    /// data is null, the status is not "OK", or the token is blank. Only a token that passes every
    /// check gives Success.
    /// </summary>
    public IObservable<Unit> CheckAccess() =>
        Observable.Start(() =>
        {
            // Read once so that the client and the request body use the same snapshot.
            var config = Config;

            var authClient = new AuthenticationClient(PluginContext.AppCache, Log.Logger, config);
            var resp = authClient.GetAuthToken(new AuthBody
            {
                ClientId = config.ClientId,
                ClientSecret = config.ClientSecret
            });

            _view.Dispatcher.Invoke(() =>
            {
                if (!resp.IsSuccessful)
                {
                    Access = AccessStatus.Fail;
                    return;
                }

                var authResp = resp.Data;

                if(authResp == null)
                {
                    Access = AccessStatus.Fail;
                    return;
                }

                if(authResp.Status != "OK")
                {
                    Access = AccessStatus.Fail;
                    return;
                }

                var authData = authResp.Data;

                if (authData == null)
                {
                    Access = AccessStatus.Fail;
                    return;
                }

                if (string.IsNullOrWhiteSpace(authData.Token))
                {
                    Access = AccessStatus.Fail;
                    return;
                }

                Access = AccessStatus.Success;
            });
        });

    /// <summary>
    /// Asks for permission first and does nothing if it is refused. Otherwise it saves the config
    /// through MenuAppConfigLoader, replaces the cached copy under MenuAppConfigKey with one that
    /// expires after one minute, and closes the view session.
    /// </summary>
    public IObservable<Unit> ConfigSave() =>
        Observable.Start(() =>
        {
            if (!_viewManager.ShowCheckPermissionPopup(_view))
                return;

            var config = Config;
            
            var loader = new MenuAppConfigLoader();

            loader.Save(config);

            // Removes any earlier entry under the key before the new config is added.
            PluginContext.AppCache.Remove(PluginContext.MenuAppConfigKey);
            PluginContext.AppCache.Add(PluginContext.MenuAppConfigKey, config, new MemoryCacheEntryOptions
                { AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(1) });

            PluginContext.ViewSession.Close();
        });

    /// <summary>
    /// The clear commands run on a background scheduler, so the property write is sent to the UI
    /// thread. Each write also triggers ResetAccessStatus.
    /// </summary>
    public IObservable<Unit> ClientIdClear() =>
        Observable.Start(() =>
        {
            _view.Dispatcher.Invoke(() => { ClientId = 0; });
        });

    public IObservable<Unit> ClientSecretClear() =>
        Observable.Start(() =>
        {
            _view.Dispatcher.Invoke(() => { ClientSecret = string.Empty; });
        });

    public IObservable<Unit> ServerClear() =>
        Observable.Start(() =>
        {
            _view.Dispatcher.Invoke(() => { Server = string.Empty; });
        });

    /// <summary>
    /// Receives the tuple from WhenAnyValue but does not use it: any change means the last check no
    /// longer applies.
    /// </summary>
    private void ResetAccessStatus((string, int, string) values)
    {
        Access = AccessStatus.None;
    }
}
