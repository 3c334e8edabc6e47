/*
 * Represents one entry on a menu panel that shows text, a sprite, or both. Injection finds the
 * first TextMeshProUGUI, Image and SpriteRenderer on the object or its active children. Init
 * stores the Settings and shows their text and sprite. UpdateText changes only the displayed text
 * and leaves the stored settings unchanged.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class MenuPanelItem : MonoBehaviour
    {
        public string description;
        [HideInInspector]
        public Settings settings;
        private TextMeshProUGUI textMesh;
        private Image image;
        private SpriteRenderer spriteRenderer;

        [Inject]
        public void Construct()
        {
            CheckReferences();
        }

        public void Init(Settings settings)
        {
            this.settings = settings;

            UpdateContent();
        }

        public void UpdateContent()
        {
            UpdateTextMesh(textMesh, settings.text);
            UpdateSprite(settings.sprite);
        }

        public void UpdateText(string txt, bool typeWriterEffect)
        {
            // Setting the object inactive and then active around the text change fires the disable
            // and enable callbacks on this object's components. Any effect that starts on enable
            // therefore runs again with the new text.
            if (typeWriterEffect)
            {
                gameObject.SetActive(false);
            }
            UpdateTextMesh(textMesh, txt);
            if (typeWriterEffect)
            {
                gameObject.SetActive(true);
            }
        }

        public void UpdateSprite(Sprite sprite)
        {
            UpdateImage(sprite);
        }

        private void UpdateTextMesh(TextMeshProUGUI textMesh, string txt)
        {
            if (textMesh == null)
            {
                return;
            }

            // Without a text component found, text updates are dropped.
            textMesh.text = txt;
        }

        private void UpdateImage(Sprite sprite)
        {
            // A null sprite leaves both the Image and the SpriteRenderer untouched, so a Settings
            // entry without a sprite keeps the current one.
            if (sprite == null)
            {
                return;
            }

            if (image != null)
            {
                image.sprite = sprite;
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }

        private void CheckReferences()
        {
            if (textMesh == null)
            {
                // These lookups do not pass true, so components on inactive children are not
                // found. The first match, starting with the object itself, is used.
                textMesh = GetComponentInChildren<TextMeshProUGUI>();
            }

            if (image == null)
            {
                image = GetComponentInChildren<Image>();
            }

            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            }
        }

        [Serializable]
        public class Settings : Info
        {
            [TextArea] public string text;
            public Sprite sprite;

            public Settings()
            {
            }

            public Settings(string text, Sprite sprite)
            {
                this.text = text;
                this.sprite = sprite;
            }
        }
    }
}
