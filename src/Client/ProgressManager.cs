/*
 * Applies a finished lesson's score to the player's progress. It keeps the best star count, then,
 * depending on the settings, completes the lesson and opens the next one. When the node's last
 * lesson is done, it completes the node and opens the next node. progressData must be loaded with
 * LoadProgressData first and is changed in place, so the caller's object sees the updates. In
 * offline mode it also moves the player's marker on CommManager's level map and passes the map to
 * SaveLevelDataLocally.
 */
using System.Linq;
using Newtonsoft.Json;
using Template.Helpers;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Template.Client
{
    public class ProgressManager
    {
        private ProgressData progressData;
        private Settings settings;

        private CommManager commManager;
        
        [Inject]
        public void Construct(Settings settings, CommManager commManager)
        {
            this.settings = settings;
            this.commManager = commManager;
        }

        public void LoadProgressData(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        public ProgressData ReturnProgressData()
        {
            return progressData;
        }

        /// <summary>
        /// Each lookup failure logs a warning and returns before anything changes, so an unknown
        /// node or lesson id leaves progress untouched.
        /// </summary>
        public void UpdateProgressFromScore(int selectedNodeId, int selectedLessonId, int newStars)
        {
            if (progressData == null)
            {
                Debug.LogWarning("progressData not exist");
                return;
            }
            
            NodeProgress _selectedNodeProgress = progressData.ReturnNodeById(selectedNodeId);
            if (_selectedNodeProgress == null)
            {
                Debug.LogWarning(selectedNodeId + " node not exists in progressData");
                return;
            }

            LessonProgress _selectedLessonProgress = _selectedNodeProgress.ReturnLessonById(selectedLessonId);
            if (_selectedLessonProgress == null)
            {
                Debug.LogWarning(selectedLessonId + " game not exists in progressData");
                return;
            }

            if (settings.debugOn)
            {
                Debug.Log("nodeId: " + selectedNodeId + " lessonId: " + selectedLessonId +  " new stars: " + newStars + " , previous score: " + _selectedLessonProgress.game.stars);
            }
            
            // Stars only rise: a stored 2 with a new score of 1 stays 2, while a new 3 replaces
            // it.
            if (_selectedLessonProgress.game.stars < newStars)
            {
                _selectedLessonProgress.game.stars = newStars;
            }
            
            // lessonProgress and nodeProgress are independent switches; with only nodeProgress on,
            // a node can complete while the lesson's game state stays as it was.
            if (settings.lessonProgress)
            {
                ProgressUpdate.UpdateGameState(_selectedLessonProgress.game, ItemState.complete);
                progressData.MakeNextLessonAvailable(_selectedLessonProgress, _selectedNodeProgress);
            }

            if (settings.nodeProgress)
            { 
                // Compares by reference with the list's last entry; lessons holds at least the
                // selected lesson here, so Last has an element.
                if (_selectedLessonProgress == _selectedNodeProgress.lessons.Last())
                {
                    ProgressUpdate.UpdateNodeState(_selectedNodeProgress, ItemState.complete);
                    // Passing true twice moves currentNodeId to the new node and opens its first
                    // game.
                    bool _madeNextNodeAvailable = progressData.MakeNextNodeAvailable(_selectedNodeProgress, true, true, settings.useStopNode, settings.stopNodeIndex);

                    if (_madeNextNodeAvailable)
                    {
                        // offline updating of player's levelData
                        if (commManager.settings.offlineMode)
                        {
                            LevelData _levelData = commManager.ReturnLevelData();
                            LevelData.NodeData _newNodeData = _levelData.ReturnNodeData(_selectedNodeProgress.nodeId);
                            LevelData.NodeData _oldNodeData = new LevelData.NodeData(); 
                            
                           PlayerNode.Settings _playerSettings = new PlayerNode.Settings();
                            
                            // remove player's name from old node
                            foreach (LevelData.NodeData nodeData in _levelData.nodes)
                            {
                                // Finds the first node whose players include the current user,
                                // matched by userId; the loop stops there, so only one old entry
                                // is removed.
                                if (nodeData != null && nodeData.players != null && nodeData.players.Any())
                                {
                                    _playerSettings = nodeData.players.FirstOrDefault(player => player.userId == commManager.ReturnPlayerData().userDetails.userId);
                                    
                                    if (_playerSettings != null)
                                    {
                                        _oldNodeData = nodeData;
                                        break;
                                    }
                                }
                            }
                            // When no node matched, _oldNodeData is a fresh node with an empty
                            // list, so nothing is removed and a new entry is made for the user.
                            if (_oldNodeData.players != null && _oldNodeData.players.Contains(_playerSettings))
                            {
                                _oldNodeData.players.Remove(_playerSettings);
                            }
                            else
                            {
                                _playerSettings = new PlayerNode.Settings { userId = commManager.ReturnPlayerData().userDetails.userId, userAvatarSettings = commManager.userDataSet.userAvatarSettings };
                            }
                            
                            // add player's name to new node
                            int _nodeIndex = _levelData.nodes.IndexOf(_newNodeData) + 1;
                            // When the completed node is last on the map, nothing is added or
                            // saved.
                            if (_nodeIndex < _levelData.nodes.Count)
                            {
                                LevelData.NodeData _nodeData = _levelData.nodes[_nodeIndex];

                                // A null players list is replaced with an empty one before the
                                // entry is added.
                                if (_nodeData.players == null)
                                {
                                    _nodeData.players = new System.Collections.Generic.List<PlayerNode.Settings>();
                                }
                                
                                _nodeData.players.Add(_playerSettings);

                                RootLevelData _rootLevelData = new RootLevelData(_levelData);

                                if (settings.debugOn)
                                {
                                    Debug.Log("Updated levelData:\n" + JsonConvert.SerializeObject(_rootLevelData));
                                }
                                
                                SaveLevelDataLocally(_rootLevelData);
                            }
                        }
                    }
                }
            }
        }

       
        public void SaveProgressDataLocally(RootProgressData rootProgressData)
        {
        }

        public void SaveLevelDataLocally(RootLevelData rootLevelData)
        {
        }

        /// <summary>
        /// Inspector values bound by ProjectSettingsInstaller; stopNodeIndex is read only when
        /// useStopNode is true.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool lessonProgress;
            public bool nodeProgress;
            public bool useStopNode;
            public int stopNodeIndex;
        }
        
    }
}
