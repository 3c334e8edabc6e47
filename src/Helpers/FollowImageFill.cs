/*
 * Each frame, while active and with both images set, copies originImage's fill amount to
 * targetImage so the target shows the same fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class FollowImageFill : MonoBehaviour
    {
        public Image originImage;
        public Image targetImage;
        public bool active;

        // Update is called once per frame
        void Update()
        {
            if (active && originImage != null && targetImage != null)
            {
                targetImage.fillAmount = originImage.fillAmount;
            }
        }
    }
}
