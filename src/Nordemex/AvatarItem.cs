/*
 * Shows one selectable avatar tile, built by its Zenject factory, with an avatar sprite and a
 * selection marker. A click is passed to the injected AvatarPanel, which decides the selection and
 * calls SelectItem back on every tile.
 */
using System;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class AvatarItem : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<AvatarItem>
        {
        }

        public Image avatarImage, selectImage;
        public Button button;

        public bool isSelected;
        public Settings settings = new Settings();
        AvatarPanel avatarPanel;

        [Inject]
        public void Construct(AvatarPanel avatarPanel)
        {
            this.avatarPanel = avatarPanel;
        }

        public void UpdateAvatarItem(AvatarOptions.Avatar avatar)
        {
            // Stores the given avatar reference as it is, not a CloneJson result as the Settings
            // constructor does. The panel compares this avatar's id to find the selected tile.
            settings.avatar = avatar;
            UpdateImage(settings.avatar.sprite);
        }

        public void UpdateImage(Sprite sprite)
        {
            if (avatarImage != null)
            {
                // Switches the image object on before setting the sprite, so the tile shows its
                // sprite even if the image started inactive.
                avatarImage.gameObject.SetActive(true);
                Tools.UpdateSprite(avatarImage, sprite);
            }
        }

        public void ButtonClicked()
        {
            avatarPanel.AvatarClicked(this);
        }

        public void SelectItem(bool enable)
        {
            isSelected = enable;
            selectImage.gameObject.SetActive(enable);
        }

        [Serializable]
        public class Settings
        {
            public AvatarOptions.Avatar avatar;

            public Settings()
            {
            }

            public Settings(AvatarOptions.Avatar avatar)
            {
                this.avatar = avatar.CloneJson();
            }
        }
    }
}
