/*
 * Swaps the sprite of a UI Image, and of a SpriteRenderer if one exists, for the sprite listed
 * under the current language. The language is read once from the injected Localization. Missing
 * references are looked up among the children in Awake, and Start applies the matching sprite. A
 * later language change takes effect only when UpdateImageByLanguage is called again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
public class LocalizationSprite : MonoBehaviour
{
    [Serializable]
    public class LocaleImageSet
    {
        public string language;
        public Sprite sprite;
    }

    public Image image;
    public SpriteRenderer spriteRenderer;
    public string selectedLanguage;
    public List<LocaleImageSet> imageSets = new List<LocaleImageSet>();

    private Localization localization;
    
    [Inject]
    public void Construct(Localization localization)
    {
        this.localization = localization;
        this.selectedLanguage = localization.selectedLanguage;
    }

    private void Awake()
    {
        CheckReferences();
    }

    private void Start()
    {
        // Trim strips stray whitespace, so a code such as "en " still matches a set's language
        // exactly.
        UpdateImageByLanguage(selectedLanguage.Trim());
    }

    public void UpdateImageByLanguage(string language)
    {
        // The lookup runs only when an Image exists; an object that has only a SpriteRenderer is
        // updated only through UpdateImage.
        if(image != null)
        {
            LocaleImageSet imageSet = ReturnImageSet(language);

            if(imageSet != null)
            {
                UpdateImage(imageSet.sprite);
            }
            else
            {
                Debug.LogWarning("Sprite language: " + language + " not found for gameObject: " + gameObject.name);
            }
        }
    }

	public void UpdateImage(Sprite sprite)
	{
        if(image != null)
        {
            image.sprite = sprite;
        }
        
        if(spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
        }
	}

    private LocaleImageSet ReturnImageSet(string language)
    {
        // The first exact, case-sensitive match wins, and any later set for the same language is
        // ignored.
        return imageSets.FirstOrDefault(set => set.language == language);
    }

    private void CheckReferences()
    {
        if(image == null)
        {
            image = GetComponentInChildren<Image>();
        }
        
        if(spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }
}
}
