/*
 * One speech bubble whose setters go through the Tools helpers, which skip an unassigned image or
 * text field instead of throwing; DialogueUI builds each bubble through the nested Factory and
 * shows or hides it.
 */
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// One speech bubble: the speaker's avatar and the line's text.
    /// </summary>
    public class DialogueItem : MonoBehaviour
    {
        public Image avatarImage;
        public TextMeshProUGUI dialogueTxt;

        public void UpdateAvatarImage(Sprite sprite)
        {
            Tools.UpdateSprite(avatarImage, sprite);
        }

        public void UpdateDialogueTxt(string text)
        {
            Tools.UpdateText(dialogueTxt, text);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public class Factory : PlaceholderFactory<DialogueItem>
        { }
    }
}
