/*
 * Asset, created from the Installers menu, whose inspector fields hold each service's Settings.
 * Binding them as instances lets Zenject pass them to the services' Construct methods, such as
 * ProgressManager.Construct.
 */
using UnityEngine;
using Zenject;

namespace Template.Client
{
    [CreateAssetMenu(fileName = "ProjectSettingsInstaller", menuName = "Installers/ProjectSettingsInstaller")]
    public class ProjectSettingsInstaller : ScriptableObjectInstaller<ProjectSettingsInstaller>
    {
        public ClientManager.Settings clientManagerSettings;
        public CommManager.Settings commManagerSettings;
        public ProgressManager.Settings progressManagerSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(clientManagerSettings);
            Container.BindInstance(commManagerSettings);
            Container.BindInstance(progressManagerSettings);
        }

        
    }
}
