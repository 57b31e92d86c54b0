/*
 * When the lobby reports that the game scene has loaded for a player, copies the name and color
 * chosen in the lobby onto that player's network object. If either object lacks the expected
 * component, nothing is copied.
 */
using UnityEngine;
using UnityEngine.Networking;
using Prototype.NetworkLobby;

namespace PelnoNor
{
    public class csLobbyHook : LobbyHook
    {
        public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager _manager, GameObject _lobbyPlayerObject, GameObject _networkPlayerObject)
        {
            LobbyPlayer lobbyPlayer = _lobbyPlayerObject.GetComponent<LobbyPlayer>();
            csNetworkPlayer networkPlayer = _networkPlayerObject.GetComponent<csNetworkPlayer>();

            if (lobbyPlayer && networkPlayer)
            {
                print("Hey, the lobby player's name is " + lobbyPlayer.playerName);
                print("The color of that player is " + lobbyPlayer.playerColor);

                networkPlayer.SetPlayerName(lobbyPlayer.playerName);
                networkPlayer.SetPlayerColor(lobbyPlayer.playerColor);
            }
        }
    }
}
