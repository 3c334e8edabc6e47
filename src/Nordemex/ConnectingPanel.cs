using UnityEngine;

namespace Template.Core
{
    /// <summary>
    /// "Connecting..." overlay shown while a network call runs (SceneStateAny.ShowConnectingPanel
    /// switches its GameObject).
    /// </summary>
    public class ConnectingPanel : MonoBehaviour
    {
    }
}
