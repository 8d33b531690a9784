// Stand-in for ReactiveUI.Validation (not served here): the validation context of a view model, its components
// and their states, as far as the plug-in's view models and view extensions use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using ReactiveUI.Validation.Collections;
using ReactiveUI.Validation.Components.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.States;

namespace ReactiveUI.Validation.Abstractions
{
    public interface IValidatableViewModel
    {
        ValidationContext ValidationContext { get; }
    }
}

namespace ReactiveUI.Validation.Contexts
{
    /// <summary>
    /// This stub context only keeps a list of components. Unlike ReactiveUI.Validation's context,
    /// it computes no combined IsValid or Text and offers no Valid observable, so nothing here
    /// reacts when a component's state changes.
    /// </summary>
    public class ValidationContext : IDisposable
    {
        private readonly List<IValidationComponent> _validations = new List<IValidationComponent>();

        public IReadOnlyList<IValidationComponent> Validations => _validations;

        public void Add(IValidationComponent validation) => _validations.Add(validation);

        public void Dispose() => _validations.Clear();
    }
}

namespace ReactiveUI.Validation.Components.Abstractions
{
    public interface IValidationComponent
    {
        IObservable<IValidationState> ValidationStatusChange { get; }
    }
}

namespace ReactiveUI.Validation.Components
{
    public abstract class BasePropertyValidation<TViewModel, TProperty> : IValidationComponent
    {
        private readonly HashSet<string> _propertyNames = new HashSet<string>();

        public abstract IObservable<IValidationState> ValidationStatusChange { get; }

        public bool ContainsProperty<TProp>(Expression<Func<TViewModel, TProp>> property, bool exclusively = false) =>
            _propertyNames.Contains(Name(property)) && (!exclusively || _propertyNames.Count == 1);

        protected void AddProperty<TProp>(Expression<Func<TViewModel, TProp>> property) => _propertyNames.Add(Name(property));

        private static string Name(LambdaExpression property) => ((MemberExpression)property.Body).Member.Name;
    }
}

namespace ReactiveUI.Validation.Collections
{
    public interface IValidationText : IEnumerable<string>
    {
    }

    public sealed class ValidationText : IValidationText
    {
        private readonly List<string> _texts = new List<string>();

        public ValidationText(params string[] texts) => _texts.AddRange(texts);

        public IEnumerator<string> GetEnumerator() => _texts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ReactiveUI.Validation.States
{
    public interface IValidationState
    {
        bool IsValid { get; }

        IValidationText Text { get; }
    }

    public class ValidationState : IValidationState
    {
        public static readonly IValidationState Valid = new ValidationState(true, string.Empty);

        public ValidationState(bool isValid, string text)
        {
            IsValid = isValid;
            Text = string.IsNullOrEmpty(text) ? new ValidationText() : new ValidationText(text);
        }

        public bool IsValid { get; }

        public IValidationText Text { get; }
    }
}

namespace ReactiveUI.Validation.Extensions
{
    /// <summary>The namespace the plug-in's view extensions import; none of its members are used there.</summary>
    public static class ValidationContextExtensions
    {
    }
}
