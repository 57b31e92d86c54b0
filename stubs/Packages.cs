// Stand-in for the packages beside the engine: UnityEngine.UI's Text, TextMeshPro, the network lobby sample
// (Prototype.NetworkLobby) and the cross-platform input helper. Not those packages.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
    }
}

namespace Prototype.NetworkLobby
{
    /// <summary>
    /// Told by the lobby manager about each player when the game scene loads.
    /// </summary>
    public class LobbyHook : MonoBehaviour
    {
        public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager _manager, GameObject _lobbyPlayer, GameObject _gamePlayer)
        {
        }
    }

    public class LobbyPlayer : MonoBehaviour
    {
        public string playerName = "";
        public Color playerColor = Color.white;
    }

    public class LobbyManager : NetworkManager
    {
        /// <summary>
        /// Ends the game and goes back to the lobby: the host stops.
        /// </summary>
        public void GoBackButton()
        {
            StopHost();
            Debug.Log("Back to the lobby");
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Gives the values that the host set; it stands in for the input device.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly HashSet<string> _buttons = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxisRaw(string _name) => _axes.TryGetValue(_name, out float value) ? value : 0.0f;

        public static bool GetButton(string _name) => _buttons.Contains(_name);

        public static void SetAxis(string _name, float _value)
        {
            _axes[_name] = _value;
        }

        public static void SetButtonDown(string _name)
        {
            _buttons.Add(_name);
        }

        public static void SetButtonUp(string _name)
        {
            _buttons.Remove(_name);
        }

        internal static void Reset()
        {
            _axes.Clear();
            _buttons.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
