/*
 * Settings installer asset that can be created from the Installers menu; its InstallBindings adds
 * no bindings.
 */
using UnityEngine;
using Zenject;
	
namespace Template.Nordemex
{
	[CreateAssetMenu(fileName = "ProjectSettingsInstaller", menuName = "Installers/ProjectSettingsInstaller")]
	public class ProjectSettingsInstaller : ScriptableObjectInstaller<ProjectSettingsInstaller>
	{
		
		
		public override void InstallBindings()
		{
			
		}
	}
}
