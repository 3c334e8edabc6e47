// Stand-in for Zenject (Extenject): a small working DI container with the binding calls the game's installers make.
// Lookups fall back to the parent container; singles are cached before member injection; FromInstance objects
// are injected once, at ResolveRoots() or on first resolve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class BindingId
    {
        public BindingId(Type type, object identifier) { Type = type; Identifier = identifier; }
        public Type Type { get; }
        public object Identifier { get; }
        public override string ToString() { return Identifier == null ? Type.ToString() : Type + " (id '" + Identifier + "')"; }
    }

    internal class Binding
    {
        public List<Type> Contracts;
        public Type Concrete;
        public object Id;
        public bool Single, NonLazy, HasInstance, Made, Building;
        public object Instance;
        public UnityEngine.Object Prefab;
        public Action<Binding, object> OnBuilt;
    }

    public class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal readonly Binding Binding;
        internal readonly DiContainer Container;

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, Binding binding)
        {
            Container = container;
            Binding = binding;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsSingle() { Binding.Single = true; return this; }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder NonLazy() { Binding.NonLazy = true; return this; }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithId(object id) { Binding.Id = id; return this; }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(object instance)
        {
            Binding.HasInstance = true;
            Binding.Instance = instance;
            Container.QueueForInject(instance);
            return this;
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal ConcreteIdBinderGeneric(DiContainer container, Binding binding) : base(container, binding) { }
    }

    public class FactoryToChoiceIdBinder<TContract> : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FactoryToChoiceIdBinder(DiContainer container, Binding binding) : base(container, binding) { }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Binding.Prefab = prefab;
            return this;
        }
    }

    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MemberInfo[]> injectMembers = new Dictionary<Type, MemberInfo[]>();

        readonly DiContainer parent;
        readonly List<Binding> bindings = new List<Binding>();
        readonly List<object> pending = new List<object>();

        public DiContainer() { }
        public DiContainer(DiContainer parent) { this.parent = parent; }

        public IEnumerable<BindingId> AllContracts
        {
            get { return bindings.SelectMany(b => b.Contracts.Select(t => new BindingId(t, b.Id))).ToList(); }
        }

        // ---- binding ----

        Binding Add(Type concrete, IEnumerable<Type> contracts)
        {
            var binding = new Binding { Concrete = concrete, Contracts = contracts.Distinct().ToList() };
            bindings.Add(binding);
            return binding;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(this, Add(typeof(TContract), new[] { typeof(TContract) }));
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder Bind(Type contract)
        {
            return new ScopeConcreteIdArgConditionCopyNonLazyBinder(this, Add(contract, new[] { contract }));
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder BindInterfacesAndSelfTo<T>()
        {
            var type = typeof(T);
            return new ScopeConcreteIdArgConditionCopyNonLazyBinder(this, Add(type, new[] { type }.Concat(type.GetInterfaces())));
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public FactoryToChoiceIdBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
        {
            var binding = Add(typeof(TFactory), new[] { typeof(TFactory) });
            binding.Single = true;
            binding.OnBuilt = (b, factory) =>
            {
                ((TFactory)factory).container = this;
                ((TFactory)factory).prefab = b.Prefab;
            };
            return new FactoryToChoiceIdBinder<TContract>(this, binding);
        }

        internal void QueueForInject(object instance)
        {
            if (instance != null && !pending.Any(p => ReferenceEquals(p, instance)))
                pending.Add(instance);
        }

        // ---- resolving ----

        public T Resolve<T>() { return (T)Resolve(typeof(T)); }
        public object Resolve(Type contract) { return ResolveFor(contract, null, null); }
        public T ResolveId<T>(object id) { return (T)ResolveId(typeof(T), id); }
        public object ResolveId(Type contract, object id) { return ResolveFor(contract, id, null); }

        object ResolveFor(Type contract, object id, Type forType)
        {
            if (contract == typeof(DiContainer) && id == null)
                return this;
            for (var container = this; container != null; container = container.parent)
            {
                // The first matching binding in the nearest container is used, while Zenject
                // throws a ZenjectException when a single resolve matches more than one binding.
                var binding = container.bindings.Find(b => Equals(b.Id, id) && b.Contracts.Contains(contract));
                if (binding != null)
                    return container.Get(binding);
            }
            throw new ZenjectException("Unable to resolve '" + contract + "'" + (id == null ? "" : " with id '" + id + "'")
                + (forType == null ? "" : " while building or injecting '" + forType + "'"));
        }

        public List<T> ResolveAll<T>()
        {
            var chain = new List<DiContainer>();
            for (var container = this; container != null; container = container.parent)
                chain.Insert(0, container);
            var result = new List<T>();
            foreach (var container in chain)
                foreach (var binding in container.bindings.ToList())
                    if (binding.Id == null && binding.Contracts.Contains(typeof(T)))
                    {
                        object instance = container.Get(binding);
                        if (!result.Any(r => ReferenceEquals(r, instance)))
                            result.Add((T)instance);
                    }
            return result;
        }

        public void ResolveRoots()
        {
            while (pending.Count > 0)
                Inject(pending[0]);
            foreach (var binding in bindings.ToList())
                if (binding.NonLazy)
                    Get(binding);
        }

        object Get(Binding binding)
        {
            if (binding.HasInstance)
            {
                int index = pending.FindIndex(p => ReferenceEquals(p, binding.Instance));
                if (index >= 0)
                    Inject(binding.Instance);
                return binding.Instance;
            }
            if (binding.Single && binding.Made)
                return binding.Instance;
            if (binding.Building)
                throw new ZenjectException("Circular dependency through the constructor of '" + binding.Concrete + "'");
            binding.Building = true;
            try
            {
                return Instantiate(binding.Concrete, instance =>
                {
                    if (binding.Single)
                    {
                        binding.Instance = instance;
                        binding.Made = true;
                    }
                    binding.OnBuilt?.Invoke(binding, instance);
                });
            }
            finally { binding.Building = false; }
        }

        object Instantiate(Type type, Action<object> built)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new ZenjectException("Cannot build '" + type + "': it is abstract or an interface and has no instance bound");
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var publicOnes = constructors.Where(c => c.IsPublic).ToList();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? publicOnes.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            object instance;
            if (constructor == null)
                instance = Activator.CreateInstance(type);
            else
                instance = constructor.Invoke(constructor.GetParameters()
                    .Select(p => ResolveFor(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, type)).ToArray());
            built(instance);
            Inject(instance);
            return instance;
        }

        // ---- injection ----

        public void Inject(object injectable)
        {
            int index = pending.FindIndex(p => ReferenceEquals(p, injectable));
            if (index >= 0)
                pending.RemoveAt(index);
            var type = injectable.GetType();
            foreach (var member in InjectMembers(type))
            {
                object id = member.GetCustomAttribute<InjectAttribute>().Id;
                if (member is FieldInfo field)
                    field.SetValue(injectable, ResolveFor(field.FieldType, id, type));
                else if (member is PropertyInfo property)
                    property.SetValue(injectable, ResolveFor(property.PropertyType, id, type));
                else
                {
                    var method = (MethodInfo)member;
                    var arguments = method.GetParameters()
                        .Select(p => ResolveFor(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, type)).ToArray();
                    // An exception inside an inject method (a scene reference left unwired) is logged, as the engine
                    // logs one from a script, and the object stays bound
                    try { method.Invoke(injectable, arguments); }
                    catch (TargetInvocationException exception) { Debug.LogException(exception.InnerException); }
                }
            }
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        // Fields and properties from base class to most derived, then methods from base class to most derived.
        static MemberInfo[] InjectMembers(Type type)
        {
            lock (injectMembers)
            {
                if (injectMembers.TryGetValue(type, out var members))
                    return members;
                var chain = new List<Type>();
                for (var t = type; t != null; t = t.BaseType)
                    chain.Insert(0, t);
                var values = chain.SelectMany(t => t.GetFields(Members).Cast<MemberInfo>().Concat(t.GetProperties(Members)));
                var methods = chain.SelectMany(t => t.GetMethods(Members));
                members = values.Concat(methods).Where(m => m.IsDefined(typeof(InjectAttribute))).ToArray();
                injectMembers[type] = members;
                return members;
            }
        }
    }
}
