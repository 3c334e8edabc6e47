// Stand-in for Zenject (Extenject): MonoBehaviour and ScriptableObject installers. Injecting an installer gives it
// its Container (and its own [Inject] members); the host then calls InstallBindings.
using UnityEngine;

namespace Zenject
{
    public class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public class MonoInstaller : MonoInstallerBase { }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    public class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived> { }
}
