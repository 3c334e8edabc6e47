/*
 * Holds the configured mentor sets and remembers which one the player chose. SelectMentor looks a
 * set up by name, passing the name and the default mentor name through Tools.OrDefault.
 * MentorSelectUI calls SelectMentor when the player confirms, and ReturnCurrentMentorSet hands
 * back the result, which is null until a lookup succeeds.
 */
using Template.Client;
using Template.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class MentorManager
    {
        private MentorSet currentMentor;
        private LoginManager loginManager;

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public string defaultMentorName;
            public List<MentorSet> mentorSets = new List<MentorSet>();

            public MentorSet ReturnMentorSet(string name)
            {
                // Matching is by exact name. With duplicate names the first set in the list wins,
                // and an unknown name gives null.
                return mentorSets.FirstOrDefault(item => item.name == name);
            }
        }

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager)
        {
            this.settings = settings;
            this.loginManager = loginManager;
        }

        public void SelectMentor(string name = null)
        {
            currentMentor = settings.ReturnMentorSet(Tools.OrDefault(name, settings.defaultMentorName));
            // A failed lookup still overwrites the previous choice, leaving the current mentor
            // null; the warning shows the name as it was passed in.
            if (currentMentor == null)
            {
                Debug.LogWarning("Missing MentorSet: " + name);
                return;
            }
        }

        public MentorSet ReturnCurrentMentorSet()
        {
            return currentMentor;
        }
    }

    [Serializable]
    public class MentorSet
    {
        /// <summary>
        /// Used both as the lookup key in SelectMentor and as the GameObject name of the mentor's
        /// selection card.
        /// </summary>
        public string name;
        public string nameLocaleKey;
        public string descriptionLocaleKey;
        public string welcomeLocaleKey;
        public Sprite fullSprite;
        public Sprite dialogueSprite;
    }
}
