/*
 * A single leaderboard row that writes a user name, a score already formatted as text and an
 * avatar sprite into its three UI fields. LeaderboardPanel creates it through the nested Factory.
 */
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// One leaderboard row: user name, final score and avatar.
    /// </summary>
    public class LeaderboardItem : MonoBehaviour
    {
        public TextMeshProUGUI usernameTxt;
        public TextMeshProUGUI scoreTxt;
        public Image avatarImage;

        public void UpdateContent(string username, string score, Sprite avatar)
        {
            Tools.UpdateText(usernameTxt, username);
            Tools.UpdateText(scoreTxt, score);
            Tools.UpdateSprite(avatarImage, avatar);
        }

        public class Factory : PlaceholderFactory<LeaderboardItem>
        {
        }
    }
}
