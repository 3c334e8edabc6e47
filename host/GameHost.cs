// The engine's part of the game's start, as Unity's project and scene contexts would play it: load the
// settings assets, build the project container and the scene container under it from the game's installers,
// create the scene's MonoBehaviours on new GameObjects and bind them, inject, initialize, then run frames.
// Engine scenes are not written, so the UI that a scene would wire stays empty (a test wires it between Load and Start).
using System;
using System.Collections.Generic;
using Template.Helpers;
using Template.Nordemex;
using UnityEngine;
using Zenject;

namespace Host
{
    public class GameHost
    {
        // The classes that src/ injects and no installer binds: a scene holds them
        public static readonly Type[] SceneBehaviours =
        {
            typeof(MenuManager), typeof(MenuEvents), typeof(AudioManager), typeof(Timer), typeof(GameSavedSettings),
            typeof(AnimHelper), typeof(UITabNavigator), typeof(PlayManager), typeof(TaskManager), typeof(LevelManager),
            typeof(LevelGUI), typeof(Template.Nordemex.PlayerGUI), typeof(TaskSelectionUI), typeof(IntroTaskPanel),
            typeof(SavePanel), typeof(ResultPanel), typeof(FinalResultPanel), typeof(DialogueUI), typeof(MentorSelectUI),
            typeof(AvatarPanel), typeof(NewUserPanel), typeof(OptionsGUI), typeof(LeaderboardPanel), typeof(LanguagePanel),
            typeof(Template.Core.ConnectingPanel), typeof(Template.Core.NetStatusPanel)
        };

        public Template.Client.ProjectSettingsInstaller clientSettingsInstaller = Load<Template.Client.ProjectSettingsInstaller>("Installers/Client/ProjectSettingsInstaller");
        public Template.Nordemex.ProjectSettingsInstaller projectSettingsInstaller = Load<Template.Nordemex.ProjectSettingsInstaller>("Installers/Nordemex/ProjectSettingsInstaller");
        public GameSettingsInstaller gameSettingsInstaller = Load<GameSettingsInstaller>("Installers/GameSettingsInstaller");
        public SceneStateSettingsInstaller sceneStateSettingsInstaller = Load<SceneStateSettingsInstaller>("Installers/SceneStateSettingsInstaller");

        public DiContainer projectContainer;
        public DiContainer sceneContainer;
        public GameObject scene;

        List<ITickable> tickables;
        List<IFixedTickable> fixedTickables;

        static T Load<T>(string path) where T : ScriptableObject
        {
            T asset = Resources.Load<T>(path);
            if (asset == null)
            {
                throw new InvalidOperationException("Settings asset " + path + " not found in Resources");
            }
            return asset;
        }

        public void Build()
        {
            Load();
            Start();
        }

        // Builds the containers and binds the scene's objects, not yet injected, as a loaded scene holds them
        public void Load()
        {
            projectContainer = new DiContainer();
            GameObject projectContext = new GameObject("ProjectContext");
            Install(projectContainer, clientSettingsInstaller, projectSettingsInstaller,
                projectContext.AddComponent<Template.Client.ProjectInstaller>(), projectContext.AddComponent<Template.Nordemex.ProjectInstaller>());
            projectContainer.ResolveRoots();
            Debug.Log("Project container built");

            sceneContainer = new DiContainer(projectContainer);
            scene = new GameObject("Scene");
            scene.SetActive(false);
            GameObject sceneContext = new GameObject("SceneContext");
            sceneContext.transform.SetParent(scene.transform);
            Install(sceneContainer, gameSettingsInstaller, sceneStateSettingsInstaller,
                sceneContext.AddComponent<GameInstaller>(), sceneContext.AddComponent<SceneStateInstaller>(), sceneContext.AddComponent<UISelectorInstaller>());

            foreach (Type type in SceneBehaviours)
            {
                sceneContainer.Bind(type).FromInstance(AddSceneObject(type));
            }
            // The sound sources that the scene's audio object holds
            AudioManager audioManager = scene.GetComponentInChildren<AudioManager>(true);
            audioManager.musicSource = audioManager.gameObject.AddComponent<AudioSource>();
            audioManager.effectSource = audioManager.gameObject.AddComponent<AudioSource>();
            audioManager.ambientSource = audioManager.gameObject.AddComponent<AudioSource>();
            audioManager.uiSource = audioManager.gameObject.AddComponent<AudioSource>();
            sceneContainer.Bind(typeof(TransitionPanel)).WithId("transitionPanel").FromInstance(AddSceneObject(typeof(TransitionPanel)));
        }

        // Injects the scene's objects, activates the scene and initializes
        public void Start()
        {
            sceneContainer.ResolveRoots();
            Debug.Log("Scene container built");

            scene.SetActive(true);

            foreach (IInitializable initializable in sceneContainer.ResolveAll<IInitializable>())
            {
                Run(initializable.Initialize);
            }
            tickables = sceneContainer.ResolveAll<ITickable>();
            fixedTickables = sceneContainer.ResolveAll<IFixedTickable>();
        }

        // Scriptable object installers first, then the MonoInstallers, each injected before it installs
        static void Install(DiContainer container, params IInstaller[] installers)
        {
            foreach (IInstaller installer in installers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
        }

        MonoBehaviour AddSceneObject(Type type)
        {
            GameObject gameObject = new GameObject(type.Name);
            gameObject.transform.SetParent(scene.transform);
            return (MonoBehaviour)gameObject.AddComponent(type);
        }

        // An exception is logged and the game goes on, as the engine does with one from a script
        static void Run(Action call)
        {
            try
            {
                call();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        // Runs frames until Application.Quit or the count; returns the frames run
        public int RunFrames(int count)
        {
            int frame = 0;
            for (; frame < count && !EngineLoop.quitRequested; frame++)
            {
                fixedTickables.ForEach(fixedTickable => Run(fixedTickable.FixedTick));
                tickables.ForEach(tickable => Run(tickable.Tick));
                EngineLoop.Frame();
            }
            return frame;
        }
    }
}
