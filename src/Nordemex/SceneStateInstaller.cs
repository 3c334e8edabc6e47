/*
 * Registers the scene state manager and one shared instance of each scene state class in the
 * container.
 */
using UnityEngine;
using Zenject;
using UniRx;
using Template.Helpers;

namespace Template.Nordemex
{
	public class SceneStateInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			InstallManager();
			InstallStates();
		}
		
		void InstallManager()
		{
			Container.BindInterfacesAndSelfTo<SceneStateManager>().AsSingle();
		}
		
		void InstallStates()
		{
			// A plain Bind registers each state by its class only, so unlike SceneStateManager
			// none of them is registered under its interfaces.
			Container.Bind<SceneStateInit>().AsSingle();
			Container.Bind<SceneStateMenu>().AsSingle();
			Container.Bind<SceneStateLogin>().AsSingle();
			Container.Bind<SceneStateLevelSelection>().AsSingle();
			Container.Bind<SceneStatePlay>().AsSingle();
			Container.Bind<SceneStateOptions>().AsSingle();
			Container.Bind<SceneStateResults>().AsSingle();
		}
	}
}
