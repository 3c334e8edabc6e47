/*
 * Fills a TextMesh Pro label with the localized text for localeKey at a lifecycle step chosen in
 * the inspector. Two separate choices are kept: loadOn decides when the text is fetched into
 * finalText, and executeOrder decides when it is written to the label, so fetching and display can
 * happen at different steps. Construct, Initialize, Awake, OnEnable and Start each check both
 * fields and act only when they match.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

namespace Template.Helpers
{
public class LocalizationText : MonoBehaviour, IInitializable
{
    public string localeKey;

    public ExecuteOrder loadOn;
    public ExecuteOrder executeOrder;

    private Text text;
    private TextMeshProUGUI textMesh;

    private Localization localization;

    [HideInInspector]
    public string finalText;

    [Inject]
	public void Construct(Localization localization)
    {
        this.localization = localization; 

        // References are resolved before any step runs, so UpdateText can reach the
        // TextMeshProUGUI on this object.
        CheckReferences();

        if(loadOn == ExecuteOrder.construct)
        {
            PrepareText();
        }

        if(executeOrder == ExecuteOrder.construct)
        {
            UpdateText();
        }
    }

    [Inject]
    public void Initialize()
    {
        if(loadOn == ExecuteOrder.initialization)
        {
            PrepareText();
        }

        if(executeOrder == ExecuteOrder.initialization)
        {
            UpdateText();
        }
    }

    private void Awake()
    {
        if(loadOn == ExecuteOrder.awake)
        {
            PrepareText();
        }

        if(executeOrder == ExecuteOrder.awake)
        {
            UpdateText();
        }
    }

    private void OnEnable()
    {
        if(loadOn == ExecuteOrder.enable)
        {
            PrepareText();
        }

        if(executeOrder == ExecuteOrder.enable)
        {
            UpdateText();
        }
    }

    private void Start()
    {
        if(loadOn == ExecuteOrder.start)
        {
            PrepareText();
        }

        if(executeOrder == ExecuteOrder.start)
        {
            UpdateText();
        }
    }

    public void PrepareText()
    {
        // A missing key only logs a warning, and finalText keeps its previous value.
        if(localeKey.IsNullOrEmpty())
        {
            Debug.LogWarning("Missing localeKey for gameObject: " + gameObject.name);
        }
        else
        {
            if(gameObject != null && finalText != null)
            {
                finalText = localization.Txt(localeKey);
            }
        }    
    }

	private void UpdateText()
	{
        // Without a key nothing is written, so any text already in the label stays.
        if(localeKey.IsNullOrEmpty())
        {
            return;
        }

		if (textMesh != null && localization != null)
		{
			textMesh.text = finalText;
		}

		if (text != null && localization != null)
		{
			text.text = finalText;
		}


        // The fetched finalText is passed to Tools.UpdateText together with the same label.
        Tools.UpdateText(textMesh, finalText);
	}

    private void CheckReferences()
    {
        if(textMesh == null)
        {
            textMesh = GetComponent<TextMeshProUGUI>();
        }
    }
}
}
