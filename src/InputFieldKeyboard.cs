/*
 * Holds a panel and the TextMeshPro input fields on it, and records where the panel starts in
 * world space when Awake runs. It can also report whether any of the listed fields has focus.
 * panelOpen marks the position meant for the panel while the touch-screen keyboard is shown.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class InputFieldKeyboard : MonoBehaviour
{
    [Tooltip("Assign panel Transform")]
    public Transform panelTransform;

    [Tooltip("Assign the position for panel when TouchScreenKeyboard is shown")]
    public Transform panelOpen;

    [Tooltip("Assign Input Fields that will move the panel to OpenPosition when TouchScreenKeyboard is shown")]
    public List<TMP_InputField> inputFields = new List<TMP_InputField>();

    private Vector2 panelOriginalPosition;

    public void Awake()
    {
        // References are resolved first, because the position capture below reads panelTransform.
        CheckReferences();

        // Vector2.zero serves as the "not yet recorded" mark; the Vector2 conversion keeps x and y
        // and drops the z of the world position.
        if (panelOriginalPosition == Vector2.zero)
            panelOriginalPosition = panelTransform.position;
    }

    public void LateUpdate()
    {
    }

    private bool IsAnyInputFieldFocused()
    {
        // Any() on the list itself lets an empty list return false before the filtered list is
        // built.
        return inputFields.Any() && inputFields.Where(i => i.isFocused == true).ToList().Any();
    }

    private float GetKeyboardHeightRatio()
    {
        return 0.0f;
    }

    private void CheckReferences()
    {
        // With no panel assigned, the panel is this component's own object.
        if (panelTransform == null)
            panelTransform = transform;
    }
}
