// Stand-in for Zenject (Extenject): the [Inject] attribute and the lifecycle/installer/factory interfaces.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        /// <summary>
        /// Zenject's InjectAttribute also has Optional and Source properties, but this stub has
        /// only Id, so neither can be set here.
        /// </summary>
        public object Id { get; set; }
    }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface IFixedTickable { void FixedTick(); }
    public interface IInstaller { void InstallBindings(); }

    public interface IValidatable { void Validate(); }
    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IPlaceholderFactory : IValidatable { }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }
}
