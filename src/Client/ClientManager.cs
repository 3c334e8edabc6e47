/*
 * Shared client state: the node, lesson, game and content the player has picked, the selected
 * level, and the names of the scenes in the build. Construct receives the settings from
 * ProjectSettingsInstaller and reads the build's scene list once, so SceneExists answers from that
 * cached list. The sprite helpers fetch images from the configured SpriteSettings by description.
 */
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Client
{
    public class ClientManager
    {
        public Node selectedNode; 
        public Game selectedGame; 
        public Lesson selectedLesson; 
        public int selectedContentId;

        public int selectedLevel = 1;

        public Settings settings;

        private DataManager dataManager;
        
        private List<string> scenesInBuild = new List<string>();

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
            
            DetermineScenes();
        }

        private void DetermineScenes()
        {
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings; i++)
            {
                string _path = UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i);
                int _lastSlash = _path.LastIndexOf("/");
                scenesInBuild.Add(_path.Substring(_lastSlash + 1, _path.LastIndexOf(".") - _lastSlash - 1));
            }
        }

        /// <summary>
        /// Matches exact, case-sensitive scene names as cut by DetermineScenes.
        /// </summary>
        public bool SceneExists(string sceneName)
        {
            return scenesInBuild.Contains(sceneName);
        }

        public void SelectNode(Node node)
        {
            selectedNode = node; 
        }

        public void SelectLesson(Lesson lesson)
        {
            selectedLesson = lesson;
            // Selecting a lesson also selects its game, so the two stay paired; a null lesson
            // throws here.
            selectedGame = lesson.game;
        }
        
        public Sprite ReturnDefaultPlayerAvatarSprite()
        {
            // Uses the first sprite registered under that description.
            return settings.spriteSettings.ReturnSprites("default-avatar")[0];
        }
        
        public Sprite ReturnDefaultBackColorSprite()
        {
            return settings.spriteSettings.ReturnSprites("default-backColor")[0];
        }

        public Sprite ReturnSprite(string description, int index)
        {
            return settings.spriteSettings.ReturnSprites(description)[index];
        }

        [System.Serializable]
        public class Settings
        {
            public string initScene;
            public string profileImagePath;
            public SpriteSettings spriteSettings;
        }
    }
}
