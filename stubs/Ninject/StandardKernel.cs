// Stand-in for Ninject (not served here): the kernel with the bindings the plug-in's start makes
// (To<TImpl> resolving constructor parameters, ToConstant, ToMethod) and Get<T>.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Activation;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        T Get<T>();

        object Get(Type service);
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public class StandardKernel : IKernel, IDisposable
    {
        private readonly Dictionary<Type, Func<IContext, object>> _bindings = new Dictionary<Type, Func<IContext, object>>();

        public IBindingToSyntax<T> Bind<T>() => new BindingToSyntax<T>(this);

        public T Get<T>() => (T)Get(typeof(T));

        public object Get(Type service)
        {
            Func<IContext, object> binding;
            lock (_bindings)
                _bindings.TryGetValue(service, out binding);
            if (binding != null)
                return binding(new Context(this));
            if (service.IsClass && !service.IsAbstract)
                return Create(service);
            throw new ActivationException($"No binding for {service.FullName}.");
        }

        public void Dispose()
        {
            lock (_bindings)
                _bindings.Clear();
        }

        private object Create(Type implementation)
        {
            var constructor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        private void Add(Type service, Func<IContext, object> binding)
        {
            // In this stub, a second binding for the same type replaces the first. Ninject keeps
            // both bindings, and Get then throws an ActivationException because more than one
            // binding matches.
            lock (_bindings)
                _bindings[service] = binding;
        }

        private sealed class Context : IContext
        {
            public Context(IKernel kernel) => Kernel = kernel;

            public IKernel Kernel { get; }
        }

        private sealed class BindingToSyntax<T> : IBindingToSyntax<T>
        {
            private readonly StandardKernel _kernel;

            public BindingToSyntax(StandardKernel kernel) => _kernel = kernel;

            public void To<TImplementation>() where TImplementation : T =>
                _kernel.Add(typeof(T), context => _kernel.Create(typeof(TImplementation)));

            public void ToConstant(T value) => _kernel.Add(typeof(T), context => value);

            public void ToMethod(Func<IContext, T> method) => _kernel.Add(typeof(T), context => method(context));
        }
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        /// <summary>
        /// In this stub, To, ToConstant and ToMethod return nothing, so no scope or condition can
        /// be chained after them. Ninject returns a syntax object for that chaining.
        /// </summary>
        void To<TImplementation>() where TImplementation : T;

        void ToConstant(T value);

        void ToMethod(Func<IContext, T> method);
    }
}
