/*
 * Fills in the player and mentor names and portraits and the score label on the in-game HUD.
 * Callers pass the text already prepared, as FinalResultPanel does with LoginManager's score text.
 * Each method forwards its values to the matching TextMeshPro or Image field through Tools.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class PlayerGUI : MonoBehaviour
    {
        public TextMeshProUGUI playerNameTxt;
        public TextMeshProUGUI mentorNameTxt;
        public TextMeshProUGUI scoreTxt;
        public Image playerImage;
        public Image mentorImage;

        [System.Serializable]
        public class Settings
        {
        }
        public Settings settings = new Settings();

        #region DEPENDENCIES

        [Inject]
        public void Construct() { }

        #endregion DEPENDENCIES

        #region PLAYER

        /// <summary>
        /// Updates both portraits in one call. Each half can also be updated alone through
        /// UpdatePlayer or UpdateMentor.
        /// </summary>
        public void UpdateGUI(string playerName, Sprite playerSprite, string mentorName, Sprite mentorSprite) {
            UpdatePlayer(playerName, playerSprite);
            UpdateMentor(mentorName, mentorSprite);
        }

        public void UpdatePlayer(string playerName, Sprite playerSprite) {
            Tools.UpdateText(playerNameTxt, playerName);
            Tools.UpdateSprite(playerImage, playerSprite);
        }

        public void UpdateMentor(string mentorName, Sprite mentorSprite) {
            Tools.UpdateText(mentorNameTxt, mentorName);
            Tools.UpdateSprite(mentorImage, mentorSprite);
        }

        /// <summary>
        /// Takes a ready string, so all number formatting stays with the caller.
        /// </summary>
        public void UpdateScore(string score) {
            Tools.UpdateText(scoreTxt, score);
        }

        #endregion PLAYER
    }
}
