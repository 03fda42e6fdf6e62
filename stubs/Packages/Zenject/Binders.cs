// Stand-in for Zenject: the fluent binders that Bind, BindInterfaces(AndSelf)To and BindFactory return.
using System;

namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly Binding Binding;
        internal NonLazyBinder(Binding binding) { Binding = binding; }

        /// <summary>Builds the instance when the context starts instead of on first injection.</summary>
        public NonLazyBinder NonLazy()
        {
            Binding.NonLazy = true;
            return this;
        }
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(Binding binding) : base(binding) { }

        /// <summary>One instance per concrete type in this container, shared by every binding that uses AsSingle.</summary>
        public NonLazyBinder AsSingle() => WithScope(Scope.Single);
        /// <summary>One instance for this binding.</summary>
        public NonLazyBinder AsCached() => WithScope(Scope.Cached);
        /// <summary>A new instance for every injection.</summary>
        public NonLazyBinder AsTransient() => WithScope(Scope.Transient);

        NonLazyBinder WithScope(Scope scope)
        {
            Binding.Scope = scope;
            return this;
        }
    }

    public class FromBinder : ScopeBinder
    {
        internal FromBinder(Binding binding) : base(binding) { }

        public ScopeBinder FromInstance(object instance)
        {
            Binding.HasInstance = true;
            Binding.Instance = instance;
            return this;
        }
    }

    public class ConcreteIdBinderNonGeneric : FromBinder
    {
        internal ConcreteIdBinderNonGeneric(Binding binding) : base(binding) { }

        public ConcreteIdBinderNonGeneric WithId(object identifier)
        {
            Binding.Id = identifier;
            return this;
        }

        public FromBinder To<TConcrete>() => To(typeof(TConcrete));

        /// <summary>The concrete type to build; an open generic definition is closed with the requested contract's arguments.</summary>
        public FromBinder To(Type concreteType)
        {
            foreach (var contract in Binding.Contracts)
                if (!IsAssignable(contract, concreteType))
                    throw new ZenjectException($"'{concreteType}' does not derive from or implement '{contract}'.");
            Binding.Concrete = concreteType;
            return this;
        }

        static bool IsAssignable(Type contract, Type concrete)
        {
            if (contract.IsAssignableFrom(concrete)) return true;
            if (!contract.IsGenericTypeDefinition) return false;
            for (var t = concrete; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == contract) return true;
            foreach (var i in concrete.GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == contract) return true;
            return false;
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteIdBinderNonGeneric
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding) { }

        public new ConcreteIdBinderGeneric<TContract> WithId(object identifier)
        {
            base.WithId(identifier);
            return this;
        }

        public new FromBinder To<TConcrete>() where TConcrete : TContract => To(typeof(TConcrete));

        public ScopeBinder FromInstance(TContract instance) => base.FromInstance(instance);
    }
}
