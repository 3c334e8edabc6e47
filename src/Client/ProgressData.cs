/*
 * Player progress through a level as nested node, lesson and game records, plus the static
 * ProgressUpdate helpers that change their states. States are stored as ItemState names in
 * strings, and the helpers never change an item already marked complete. The MakeNext methods find
 * an item's position in its list and open the one after it; this is how finishing a lesson or a
 * node unlocks the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;

namespace Template.Client
{
    [Serializable]
    public class ProgressData
    {
        public int userId;
        public int currentNodeId;
        public int currentLevelId;
        public float avgCompletedStars;
        public List<NodeProgress> nodes = new List<NodeProgress>();

        public NodeProgress ReturnNodeById(int nodeId)
        {
            return nodes != null ? nodes.FirstOrDefault(item => item.nodeId == nodeId) : null;
        }

        /// <summary>
        /// Opens the node after currentNode: with 5 nodes and currentNode at index 2, index 3
        /// becomes available. With useStopNode, the lower of stopNodeIndex and the list length is
        /// the limit, so a stopNodeIndex of 3 returns false at that same step. A currentNode missing
        /// from the list gives IndexOf -1, so the first node is opened.
        /// </summary>
        public bool MakeNextNodeAvailable(NodeProgress currentNode, bool setCurrentNodeId, bool makeFirstGameAvailable, bool useStopNode = false, int stopNodeIndex = 0)
        {
            int _newNodeIndex = nodes.IndexOf(currentNode) + 1;
            if (_newNodeIndex < nodes.Count && (!useStopNode || _newNodeIndex < stopNodeIndex))
            {
                NodeProgress _newNode = nodes[_newNodeIndex];
                if (_newNode != null)
                {
                    ProgressUpdate.UpdateNodeState(_newNode, ItemState.available);
                    if (setCurrentNodeId) 
                    {
                        this.currentNodeId =  _newNode.nodeId;
                    }
                    
                    // Any() guards lessons[0] when the new node has no lessons.
                    if (makeFirstGameAvailable && _newNode.lessons.Any())
                    {
                        ProgressUpdate.UpdateGameState(_newNode.lessons[0].game, ItemState.available);
                    }

                    return true;
                }
            }
            else
            {
                Debug.Log("Reached last/stop node index: " + _newNodeIndex);
            }

            return false;
        }

        /// <summary>
        /// Works like MakeNextNodeAvailable inside one node: it opens the game of the following
        /// lesson and returns false when lesson is the last one.
        /// </summary>
        public bool MakeNextLessonAvailable(LessonProgress lesson, NodeProgress node)
        {
            int _newLessonIndex = node.lessons.IndexOf(lesson) + 1;

            if (_newLessonIndex < node.lessons.Count)
            {
                LessonProgress _newLesson = node.lessons[_newLessonIndex];
                if (_newLesson != null)
                {
                    ProgressUpdate.UpdateGameState(_newLesson.game, ItemState.available);
                    return true;
                }
            }

            return false;
        }

    }

    public static class ProgressUpdate
    {
        public static void UpdateGameState(GameProgress game, ItemState newGameState)
        {
            if (game != null)
            {
                // A complete game stays complete, so replaying a lesson cannot reopen or relock
                // it.
                if (game.gameState != ItemState.complete.ToString())
                {
                    game.gameState = newGameState.ToString();
                }
            }
        }

        public static void UpdateNodeState(NodeProgress node, ItemState newNodeState)
        {
            if (node != null)
            {
                if (node.nodeState != ItemState.complete.ToString())
                {
                    node.nodeState = newNodeState.ToString();
                }
            }
        }
    }

    [Serializable]
    public class RootProgressData
    {
        public ProgressData progressData; 

        public RootProgressData()
        {
            
        }
        
        public RootProgressData(ProgressData progressData)
        {
            this.progressData = progressData; 
        }
    }

    [Serializable]
    public class NodeProgress
    {
        public int nodeId;
        public string nodeState;
        public string bonusType;
        public List<LessonProgress> lessons = new List<LessonProgress>();

        public LessonProgress ReturnLessonById(int lessonId)
        {
            return lessons.FirstOrDefault(lesson => lesson.lessonId == lessonId);
        }


        /// <summary>
        /// Computed from nodeId by Helpers.Number.Digit. LessonProgress calls the same helper on
        /// lessonId with different arguments.
        /// </summary>
        public int Level()
        {
            return Helpers.Number.Digit(nodeId, 3);
        }

        public int CategoryId()
        {
            return Helpers.Number.Digit(nodeId, 1);
        }
    }

    [Serializable]
    public class LessonProgress
    {
        public int lessonId;

        public GameProgress game;
        
        public int Level()
        {
            return Helpers.Number.Digit(lessonId, 1);
        }
        
        public int CategoryId()
        {
            return Helpers.Number.Digit(lessonId, 2);
        }
    }

    [Serializable]
    public class GameProgress
    {
        public int gameId;
        public string gameState;
        public float stars;
    }
}
