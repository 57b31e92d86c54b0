using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using Prototype.NetworkLobby;

namespace PelnoNor.Example
{
    /// <summary>
    /// The arena as the editor's scene would hold it, built in code on the stand-in: the lobby manager hosts, and
    /// each lobby player gets a network player at a start position. The first lobby player is the host's own.
    /// </summary>
    public class csArena
    {
        public readonly List<csCharacter> _characters = new List<csCharacter>();
        public readonly csGameSession _session;
        public readonly GameObject _leaderboard;
        public readonly Text _textLeaderboard;
        public readonly Text _textTimer;
        public readonly csDangerZone _dangerZone;
        public static readonly float[] START_X = { -60.0f, 0.0f, 60.0f };
        private readonly csProjectile _prefabProjectile;
        private readonly GameObject _prefabBlood;
        private readonly GameObject _prefabRespawn;
        private readonly Texture2D _cursor = new Texture2D(32, 32);

        public csArena(IList<KeyValuePair<string, Color>> _lobbyPlayers)
        {
            Engine.Reset();
            Box("Ground", new Vector3(0.0f, -1.0f, 0.0f), new Vector2(240.0f, 2.0f), false);
            Box("Wall", new Vector3(-70.0f, 2.0f, 0.0f), new Vector2(1.0f, 4.0f), false);
            Box("Spikes", new Vector3(20.0f, 0.25f, 0.0f), new Vector2(4.0f, 0.5f), true).AddComponent<csDanger>();

            _dangerZone = new GameObject("DangerZone").AddComponent<csDangerZone>();
            DangerWall("left", -1.0f);
            DangerWall("right", 1.0f);

            foreach (float x in START_X)
            {
                GameObject start = new GameObject("Start " + x);
                start.transform.position = new Vector3(x, 0.5f, 0.0f);
                start.AddComponent<NetworkStartPosition>();
                start.AddComponent<csSpawnPoint>();
            }

            new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0.0f, 0.0f, -10.0f);

            GameObject lobby = new GameObject("LobbyManager");
            LobbyManager lobbyManager = lobby.AddComponent<LobbyManager>();
            csLobbyHook lobbyHook = lobby.AddComponent<csLobbyHook>();
            lobbyManager.StartHost();

            GameObject sessionObject = new GameObject("GameSession");
            sessionObject.AddComponent<NetworkIdentity>();
            _session = sessionObject.AddComponent<csGameSession>();
            _textTimer = new GameObject("Timer").AddComponent<Text>();
            _leaderboard = new GameObject("Leaderboard");
            _leaderboard.SetActive(false);
            _textLeaderboard = Child(_leaderboard.transform, "LeaderboardText", Vector3.zero, 0.0f).AddComponent<Text>();
            Engine.Wire(_session, "_textTimer", _textTimer);
            Engine.Wire(_session, "_leaderboard", _leaderboard);
            Engine.Wire(_session, "_textLeaderboard", _textLeaderboard);
            Engine.Wire(_session, "_soundCounter", new GameObject("Counter").AddComponent<AudioSource>());
            Engine.Wire(_session, "_dangerZone", _dangerZone);
            NetworkServer.Spawn(sessionObject);

            GameObject projectile = Engine.Prefab("Projectile");
            _prefabProjectile = projectile.AddComponent<csProjectile>();
            projectile.AddComponent<Rigidbody2D>();
            BoxCollider2D projectileBox = projectile.AddComponent<BoxCollider2D>();
            projectileBox.size = new Vector2(0.2f, 0.2f);
            projectileBox.isTrigger = true;
            _prefabBlood = Engine.Prefab("Blood");
            _prefabRespawn = Engine.Prefab("RespawnEffect");

            for (int i = 0; i < _lobbyPlayers.Count; i++)
            {
                _characters.Add(Player(i));
            }

            for (int i = 0; i < _lobbyPlayers.Count; i++)
            {
                LobbyPlayer lobbyPlayer = new GameObject("LobbyPlayer " + i).AddComponent<LobbyPlayer>();
                lobbyPlayer.playerName = _lobbyPlayers[i].Key;
                lobbyPlayer.playerColor = _lobbyPlayers[i].Value;
                lobbyHook.OnLobbyServerSceneLoadedForPlayer(lobbyManager, lobbyPlayer.gameObject, _characters[i].gameObject);
            }
        }

        private static GameObject Box(string _name, Vector3 _position, Vector2 _size, bool _isTrigger)
        {
            GameObject box = new GameObject(_name);
            box.transform.position = _position;
            BoxCollider2D collider = box.AddComponent<BoxCollider2D>();
            collider.size = _size;
            collider.isTrigger = _isTrigger;
            return box;
        }

        private static GameObject Child(Transform _parent, string _name, Vector3 _localPosition, float _angle)
        {
            GameObject child = new GameObject(_name);
            child.transform.parent = _parent;
            child.transform.localPosition = _localPosition;
            child.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, _angle);
            return child;
        }

        /// <summary>
        /// A danger wall at x = ±100, its border child on its inner edge.
        /// </summary>
        private void DangerWall(string _side, float _sign)
        {
            GameObject wall = Box(_side + " wall", new Vector3(100.0f * _sign, 0.0f, 0.0f), new Vector2(2.0f, 100.0f), true);
            wall.AddComponent<csDanger>();
            Engine.Wire(_dangerZone, "_" + _side, wall.transform);
            Engine.Wire(_dangerZone, "_" + _side + "Border", Child(wall.transform, "Border", new Vector3(-_sign, 0.0f, 0.0f), 0.0f).transform);
        }

        /// <summary>
        /// One network player, spawned at its start position; a remote client sends that position once.
        /// </summary>
        private csCharacter Player(int _index)
        {
            var start = new Vector3(START_X[_index % START_X.Length], 0.5f, 0.0f);
            GameObject player = new GameObject("Player " + _index);
            player.transform.position = start;
            player.AddComponent<NetworkIdentity>().isLocalPlayer = _index == 0;
            csNetworkPlayer networkPlayer = player.AddComponent<csNetworkPlayer>();
            csPlayer control = player.AddComponent<csPlayer>();
            csCharacter character = player.AddComponent<csCharacter>();
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>();

            GameObject visuals = Child(player.transform, "Visuals", Vector3.zero, 0.0f);
            GameObject soldier = Child(visuals.transform, "Soldier", Vector3.zero, 0.0f);
            GameObject weapon = Child(player.transform, "Weapon", Vector3.zero, 0.0f);
            Engine.Wire(networkPlayer, "_player", control);
            Engine.Wire(networkPlayer, "_graphics", soldier.AddComponent<SpriteRenderer>());
            Engine.Wire(networkPlayer, "_textName", Child(player.transform, "NameTag", Vector3.up, 0.0f).AddComponent<TextMeshPro>());
            Engine.Wire(control, "_networkPlayer", networkPlayer);
            Engine.Wire(control, "_character", character);
            Engine.Wire(control, "_cursor", _cursor);
            Engine.Wire(character, "_player", control);
            Engine.Wire(character, "_currentWeapon", weapon.AddComponent<csWeapon>());
            Engine.Wire(character, "_visuals", visuals);
            Engine.Wire(character, "_spriteSoldier", soldier.transform);
            Engine.Wire(character, "_spriteSoldierAnimator", soldier.AddComponent<Animator>());
            Engine.Wire(character, "_prefabBlood", _prefabBlood);
            Engine.Wire(character, "_prefabRespawn", _prefabRespawn);
            Engine.Wire(character, "_groundCheckPoints", new[] { Child(player.transform, "GroundProbe", new Vector3(0.0f, -0.502f, 0.0f), 180.0f).transform });
            Engine.Wire(character, "_leftWallCheckPoints", new[] { Child(player.transform, "LeftProbe", new Vector3(-0.502f, 0.0f, 0.0f), 90.0f).transform });
            Engine.Wire(character, "_rightWallCheckPoints", new[] { Child(player.transform, "RightProbe", new Vector3(0.502f, 0.0f, 0.0f), -90.0f).transform });
            Engine.Wire(weapon.GetComponent<csWeapon>(), "_prefabProjectile", _prefabProjectile);
            Engine.Wire(weapon.GetComponent<csWeapon>(), "_projectileOrigin", Child(weapon.transform, "ProjectileOrigin", Vector3.right, 0.0f).transform);

            NetworkServer.Spawn(player);

            if (_index > 0)
            {
                networkPlayer.CallCmdUpdatePlayerPosition(start);
            }

            return character;
        }
    }
}
