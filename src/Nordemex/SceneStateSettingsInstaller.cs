/*
 * Settings asset for the scene states, created from the Installers menu. It binds the state
 * manager's settings and each state's settings so that the matching classes can inject them, and
 * its fields are edited in the inspector.
 */
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
	[CreateAssetMenu(fileName = "SceneStateSettingsInstaller", menuName = "Installers/EnterMode/SceneStateSettingsInstaller")]
	public class SceneStateSettingsInstaller : ScriptableObjectInstaller<SceneStateSettingsInstaller>
	{
		public SceneStateManager.Settings sceneStateManagerSettings;
		
		public SceneStateLogin.Settings sceneStateLoginSettings;
		public SceneStateMenu.Settings sceneStateMenuSettings;
        public SceneStateLevelSelection.Settings sceneStateLevelSelectionSettings;
        public SceneStatePlay.Settings sceneStatePlaySettings;
		public SceneStateOptions.Settings sceneStateOptionsSettings;
		public SceneStateResults.Settings sceneStateResultsSettings;
		
		public override void InstallBindings()
		{
			// BindInstance registers each object under its declared type, so each state class
			// resolves only its own nested Settings block.
			Container.BindInstance(sceneStateManagerSettings);
			
			Container.BindInstance(sceneStateLoginSettings);
			Container.BindInstance(sceneStateMenuSettings);
			Container.BindInstance(sceneStateLevelSelectionSettings);
			Container.BindInstance(sceneStatePlaySettings);
			Container.BindInstance(sceneStateOptionsSettings);
			Container.BindInstance(sceneStateResultsSettings);
		}
	}
}
