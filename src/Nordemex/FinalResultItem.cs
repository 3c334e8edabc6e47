/*
 * Shows one unit's row on the final results screen: a result text, an optional badge image and an
 * optional bonus text. FinalResultPanel creates each row through the nested Factory and fills it
 * with a single UpdateContent call. That call sets the text, then hides or shows the image and the
 * bonus label depending on whether a sprite or a non-empty string was given.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class FinalResultItem : MonoBehaviour
    {
        public TextMeshProUGUI resultTxt;
        public TextMeshProUGUI badgeBonusTxt;
        public Image resultImage;

        #region DEPENDENCIES

        FinalResultPanel finalResultPanel;

        [Inject]
        public void Construct(FinalResultPanel finalResultPanel)
        {
            this.finalResultPanel = finalResultPanel;
        }

        #endregion DEPENDENCIES

        #region CONTROL

        /// <summary>
        /// A null badgeBonusText hides the bonus label, which is what FinalResultPanel passes when
        /// badges give no points.
        /// </summary>
        public void UpdateContent(string resultText, string badgeBonusText, Sprite resultSprite) {
            Tools.UpdateText(resultTxt, resultText);
            UpdateBadgeImage(resultSprite);
            UpdateBadgeBonusTxt(badgeBonusText);
        }

        public void UpdateBadgeImage(Sprite badgeSprite) {
            // hide image if there is no sprite
            resultImage.gameObject.SetActive(badgeSprite != null);
            Tools.UpdateSprite(resultImage, badgeSprite);
        }

        public void UpdateBadgeBonusTxt(string badgeBonusText) {
            // hide text if there is no bonus
            badgeBonusTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(badgeBonusText));
            Tools.UpdateText(badgeBonusTxt, badgeBonusText);
        }

        #endregion CONTROL

        /// <summary>
        /// Zenject factory that FinalResultPanel.CreateResultItem calls to create each row before
        /// it parents and fills it.
        /// </summary>
        public class Factory : PlaceholderFactory<FinalResultItem>
        {
        }
    }
}
