/*
 * Registers ReportManager as one shared instance, resolvable by its class and by its interfaces.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using UniRx;
using Template.Helpers;


namespace Template.Nordemex
{
	public class ProjectInstaller : MonoInstaller<ProjectInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<ReportManager>().AsSingle();
		}
	}
}
