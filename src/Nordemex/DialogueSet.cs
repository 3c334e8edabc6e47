using System;
using System.Collections.Generic;

namespace Template.Nordemex
{
    /// <summary>
    /// One conversation: the lines DialogueUI plays in order. Found by description in
    /// DialogueManager.Settings.dialogueSets.
    /// </summary>
    [Serializable]
    public class DialogueSet
    {
        public string description;
        public List<Line> lines = new List<Line>();

        public enum Speaker { mentor, player, boss }

        [Serializable]
        public class Line
        {
            public Speaker speaker;
            public string localeKey;
        }
    }
}
