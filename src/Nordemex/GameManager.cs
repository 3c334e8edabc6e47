/*
 * Holds game-wide settings and the current play session, and is injected with ContentManager, a
 * Timer and the shared GameSettings. ResetValues swaps in a fresh GameSession to start over.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
	public class GameManager
	{
		GameSettings gameSettings;
		Timer timer;

        public GameSession gameSession = new GameSession();

        public Report report;
        public ReportItem currentReportItem;

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool runAlone;
            public string gameTitle;
            public bool useLanguageSelect;
            public bool useLoginManager;
            public string defaultUserName;
           public Sprite defaultUserAvatar;
            public bool useLevelSelection;
            public bool showIntro;
            public bool showMentorSelect;

            public bool demo;
            public List<int> demoUnits = new List<int>();

            public int totalQuestions;
            public bool enableTestUI;

            public int minClampReward;
            public int maxClampReward;
            public List<RewardSet> rewardSets = new List<RewardSet>();

            /// <summary>
            /// Returns the first reward set with an exactly matching description, or null.
            /// </summary>
            public RewardSet ReturnRewardSet(string description)
            {
                return rewardSets.FirstOrDefault(set => set.description == description);
            }
        }
		public Settings settings;
		
		[HideInInspector]
		public bool isAnimating;

		[HideInInspector]
		public int userCoins;

        ContentManager contentManager;

        [Inject]
		public void Construct(Settings settings, GameSettings gameSettings, StateManager stateManager, Timer timer, ContentManager contentManager)
		{	
			this.settings = settings;
			this.gameSettings = gameSettings;
			this.timer = timer;
			this.contentManager = contentManager;
		}

        /// <summary>
        /// Replaces the session rather than editing it, so code that holds the old GameSession
        /// keeps its flags. The new session starts with newGame and perfectLevel true and timeUp
        /// false.
        /// </summary>
        public void ResetValues()
		{
			gameSession = new GameSession();
		}
	}

	/// <summary>
	/// Per-round flags; the initializers are the start state that ResetValues restores.
	/// </summary>
	public class GameSession
	{
		public bool newGame = true;
		public bool perfectLevel = true;
		public bool timeUp;
	}
}
