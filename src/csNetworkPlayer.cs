/*
 * Keeps one player's name, colour, kill and death counts, position and rotations in sync over
 * UNET, and carries that player's network messages. Clients call the CallCmd methods. On a host
 * these run the command directly; otherwise they send it to the server, where the matching Invoke
 * method unpacks it. The server then pushes results out in two ways: through the synced fields,
 * serialized by OnSerialize, and through CallRpc methods that reach every client and are forwarded
 * to csPlayer. Firing and death both take this round trip: client request, server-side work, then
 * an RPC to all clients. Update shows the current field values on the name label and the sprite
 * every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

namespace PelnoNor
{

    public partial class csNetworkPlayer : NetworkBehaviour, INetworkPlayer
    {

        /// <summary>
        /// Synced display name on dirty bit 1. It holds "default" until SetPlayerName changes it.
        /// </summary>
        [SyncVar]
        public string _playerName = "default";
        /// <summary>
        /// The setter goes through SetSyncVar, which stores the value and marks bit 1 for the next
        /// OnSerialize. Assigning _playerName directly would change it locally without sending it.
        /// </summary>
        public string Network_playerName
        {
            get
            {
                return this._playerName;
            }
            set
            {
                base.SetSyncVar<string>(value, ref this._playerName, 1u);
            }
        }

        /// <summary>
        /// Synced kill count on dirty bit 32. AddKill raises it on the server.
        /// </summary>
        [SyncVar]
        public int _kills;
        /// <summary>
        /// The setter marks bit 32, so OnSerialize sends the count as a packed unsigned integer.
        /// </summary>
        public int Network_kills
        {
            get
            {
                return this._kills;
            }
            set
            {
                base.SetSyncVar<int>(value, ref this._kills, 32u);
            }
        }

        /// <summary>
        /// Synced death count on dirty bit 64. CmdDie raises it on the server.
        /// </summary>
        [SyncVar]
        public int _deaths;
        public int Network_deaths
        {
            get
            {
                return this._deaths;
            }
            set
            {
                base.SetSyncVar<int>(value, ref this._deaths, 64u);
            }
        }

        /// <summary>
        /// Sprite tint on dirty bit 2. Update applies it to _graphics every frame, and the
        /// constructor sets it to white.
        /// </summary>
        [SyncVar]
        public Color _playerColor;

        /// <summary>
        /// Position on dirty bit 4. It is set on the server by CmdUpdatePlayerPosition and by
        /// Respawn.
        /// </summary>
        [SyncVar]
        public Vector3 _playerPosition;

        /// <summary>
        /// Player rotation on dirty bit 8. Respawn resets it to identity.
        /// </summary>
        [SyncVar]
        public Quaternion _playerRotation;

        /// <summary>
        /// Aim rotation on dirty bit 16. csPlayer sends it every frame through
        /// CmdSetWeaponRotation.
        /// </summary>
        [SyncVar]
        public Quaternion _weaponRotation;

        /// <summary>
        /// csPlayer that fire, death and respawn calls are forwarded to. Every use checks it for
        /// null first.
        /// </summary>
        [SerializeField]
        private csPlayer _player;

        /// <summary>
        /// Sprite that Update tints with _playerColor.
        /// </summary>
        [SerializeField]
        private SpriteRenderer _graphics;

        /// <summary>
        /// Label that Update rewrites with the name and the score.
        /// </summary>
        [SerializeField]
        private TextMeshPro _textName;

        public csNetworkPlayer()
        {
            _playerColor = Color.white;
        }

        /// <summary>
        /// Writes through the property so the name is marked dirty. SyncVar changes reach other
        /// peers only when they are made on the server.
        /// </summary>
        public void SetPlayerName(string _name)
        {
            this.Network_playerName = _name;
        }

        /// <summary>
        /// Works like SetPlayerName, but for the colour on bit 2.
        /// </summary>
        public void SetPlayerColor(Color _color)
        {
            this.Network_playerColor = _color;
        }

        #region PlayerPosition

        /// <summary>
        /// Runs on the server. It stores the position in the synced field, which then reaches every
        /// client through OnSerialize.
        /// </summary>
        [Command]
        public void CmdUpdatePlayerPosition(Vector3 _position)
        {
            this.Network_playerPosition = _position;
        }

        /// <summary>
        /// Entry point for client code. ClientCallback and the NetworkClient.active check make it
        /// do nothing where no client runs. Only the local player's instance sends, so other
        /// players' copies on this client never issue the command.
        /// </summary>
        [ClientCallback]
        public void SendPlayerPosition(Vector3 _position)
        {
            if (!NetworkClient.active)
            {
                return;
            }
            if (base.isLocalPlayer)
            {
                this.CallCmdUpdatePlayerPosition(_position);
            }
        }

        #endregion

        #region PlayerRotation

        /// <summary>
        /// Server side of rotation updates. It follows the same path as CmdUpdatePlayerPosition,
        /// using dirty bit 8.
        /// </summary>
        [Command]
        public void CmdUpdatePlayerRotation(Quaternion _rotation)
        {
            this.Network_playerRotation = _rotation;
        }

        /// <summary>
        /// Mirrors SendPlayerPosition for rotation: it is ignored without an active client and on
        /// non-local instances.
        /// </summary>
        [ClientCallback]
        public void SendPlayerRotation(Quaternion _rotation)
        {
            if (!NetworkClient.active)
            {
                return;
            }
            if (base.isLocalPlayer)
            {
                this.CallCmdUpdatePlayerRotation(_rotation);
            }
        }

        #endregion

        #region Fire

        /// <summary>
        /// Server check for a shot. It fires only when both the player and its character exist and
        /// CanFire accepts the rotation. On success every client is told to fire through RpcFire;
        /// otherwise nothing is sent.
        /// </summary>
        [Command]
        public void CmdTryFire(Quaternion _weaponRotation)
        {
            if (_player && (_player.GetCharacter()) && _player.GetCharacter().CanFire(null, _weaponRotation))
            {
                CallRpcFire(_weaponRotation);
            }
        }

        /// <summary>
        /// Runs on each client, a host included, and plays the shot with the rotation the server
        /// accepted.
        /// </summary>
        [ClientRpc]
        public void RpcFire(Quaternion _weaponRotation)
        {
            if (_player && (_player.GetCharacter()))
            {
                _player.GetCharacter().Fire(null, _weaponRotation);
            }
        }

        #endregion

        #region WeaponRotation

        /// <summary>
        /// Stores the aim on the server, so other clients receive it through bit 16.
        /// </summary>
        [Command]
        public void CmdSetWeaponRotation(Quaternion _rotation)
        {
            this.Network_weaponRotation = _rotation;
        }

        #endregion

        #region Death

        /// <summary>
        /// Server bookkeeping for a death, in this order: add one to the synced death count, tell
        /// every client through RpcOnPlayerDeath, then start the Respawn coroutine on this server
        /// object. For example, with _deaths at 2 the property sets 3 and marks bit 64.
        /// </summary>
        [Command]
        public void CmdDie()
        {
            this.Network_deaths = _deaths + 1;
            CallRpcOnPlayerDeath();
            StartCoroutine(Respawn());
        }

        /// <summary>
        /// Client side of a death. It is forwarded to csPlayer.OnPlayerDeath when the player
        /// reference is set.
        /// </summary>
        [ClientRpc]
        public void RpcOnPlayerDeath()
        {
            if (_player)
            {
                _player.OnPlayerDeath();
            }
        }

        /// <summary>
        /// Client side of a respawn. The position is the start point that Respawn chose on the
        /// server.
        /// </summary>
        [ClientRpc]
        public void RpcRespawnPlayer(Vector3 _position)
        {
            if (_player)
            {
                _player.OnPlayerRespawn(_position);
            }
        }

        /// <summary>
        /// Server-side kill credit. csProjectile.Hit calls it on the shooter's network player, and
        /// it goes through the property so the new count is sent.
        /// </summary>
        public void AddKill()
        {
            this.Network_kills = _kills + 1;
        }

        /// <summary>
        /// Server coroutine started by CmdDie. After 2 seconds it picks a spawn point and writes it
        /// into the synced position and rotation. 0.1 seconds later it sends RpcRespawnPlayer with
        /// the same point.
        /// </summary>
        private IEnumerator Respawn()
        {
            yield return new WaitForSeconds(2f);
            // Every NetworkStartPosition in the scene is a candidate. If no csDangerZone exists,
            // none are filtered out.
            var _networkStartPositions = new List<NetworkStartPosition>(FindObjectsOfType<NetworkStartPosition>());
            var _dangerZone = FindObjectOfType<csDangerZone>();
            // Keeps every start position when the danger zone covers them all.
            if (_dangerZone && _networkStartPositions.Exists(_item => !_dangerZone.WillBeInDangerZone(_item.transform.position)))
            {
                // Drops the points the zone will cover. For example, four points with one covered
                // leave three.
                _networkStartPositions.RemoveAll(_item => _dangerZone.WillBeInDangerZone(_item.transform.position));
            }

            // Random.Range with int arguments excludes the upper bound, so with three points the
            // index is 0, 1 or 2.
            var _networkStartPosition = _networkStartPositions[UnityEngine.Random.Range(0, _networkStartPositions.Count)];
            print(_networkStartPosition.gameObject);
            if (_networkStartPosition)
            {
                // The server's synced position and rotation are set first. The RPC carrying the
                // same point follows after the 0.1 second wait.
                this.Network_playerPosition = _networkStartPosition.transform.position;
                this.Network_playerRotation = Quaternion.identity;
                yield return new WaitForSeconds(0.1f);
                CallRpcRespawnPlayer(_networkStartPosition.transform.position);
            }
        }

        #endregion

        /// <summary>
        /// Hands the object to NetworkServer.Spawn so that it appears on connected clients.
        /// </summary>
        public void NetworkSpawn(GameObject _go)
        {
            NetworkServer.Spawn(_go);
        }

        /// <summary>
        /// Runs on every copy each frame and reads the fields directly. On a client it therefore
        /// shows whatever OnDeserialize last applied; on a host it shows the server's own values.
        /// </summary>
        private void Update()
        {
            if (_textName)
            {
                // For example, the name default with 3 kills and 1 death shows default (3/1).
                _textName.text = _playerName + " (" + _kills + "/" + _deaths + ")";
            }

            if (_graphics)
            {
                _graphics.color = _playerColor;
            }
        }

        #region UNET

        /// <summary>
        /// Each remaining SyncVar property follows the same pattern and owns one dirty bit: colour
        /// 2, position 4, rotation 8, weapon rotation 16. That bit must match the one tested in
        /// OnSerialize and OnDeserialize.
        /// </summary>
        public Color Network_playerColor
        {
            get
            {
                return this._playerColor;
            }
            set
            {
                base.SetSyncVar<Color>(value, ref this._playerColor, 2u);
            }
        }

        public Vector3 Network_playerPosition
        {
            get
            {
                return this._playerPosition;
            }
            set
            {
                base.SetSyncVar<Vector3>(value, ref this._playerPosition, 4u);
            }
        }

        public Quaternion Network_playerRotation
        {
            get
            {
                return this._playerRotation;
            }
            set
            {
                base.SetSyncVar<Quaternion>(value, ref this._playerRotation, 8u);
            }
        }

        public Quaternion Network_weaponRotation
        {
            get
            {
                return this._weaponRotation;
            }
            set
            {
                base.SetSyncVar<Quaternion>(value, ref this._weaponRotation, 16u);
            }
        }

        /// <summary>
        /// Receiving end of CmdUpdatePlayerPosition, registered in the static constructor. It
        /// refuses to run without an active server. Otherwise it casts the target behaviour and
        /// reads the Vector3 in the order the sender wrote it.
        /// </summary>
        protected static void InvokeCmdCmdUpdatePlayerPosition(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdatePlayerPosition called on client.");
                return;
            }
            ((csNetworkPlayer)obj).CmdUpdatePlayerPosition(reader.ReadVector3());
        }

        /// <summary>
        /// Same unpacking for rotation: one quaternion is read, then passed to
        /// CmdUpdatePlayerRotation.
        /// </summary>
        protected static void InvokeCmdCmdUpdatePlayerRotation(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdatePlayerRotation called on client.");
                return;
            }
            ((csNetworkPlayer)obj).CmdUpdatePlayerRotation(reader.ReadQuaternion());
        }

        /// <summary>
        /// Unpacks the quaternion for CmdTryFire. The fire check happens inside CmdTryFire, not
        /// here.
        /// </summary>
        protected static void InvokeCmdCmdTryFire(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdTryFire called on client.");
                return;
            }
            ((csNetworkPlayer)obj).CmdTryFire(reader.ReadQuaternion());
        }

        /// <summary>
        /// Reads the aim quaternion and passes it to CmdSetWeaponRotation.
        /// </summary>
        protected static void InvokeCmdCmdSetWeaponRotation(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetWeaponRotation called on client.");
                return;
            }
            ((csNetworkPlayer)obj).CmdSetWeaponRotation(reader.ReadQuaternion());
        }

        /// <summary>
        /// CmdDie takes no arguments, so nothing is read before the call.
        /// </summary>
        protected static void InvokeCmdCmdDie(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdDie called on client.");
                return;
            }
            ((csNetworkPlayer)obj).CmdDie();
        }

        /// <summary>
        /// Client-side sender for the position command. With no active client it logs and drops the
        /// call. On a host, where isServer is true, it calls CmdUpdatePlayerPosition directly
        /// without building a message. Otherwise it writes two header shorts, the registered
        /// command id as a packed integer, this object's net id and the position, then sends on
        /// channel 0. This write order must match what InvokeCmdCmdUpdatePlayerPosition reads.
        /// </summary>
        public void CallCmdUpdatePlayerPosition(Vector3 _position)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdUpdatePlayerPosition called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdUpdatePlayerPosition(_position);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdUpdatePlayerPosition);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_position);
            base.SendCommandInternal(networkWriter, 0, "CmdUpdatePlayerPosition");
        }

        /// <summary>
        /// Same sending steps as CallCmdUpdatePlayerPosition, with a quaternion payload.
        /// </summary>
        public void CallCmdUpdatePlayerRotation(Quaternion _rotation)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdUpdatePlayerRotation called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdUpdatePlayerRotation(_rotation);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdUpdatePlayerRotation);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_rotation);
            base.SendCommandInternal(networkWriter, 0, "CmdUpdatePlayerRotation");
        }

        /// <summary>
        /// csPlayer calls this while fire is held. On a host, the check in CmdTryFire runs
        /// immediately within this call.
        /// </summary>
        public void CallCmdTryFire(Quaternion _weaponRotation)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdTryFire called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdTryFire(_weaponRotation);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdTryFire);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_weaponRotation);
            base.SendCommandInternal(networkWriter, 0, "CmdTryFire");
        }

        /// <summary>
        /// csPlayer calls this every frame while a camera is set, so the command is sent
        /// continuously during play.
        /// </summary>
        public void CallCmdSetWeaponRotation(Quaternion _rotation)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetWeaponRotation called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdSetWeaponRotation(_rotation);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSetWeaponRotation);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_rotation);
            base.SendCommandInternal(networkWriter, 0, "CmdSetWeaponRotation");
        }

        /// <summary>
        /// Writes only the id and the net id, because CmdDie has no parameters.
        /// </summary>
        public void CallCmdDie()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdDie called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdDie();
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdDie);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            base.SendCommandInternal(networkWriter, 0, "CmdDie");
        }

        /// <summary>
        /// Client-side receiver for RpcFire. It does nothing when no client is active, as on a
        /// dedicated server.
        /// </summary>
        protected static void InvokeRpcRpcFire(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcFire called on server.");
                return;
            }
            ((csNetworkPlayer)obj).RpcFire(reader.ReadQuaternion());
        }

        /// <summary>
        /// There is no payload to read before RpcOnPlayerDeath runs.
        /// </summary>
        protected static void InvokeRpcRpcOnPlayerDeath(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerDeath called on server.");
                return;
            }
            ((csNetworkPlayer)obj).RpcOnPlayerDeath();
        }

        /// <summary>
        /// Reads the respawn position and passes it to RpcRespawnPlayer.
        /// </summary>
        protected static void InvokeRpcRpcRespawnPlayer(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcRespawnPlayer called on server.");
                return;
            }
            ((csNetworkPlayer)obj).RpcRespawnPlayer(reader.ReadVector3());
        }

        /// <summary>
        /// Server-side broadcaster. It logs and returns unless a server is active. Otherwise it
        /// writes two header shorts, the RPC id, the net id and the rotation, then sends on channel
        /// 0 to the clients observing this object.
        /// </summary>
        public void CallRpcFire(Quaternion _weaponRotation)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcFire called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcFire);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_weaponRotation);
            this.SendRPCInternal(networkWriter, 0, "RpcFire");
        }

        /// <summary>
        /// Same as CallRpcFire, but with no payload.
        /// </summary>
        public void CallRpcOnPlayerDeath()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnPlayerDeath called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnPlayerDeath);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            this.SendRPCInternal(networkWriter, 0, "RpcOnPlayerDeath");
        }

        /// <summary>
        /// Same as CallRpcFire, but with a Vector3 payload.
        /// </summary>
        public void CallRpcRespawnPlayer(Vector3 _position)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcRespawnPlayer called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcRespawnPlayer);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(_position);
            base.SendRPCInternal(networkWriter, 0, "RpcRespawnPlayer");
        }

        /// <summary>
        /// Writes the sync state for this object. With forceAll it writes all seven fields in a
        /// fixed order, which the initial branch of OnDeserialize reads back. Otherwise it writes
        /// the dirty mask once, just before the first changed field, then each changed field in bit
        /// order. For example, after kills and deaths change it writes mask 96, then the kill
        /// count, then the death count, and returns true.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            if (forceAll)
            {
                writer.Write(this._playerName);
                writer.Write(this._playerColor);
                writer.Write(this._playerPosition);
                writer.Write(this._playerRotation);
                writer.Write(this._weaponRotation);
                // Counts are cast to uint here and back to int in OnDeserialize. The cast keeps
                // every bit, so the value survives the round trip.
                writer.WritePackedUInt32((uint)this._kills);
                writer.WritePackedUInt32((uint)this._deaths);
                return true;
            }
            bool flag = false;
            if ((base.syncVarDirtyBits & 1u) != 0u)
            {
                if (!flag)
                {
                    // The mask is written only once, before the first changed field, so the reader
                    // can read it first and then the fields.
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.Write(this._playerName);
            }
            if ((base.syncVarDirtyBits & 2u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.Write(this._playerColor);
            }
            if ((base.syncVarDirtyBits & 4u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.Write(this._playerPosition);
            }
            if ((base.syncVarDirtyBits & 8u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.Write(this._playerRotation);
            }
            if ((base.syncVarDirtyBits & 16u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.Write(this._weaponRotation);
            }
            if ((base.syncVarDirtyBits & 32u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this._kills);
            }
            if ((base.syncVarDirtyBits & 64u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this._deaths);
            }
            // Nothing changed, but the mask is still written. This keeps the reader, which always
            // reads a mask first, aligned; false reports that no field was sent.
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            return flag;
        }

        /// <summary>
        /// Mirror of OnSerialize. The initial branch reads all seven fields in the same order;
        /// otherwise it reads the mask, then only the fields whose bits are set, in ascending bit
        /// order. Values go straight into the fields, so the SyncVar properties and their dirty
        /// bits are not touched on the receiving side.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                this._playerName = reader.ReadString();
                this._playerColor = reader.ReadColor();
                this._playerPosition = reader.ReadVector3();
                this._playerRotation = reader.ReadQuaternion();
                this._weaponRotation = reader.ReadQuaternion();
                this._kills = (int)reader.ReadPackedUInt32();
                this._deaths = (int)reader.ReadPackedUInt32();
                return;
            }
            // For example, a mask of 5 (bits 1 and 4) reads the name, then the position.
            int num = (int)reader.ReadPackedUInt32();
            if ((num & 1) != 0)
            {
                this._playerName = reader.ReadString();
            }
            if ((num & 2) != 0)
            {
                this._playerColor = reader.ReadColor();
            }
            if ((num & 4) != 0)
            {
                this._playerPosition = reader.ReadVector3();
            }
            if ((num & 8) != 0)
            {
                this._playerRotation = reader.ReadQuaternion();
            }
            if ((num & 16) != 0)
            {
                this._weaponRotation = reader.ReadQuaternion();
            }
            if ((num & 32) != 0)
            {
                this._kills = (int)reader.ReadPackedUInt32();
            }
            if ((num & 64) != 0)
            {
                this._deaths = (int)reader.ReadPackedUInt32();
            }
        }

        /// <summary>
        /// Runs once for the type. It gives each command and RPC a numeric id and registers the
        /// matching Invoke method under that id, which is how an incoming message finds its
        /// handler. The Call methods write these same ids.
        /// </summary>
        static csNetworkPlayer()
        {
            csNetworkPlayer.kCmdCmdUpdatePlayerPosition = -791235246;
            NetworkBehaviour.RegisterCommandDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kCmdCmdUpdatePlayerPosition, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeCmdCmdUpdatePlayerPosition));
            csNetworkPlayer.kCmdCmdUpdatePlayerRotation = -1579340889;
            NetworkBehaviour.RegisterCommandDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kCmdCmdUpdatePlayerRotation, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeCmdCmdUpdatePlayerRotation));
            csNetworkPlayer.kCmdCmdTryFire = -244611278;
            NetworkBehaviour.RegisterCommandDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kCmdCmdTryFire, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeCmdCmdTryFire));
            csNetworkPlayer.kCmdCmdSetWeaponRotation = 1537714717;
            NetworkBehaviour.RegisterCommandDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kCmdCmdSetWeaponRotation, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeCmdCmdSetWeaponRotation));
            csNetworkPlayer.kCmdCmdDie = -1397576287;
            NetworkBehaviour.RegisterCommandDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kCmdCmdDie, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeCmdCmdDie));
            csNetworkPlayer.kRpcRpcFire = 170932747;
            NetworkBehaviour.RegisterRpcDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kRpcRpcFire, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeRpcRpcFire));
            csNetworkPlayer.kRpcRpcOnPlayerDeath = -336170881;
            NetworkBehaviour.RegisterRpcDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kRpcRpcOnPlayerDeath, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeRpcRpcOnPlayerDeath));
            csNetworkPlayer.kRpcRpcRespawnPlayer = 1932399092;
            NetworkBehaviour.RegisterRpcDelegate(typeof(csNetworkPlayer), csNetworkPlayer.kRpcRpcRespawnPlayer, new NetworkBehaviour.CmdDelegate(csNetworkPlayer.InvokeRpcRpcRespawnPlayer));
            NetworkCRC.RegisterBehaviour("csNetworkPlayer", 0);
        }

        /// <summary>
        /// Command and RPC ids, set by the static constructor and written into every outgoing
        /// message.
        /// </summary>
        private static int kCmdCmdUpdatePlayerPosition;

        private static int kCmdCmdUpdatePlayerRotation;

        private static int kCmdCmdTryFire;

        private static int kRpcRpcFire;

        private static int kCmdCmdSetWeaponRotation;

        private static int kCmdCmdDie;

        private static int kRpcRpcOnPlayerDeath;

        private static int kRpcRpcRespawnPlayer;

        private void UNetVersion()
        {
        }

        #endregion

    }

}
