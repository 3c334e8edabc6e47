/*
 * Builds leaderboard rows from a LeaderboardData. Users are sorted by finalScore, highest first,
 * and CreateItem makes one LeaderboardItem per user under itemParent. Each row gets the score as
 * text and an avatar sprite looked up by the user's avatarId through AvatarManager. The close
 * button only hides the panel, so rows live until the next ClearItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// Lists the users of a LeaderboardData, highest final score first, one LeaderboardItem each.
    /// </summary>
    public class LeaderboardPanel : MonoBehaviour
    {
        public Transform itemParent;

        public List<LeaderboardItem> leaderboardItems = new List<LeaderboardItem>();

        public Settings settings = new Settings();
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public GameObject itemPrefab;
            public string clickSfx;
        }

        private AvatarManager avatarManager;
        private AudioManager audioManager;
        private LeaderboardItem.Factory leaderboardItemFactory;

        [Inject]
        public void Construct(Settings settings, AvatarManager avatarManager, AudioManager audioManager, LeaderboardItem.Factory leaderboardItemFactory)
        {
            this.settings = settings;
            this.avatarManager = avatarManager;
            this.audioManager = audioManager;
            this.leaderboardItemFactory = leaderboardItemFactory;
        }

        /// <summary>
        /// With clearItems false, the new rows are appended after the existing ones, so passing the
        /// same data twice lists every user twice.
        /// </summary>
        public void CreateItems(LeaderboardData leaderboardData, bool clearItems)
        {
            if (clearItems)
                ClearItems();

            // OrderByDescending is a stable sort, so tied scores keep their order from
            // leaderboardData.users. For example, scores 5, 9, 5 come out as 9, then the first 5,
            // then the second 5.
            foreach (UserLeadData user in leaderboardData.users.OrderByDescending(item => item.finalScore))
            {
                CreateItem(user);
            }
        }

        public void CreateItem(UserLeadData user)
        {
            if (settings.debugOn)
                Debug.Log("Leaderboard: " + user.username + ", " + user.finalScore);

            LeaderboardItem leaderboardItem = leaderboardItemFactory.Create();
            leaderboardItem.transform.PositionToParent(itemParent);
            leaderboardItem.UpdateContent(user.username, user.finalScore.ToString(), avatarManager.ReturnAvatarSprite(user.avatarId));
            leaderboardItems.Add(leaderboardItem);
        }

        /// <summary>
        /// The null check skips rows that Unity has already destroyed (its == reports them as
        /// null). The list is then emptied in full.
        /// </summary>
        public void ClearItems()
        {
            foreach (LeaderboardItem leaderboardItem in leaderboardItems)
            {
                if (leaderboardItem != null)
                    Destroy(leaderboardItem.gameObject);
            }
            leaderboardItems.Clear();
        }

        public void CloseButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);
            // Hiding does not destroy the rows; they are still there if the panel is shown again
            // without a new CreateItems.
            ShowPanel(false);
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
