/*
 * Serializable data mapping a unit to its background sprite and to per-task room items with
 * sprite, whole-number position and optional external link; ReturnRoomItemSet gives the first item
 * for a task id, or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Nordemex
{
    [System.Serializable]
    public class RoomSet
    {
        public int unitId;

        public Sprite backgroundSprite;
        public List<RoomItemSet> roomitemSets = new List<RoomItemSet>();

        public RoomItemSet ReturnRoomItemSet(int taskId)
        {
            return roomitemSets.FirstOrDefault(item => item.taskId == taskId);
        }
    }

    [System.Serializable]
    public class RoomItemSet
    {
        public int taskId;
        public Sprite sprite;
        public int positionX;
        public int positionY;
        public string externalUrl;
    }
}
