/*
 * Binds the three services as shared singletons; ClientManager is built at startup, and the others
 * when first injected.
 */
using Zenject;

namespace Template.Client
{
    public class ProjectInstaller : MonoInstaller<ProjectInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ClientManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CommManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProgressManager>().AsSingle();
        }
    }
}
