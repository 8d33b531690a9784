using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Components;
using ReactiveUI.Validation.Extensions;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Plugin.AlroTra.App.Extensions
{
    public static class ReactiveViewExtensions
    {
        /// <summary>
        /// Sets up the ToolTip on the given UI element to show the validation errors of the bound ViewModel property.
        /// </summary>
        /// <typeparam name="TView">Type of the View.</typeparam>
        /// <typeparam name="TViewModel">Type of the ViewModel.</typeparam>
        /// <typeparam name="TViewModelProperty">Type of the ViewModel property to validate.</typeparam>
        /// <param name="this">View instance to apply ToolTip to.</param>
        /// <param name="viewModel">The ViewModel of the property; the ValidationContext is read from the view's current ViewModel.</param>
        /// <param name="viewModelProperty">The ViewModel property whose validation errors are shown.</param>
        /// <param name="viewProperty">The View property to get the UI element to add ToolTip to from.</param>
        /// <returns>An IDisposable that will teardown the binding, disposing it will prevent the ToolTip from showing.</returns>
        public static IDisposable BindValidationToToolTip<TView, TViewModel, TViewModelProperty>(
            this TView @this,
            TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProperty>> viewModelProperty,
            Expression<Func<TView, FrameworkElement>> viewProperty)
            where TView : IViewFor<TViewModel>
            where TViewModel : ReactiveObject, IValidatableViewModel
        {
            // The UI element is resolved once, at call time. It must already exist, and later
            // replacement of that property is not followed.
            var methodInfo = viewProperty.Compile();

            var view = methodInfo.Invoke(@this);

            // The outer Switch follows ViewModel changes. Per validation entry, the inner Switch
            // keeps only the newest CombineLatest over validations of viewModelProperty. Only
            // BasePropertyValidation<TViewModel, string> entries count.
            return @this.WhenAnyValue(v => v.ViewModel)
                .Select(
                    vm => vm.ValidationContext.Validations
                        .ToObservable()
                        .Select(
                            _ => Observable.CombineLatest(
                                vm.ValidationContext.Validations
                                    .OfType<BasePropertyValidation<TViewModel, string>>()
                                    .Where(x => x.ContainsProperty(viewModelProperty, false))
                                    .Select(x => x.ValidationStatusChange)))
                        .Switch())
                .Switch()
                .Select(
                    validations => string.Join(
                        Environment.NewLine,
                        validations
                            .Where(x => x.IsValid == false)
                            .SelectMany(x => x.Text)))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    validationText =>
                    {
                        // Empty text disables the ToolTip instead of showing an empty one.
                        if (string.IsNullOrEmpty(validationText))
                        {
                            ToolTipService.SetIsEnabled(view, false);
                            return;
                        }

                        ToolTipService.SetIsEnabled(view, true);

                        ToolTipService.SetToolTip(view, validationText);
                    });
        }
    }
}
