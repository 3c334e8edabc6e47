/*
 * Settings asset, created from the Installers menu, that binds its two serialized settings objects
 * so GameInstaller and other classes can inject them.
 */
using UnityEngine;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
	[CreateAssetMenu(fileName = "GameSettingsInstaller", menuName = "Installers/EnterMode/GameSettingsInstaller")]
	public class GameSettingsInstaller : ScriptableObjectInstaller<GameSettingsInstaller>
	{
		public HelpersSettings helpersSettings;
		public GameSettings gameSettings;
		
		public override void InstallBindings()
		{
            Container.BindInstance(helpersSettings);
			Container.BindInstance(gameSettings);
		}
	}
}
