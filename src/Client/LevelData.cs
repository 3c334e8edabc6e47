/*
 * Level map as sent by the server: a level number, a class code and its nodes. Each node lists the
 * PlayerNode settings of the players standing on it. Lookups scan by nodeId and then by userId,
 * and return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Template.Client
{
    [Serializable]
    public class LevelData
    {
        public int level;
        public string classCode;
        public List<NodeData> nodes = new List<NodeData>();

        [Serializable]
        public class NodeData
        {

            public int nodeId;
            public List<PlayerNode.Settings> players = new List<PlayerNode.Settings>();

            public PlayerNode.Settings ReturnPlayerNodeSettings(int userId)
            {
                // Returns null instead of throwing when players has been set to null.
                return players != null
                    ? players.FirstOrDefault(player => player.userId == userId)
                    : null;
            }
        }

        public NodeData ReturnNodeData(int nodeId)
        {
            return nodes != null ? nodes.FirstOrDefault(item => item.nodeId == nodeId) : null;
        }
    }
    
    [Serializable]
    public class RootLevelData
    {
        public LevelData levelData; 

        public RootLevelData()
        {
            
        }
        
        public RootLevelData(LevelData levelData)
        {
            this.levelData = levelData; 
        }
    }
}
