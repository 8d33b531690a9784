/*
 * Initialize pushes one empty CompositeDisposable onto the caller's subscription stack. No workers
 * are added to it, so disposing it later releases nothing.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RestSharp;
using Clients.MenuApp.Enums;
using Plugin.AlroTra.App.Enums;
using Plugin.AlroTra.App.Extensions;
using Plugin.AlroTra.App.Extensions.MenuApp;

namespace Plugin.AlroTra.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable());
        }
    }
}
