using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
using Template.Helpers;
using Template.Nordemex;
using Template.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one world of objects, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts with an empty engine world and its own save folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath;

        protected GameTest()
        {
            EngineLoop.Reset();
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dataPath;
        }

        // A free port on this machine, for a server stand-in
        protected static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Frame();
            }
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }
    }

    /// <summary>
    /// The game as the host joins it, with what a scene holds supplied by the test: menu panels and their items,
    /// the UI children that a component's fields name, the components of a factory's placeholder prefab.
    /// </summary>
    public abstract class SceneTest : GameTest
    {
        protected GameHost host = new GameHost();

        protected T Get<T>() => host.sceneContainer.Resolve<T>();
        protected SceneStateManager States => Get<SceneStateManager>();

        protected MenuPanel loginPanel, menuPanel;

        // Loads the scene, supplies what it holds (its objects' UI, the menu panels with their items, the components of
        // the prefabs), then starts the game
        protected void StartScene(Action<GameHost> configure = null)
        {
            configure?.Invoke(host);
            host.Load();
            GameObject scene = host.scene;
            foreach (MonoBehaviour behaviour in scene.GetComponentsInChildren<MonoBehaviour>(true).Where(behaviour => GameHost.SceneBehaviours.Contains(behaviour.GetType())))
            {
                Wire(behaviour);
            }
            // The overlays and pop-ups start hidden
            scene.GetComponentInChildren<ConnectingPanel>(true).gameObject.SetActive(false);
            scene.GetComponentInChildren<NetStatusPanel>(true).gameObject.SetActive(false);
            MentorSelectUI mentorSelect = scene.GetComponentInChildren<MentorSelectUI>(true);
            mentorSelect.gameObject.SetActive(false);
            NewUserPanel newUser = scene.GetComponentInChildren<NewUserPanel>(true);
            newUser.usernameInputField.transform.SetParent(newUser.inputFieldParent);
            mentorSelect.mentorDialogue = Add<DialogueItem>(mentorSelect);
            mentorSelect.playerDialogue = Add<DialogueItem>(mentorSelect);

            loginPanel = Panel("login", "usernameInput", "passwordInput", "userList", "loginButton", "newUserButton", "exitButton");
            Add<CustomDropdownList>(loginPanel.menuPanelItems[2]).settings.itemPrefab = Prefab<CustomDropdownItem>(new GameObject("item")).gameObject;
            Panel("loginFailed", "failedLoginOkButton");
            menuPanel = Panel("menu", "playButton", "optionsButton", "helpButton", "leaderboardButton", "logoutButton", "exitButton", "userNameTxt");
            Panel("helpPanel", "closeHelpButton");
            Panel("confirmExitGame", "yesButton", "noButton");
            Panel("levelSelection", "backButton", "finalResultButton");
            Panel("options", "exitLevelButton");

            GameSettings gameSettings = host.gameSettingsInstaller.gameSettings;
            Prefab<AvatarItem>(gameSettings.avatarPanelSettings.avatarItemPrefab);
            Prefab<DialogueItem>(gameSettings.dialogueUISettings.dialogueItemPrefab);
            Prefab<MentorSelectItem>(gameSettings.mentorSelectUISettings.mentorSelectItemPrefab);
            Prefab<ResultItem>(gameSettings.resultPanelSettings.resultItemPrefab);
            Prefab<FinalResultItem>(gameSettings.finalResultPanelSettings.resultItemPrefab);
            host.Start();
        }

        // A child carrying a new component, wired before it wakes
        protected static T Add<T>(Component parent) where T : Component => (T)Add(parent, typeof(T));

        static Component Add(Component parent, Type type)
        {
            GameObject child = new GameObject(type.Name);
            child.SetActive(false);
            child.transform.SetParent(parent.transform);
            Component component = type == typeof(Transform) ? child.transform : Wire(child.AddComponent(type));
            child.SetActive(true);
            return component;
        }

        // Gives a component the UI children that its empty fields name, as a scene wires them
        protected static T Wire<T>(T component) where T : Component
        {
            foreach (FieldInfo field in component.GetType().GetFields().Where(field => field.GetValue(component) == null))
            {
                Type type = field.FieldType;
                if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(ClearChildren) || typeof(UIBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    Component child = Add(component, type == typeof(GameObject) ? typeof(Transform) : type);
                    field.SetValue(component, type == typeof(GameObject) ? child.gameObject : child);
                }
            }
            return component;
        }

        protected static List<T> Children<T>(Component parent, int count) where T : Component => Enumerable.Range(0, count).Select(i => Add<T>(parent)).ToList();

        // The component that a factory's placeholder prefab carries
        protected static T Prefab<T>(GameObject prefab) where T : Component => Wire(prefab.AddComponent<T>());

        // A menu panel whose items each carry a button, an input field and a text
        protected MenuPanel Panel(string description, params string[] items)
        {
            MenuPanel panel = new GameObject(description).AddComponent<MenuPanel>();
            panel.description = description;
            foreach (string item in items)
            {
                GameObject itemObject = Add<Button>(panel).gameObject;
                itemObject.AddComponent<TMP_InputField>();
                itemObject.AddComponent<TextMeshProUGUI>();
                itemObject.AddComponent<MenuPanelItem>().description = item;
            }
            host.sceneContainer.InjectGameObject(panel.gameObject);
            Get<MenuManager>().menuPanels.Add(panel);
            return panel;
        }
    }
}
