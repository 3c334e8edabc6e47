using UnityEngine;
using UnityEngine.UI;

namespace Template.Core
{
    /// <summary>
    /// "No network" panel. Its buttons send the retryNetworkButton / logoutNetworkButton menu events
    /// that the scene states answer (SceneStateAny.RetryNetworkButtonClicked / LogoutNetworkButtonClicked).
    /// </summary>
    public class NetStatusPanel : MonoBehaviour
    {
        public Button retryNetworkButton;
        public Button logoutNetworkButton;

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
