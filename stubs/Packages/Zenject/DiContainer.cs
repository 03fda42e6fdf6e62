// Stand-in for Zenject: DiContainer, which holds bindings, builds and caches instances, and injects
// [Inject] constructors, fields, properties and methods. A child container falls back to its parent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum Scope { Unset, Transient, Single, Cached }

    /// <summary>One binding statement: its contracts (open generic definitions allowed), id, how it builds, its scope.</summary>
    internal sealed class Binding
    {
        public readonly DiContainer Container;
        public readonly List<Type> Contracts;
        public object Id;
        public Type Concrete;          // null: each contract is its own concrete type
        public bool HasInstance;
        public object Instance;
        public Scope Scope;
        public bool NonLazy;
        public readonly Dictionary<Type, object> Cache = new Dictionary<Type, object>();

        public Binding(DiContainer container, IEnumerable<Type> contracts)
        {
            Container = container;
            Contracts = contracts.Distinct().ToList();
        }

        public bool Matches(Type contract, object id)
        {
            if (!Equals(Id, id)) return false;
            if (Contracts.Contains(contract)) return true;
            return contract.IsGenericType && Contracts.Contains(contract.GetGenericTypeDefinition());
        }

        public Type ConcreteFor(Type contract)
        {
            var concrete = Concrete ?? contract;
            if (concrete.IsGenericTypeDefinition)
            {
                if (!contract.IsGenericType) throw new ZenjectException($"Cannot close the open type {concrete} for {contract}.");
                concrete = concrete.MakeGenericType(contract.GetGenericArguments());
            }
            return concrete;
        }
    }

    public class DiContainer
    {
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly HashSet<Type> building = new HashSet<Type>();

        public DiContainer() : this(null) { }

        public DiContainer(DiContainer parent)
        {
            ParentContainer = parent;
            var self = new Binding(this, new[] { typeof(DiContainer) }) { HasInstance = true, Instance = this };
            bindings.Add(self);
        }

        public DiContainer ParentContainer { get; }

        // ---- binding ----

        internal Binding AddBinding(IEnumerable<Type> contracts, Type concrete = null, Scope scope = Scope.Unset)
        {
            var binding = new Binding(this, contracts) { Concrete = concrete, Scope = scope };
            bindings.Add(binding);
            return binding;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(AddBinding(new[] { typeof(TContract) }));
        public ConcreteIdBinderNonGeneric Bind<TContract1, TContract2>() => new ConcreteIdBinderNonGeneric(AddBinding(new[] { typeof(TContract1), typeof(TContract2) }));
        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes) => new ConcreteIdBinderNonGeneric(AddBinding(contractTypes));

        /// <summary>Binds every interface of T (not T itself) to T.</summary>
        public FromBinder BindInterfacesTo<T>() => BindInterfacesTo(typeof(T));
        public FromBinder BindInterfacesTo(Type type) => new FromBinder(AddBinding(type.GetInterfaces(), type));

        /// <summary>Binds T and every interface of T to T.</summary>
        public FromBinder BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));
        public FromBinder BindInterfacesAndSelfTo(Type type) => new FromBinder(AddBinding(type.GetInterfaces().Prepend(type), type));

        /// <summary>Binds a PlaceholderFactory subclass; its Create(param) builds a TContract with the param as an extra argument.</summary>
        public ScopeBinder BindFactory<TParam, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam, TContract> =>
            new ScopeBinder(AddBinding(new[] { typeof(TFactory) }, typeof(TFactory), Scope.Cached));

        // ---- resolving ----

        public T Resolve<T>() => (T)Resolve(typeof(T));
        public object Resolve(Type contract) => Resolve(contract, null, false);
        public T TryResolve<T>() where T : class => (T)Resolve(typeof(T), null, true);
        public object TryResolve(Type contract) => Resolve(contract, null, true);

        /// <summary>
        /// A List&lt;T&gt; contract is not filled with every binding of T here. It resolves only a
        /// binding made for the List type itself (or its open definition), unlike Zenject, which
        /// injects all matching instances into a List.
        /// </summary>
        internal object Resolve(Type contract, object id, bool optional)
        {
            var binding = FindBinding(contract, id, out var ambiguous);
            if (binding == null)
            {
                if (ambiguous) throw new ZenjectException($"Found multiple matches when only one was expected for type '{contract}'{IdText(id)}.");
                if (optional) return contract.IsValueType ? Activator.CreateInstance(contract) : null;
                throw new ZenjectException($"Unable to resolve '{contract}'{IdText(id)}.");
            }
            return binding.Container.Provide(binding, contract);
        }

        static string IdText(object id) => id == null ? "" : $" with ID '{id}'";

        Binding FindBinding(Type contract, object id, out bool ambiguous)
        {
            ambiguous = false;
            for (var c = this; c != null; c = c.ParentContainer)
            {
                var matches = c.bindings.Where(b => b.Matches(contract, id)).ToList();
                // A closed contract bound on its own wins over its open generic definition.
                if (matches.Count > 1) matches = matches.Where(b => b.Contracts.Contains(contract)).DefaultIfEmpty(matches[0]).ToList();
                if (matches.Count == 1) return matches[0];
                if (matches.Count > 1) { ambiguous = true; return null; }
            }
            return null;
        }

        /// <summary>Every instance bound in this container (not its parents) for the contract: the context's managers use it.</summary>
        internal List<T> ResolveAllLocal<T>() =>
            bindings.Where(b => b.Contracts.Contains(typeof(T))).Select(b => (T)Provide(b, typeof(T))).Distinct().ToList();

        internal IEnumerable<Binding> NonLazyBindings => bindings.Where(b => b.NonLazy).ToList();

        internal void ResolveNonLazy()
        {
            foreach (var b in NonLazyBindings)
            {
                var contract = b.Contracts.FirstOrDefault(t => !t.IsGenericTypeDefinition);
                if (contract != null) Provide(b, contract);
            }
        }

        internal object Provide(Binding binding, Type contract)
        {
            if (binding.HasInstance) return binding.Instance;
            var concrete = binding.ConcreteFor(contract);
            switch (binding.Scope)
            {
                case Scope.Single:
                    return Cached(singletons, concrete);
                case Scope.Cached:
                    return Cached(binding.Cache, concrete);
                default:
                    return Instantiate(concrete, null);
            }
        }

        object Cached(Dictionary<Type, object> cache, Type concrete)
        {
            if (cache.TryGetValue(concrete, out var existing)) return existing;
            // Stored before member injection, so that field and method injection may refer back to it.
            var instance = Construct(concrete, null);
            cache[concrete] = instance;
            Inject(instance, null);
            return instance;
        }

        // ---- building ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), null);
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            var args = extraArgs?.ToList();
            var instance = Construct(concreteType, args);
            Inject(instance, args);
            return instance;
        }

        object Construct(Type type, List<object> args)
        {
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
                throw new ZenjectException($"Cannot instantiate the abstract or open type '{type}'.");
            if (typeof(Component).IsAssignableFrom(type))
                throw new ZenjectException($"'{type}' is a component: use InstantiateComponent or InstantiatePrefab.");
            if (!building.Add(type)) throw new ZenjectException($"Circular dependency found while building '{type}'.");
            try
            {
                var ctor = ChooseConstructor(type);
                if (ctor == null)
                {
                    if (type.IsValueType) return Activator.CreateInstance(type);
                    throw new ZenjectException($"'{type}' has no usable constructor.");
                }
                var values = ctor.GetParameters().Select(p => ResolveParameter(p, args, type)).ToArray();
                try { return ctor.Invoke(values); }
                catch (TargetInvocationException e) { throw new ZenjectException($"Error while building '{type}': {e.InnerException?.Message}", e.InnerException ?? e); }
            }
            finally { building.Remove(type); }
        }

        static ConstructorInfo ChooseConstructor(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)));
            if (marked != null) return marked;
            var candidates = all.Where(c => c.IsPublic).ToList();
            if (candidates.Count == 0) candidates = all.Where(c => c.GetParameters().Length == 0).ToList();
            return candidates.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        }

        object ResolveParameter(ParameterInfo p, List<object> args, Type owner)
        {
            var attr = p.GetCustomAttribute<InjectAttribute>();
            if (TakeArg(args, p.ParameterType, out var value)) return value;
            var optional = (attr?.Optional ?? false) || p.HasDefaultValue;
            var resolved = ResolveFor(p.ParameterType, attr?.Id, optional, owner, p.Name);
            if (resolved == null && p.HasDefaultValue) return p.DefaultValue;
            return resolved;
        }

        static bool TakeArg(List<object> args, Type type, out object value)
        {
            value = null;
            if (args == null) return false;
            var index = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
            if (index < 0) return false;
            value = args[index];
            args.RemoveAt(index);
            return true;
        }

        object ResolveFor(Type type, object id, bool optional, Type owner, string member)
        {
            try { return Resolve(type, id, optional); }
            catch (ZenjectException e) when (!(e.InnerException is ZenjectException))
            {
                throw new ZenjectException($"{e.Message} (needed by {owner.Name}.{member})", e);
            }
        }

        // ---- injection ----

        sealed class InjectInfo
        {
            public readonly List<(MemberInfo member, InjectAttribute attr)> Members = new List<(MemberInfo, InjectAttribute)>();
            public readonly List<MethodInfo> Methods = new List<MethodInfo>();
            public bool IsEmpty => Members.Count == 0 && Methods.Count == 0;
        }

        static readonly Dictionary<Type, InjectInfo> infos = new Dictionary<Type, InjectInfo>();

        static InjectInfo InfoFor(Type type)
        {
            lock (infos)
            {
                if (infos.TryGetValue(type, out var info)) return info;
                info = new InjectInfo();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(flags))
                        if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a) info.Members.Add((f, a));
                    foreach (var p in t.GetProperties(flags))
                        if (p.GetCustomAttribute<InjectAttribute>() is InjectAttribute a) info.Members.Add((p, a));
                }
                foreach (var t in chain)
                    foreach (var m in t.GetMethods(flags))
                        if (m.IsDefined(typeof(InjectAttribute)) && !m.IsGenericMethodDefinition) info.Methods.Add(m);
                return infos[type] = info;
            }
        }

        /// <summary>Fills the [Inject] fields and properties of an object, then calls its [Inject] methods.</summary>
        public void Inject(object injectable) => Inject(injectable, null);

        /// <summary>
        /// Extra arguments that no constructor parameter, field, property or method parameter takes
        /// are dropped without a word in this stub, unlike Zenject, which throws on unused extra
        /// arguments.
        /// </summary>
        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) throw new ArgumentNullException(nameof(injectable));
            var info = InfoFor(injectable.GetType());
            if (info.IsEmpty) return;
            var args = extraArgs?.ToList();
            var owner = injectable.GetType();
            foreach (var (member, attr) in info.Members)
            {
                if (member is FieldInfo f)
                {
                    f.SetValue(injectable, TakeArg(args, f.FieldType, out var v) ? v : ResolveFor(f.FieldType, attr.Id, attr.Optional, owner, f.Name));
                }
                else
                {
                    var p = (PropertyInfo)member;
                    var value = TakeArg(args, p.PropertyType, out var v) ? v : ResolveFor(p.PropertyType, attr.Id, attr.Optional, owner, p.Name);
                    if (p.SetMethod != null) p.SetValue(injectable, value);
                    else p.DeclaringType.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(injectable, value);
                }
            }
            foreach (var m in info.Methods)
            {
                var values = m.GetParameters().Select(p => ResolveParameter(p, args, owner)).ToArray();
                try { m.Invoke(injectable, values); }
                catch (TargetInvocationException e) { throw new ZenjectException($"Error in {owner.Name}.{m.Name}: {e.InnerException?.Message}", e.InnerException ?? e); }
            }
        }

        /// <summary>Injects every component of a GameObject tree (inactive ones too), logging what fails.</summary>
        internal void InjectGameObject(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) InjectLogged(c);
        }

        internal void InjectLogged(Component c)
        {
            if (c is Transform || InfoFor(c.GetType()).IsEmpty) return;
            try { Inject(c); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Unity objects ----

        /// <summary>Clones a prefab and injects the clones before they wake.</summary>
        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            if (prefab == null) throw new ZenjectException("InstantiatePrefab: the prefab is null.");
            GameObject root = null;
            Engine.Instantiate(prefab, parentTransform, false, go =>
            {
                root = go;
                InjectGameObject(go);
            });
            return root;
        }

        /// <summary>Adds a component and injects it (it has woken by then, as with AddComponent).</summary>
        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            var c = gameObject.AddComponent<T>();
            Inject(c);
            return c;
        }
    }
}
