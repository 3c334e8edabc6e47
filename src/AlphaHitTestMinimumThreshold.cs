/*
 * Pushes alphaThreshold into the Image at Start, so UI raycasts ignore the pixels whose alpha
 * falls below that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaHitTestMinimumThreshold : MonoBehaviour
{
    public float alphaThreshold;
    public Image image;
    private void Awake()
    {
        if (image == null)
            image = GetComponentInChildren<Image>();
    }

    // Use this for initialization
    void Start()
    {
        image.alphaHitTestMinimumThreshold = alphaThreshold;
    }
}
