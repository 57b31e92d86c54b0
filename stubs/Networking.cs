// Stand-in for UNet (UnityEngine.Networking) as a host: server and local client in one process. Commands and RPCs
// run at once on this process through the delegates that the behaviours register. Not UNet.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute
    {
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint _value)
        {
            Value = _value;
        }

        public uint Value { get; }

        public override string ToString() => Value.ToString();
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
        /// <summary>
        /// Set by the host on its own player.
        /// </summary>
        public bool isLocalPlayer;
    }

    public class NetworkStartPosition : MonoBehaviour
    {
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Does nothing in this stub; UNet records the behaviour's name and channel for its script
        /// CRC check.
        /// </summary>
        public static void RegisterBehaviour(string _name, int _channel)
        {
        }
    }

    public static class NetworkServer
    {
        private static uint _lastId;

        public static bool active { get; internal set; }

        /// <summary>
        /// Gives the object's identity a new netId.
        /// </summary>
        public static void Spawn(GameObject _object)
        {
            // Only sets the netId: there is no check that the server is active and nothing happens
            // without an identity. UNet logs an error in both cases and also sends the spawn to
            // the clients.
            NetworkIdentity identity = _object.GetComponent<NetworkIdentity>();

            if (identity)
            {
                identity.netId = new NetworkInstanceId(++_lastId);
            }
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public void StartHost()
        {
            // Only sets both flags. UNet's StartHost starts a server and a local client and
            // returns that client.
            NetworkServer.active = NetworkClient.active = true;
        }

        public void StopHost()
        {
            NetworkServer.active = NetworkClient.active = false;
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        public NetworkWriter()
        {
            _writer = new BinaryWriter(_stream);
        }

        public void Write(short _value) => _writer.Write(_value);

        public void Write(string _value) => _writer.Write(_value);

        public void Write(NetworkInstanceId _value) => WritePackedUInt32(_value.Value);

        public void Write(Color _value) => WriteFloats(_value.r, _value.g, _value.b, _value.a);

        public void Write(Vector3 _value) => WriteFloats(_value.x, _value.y, _value.z);

        public void Write(Quaternion _value) => WriteFloats(_value.x, _value.y, _value.z, _value.w);

        public void WritePackedUInt32(uint _value) => _writer.Write7BitEncodedInt((int)_value);

        public byte[] ToArray() => _stream.ToArray();

        private void WriteFloats(params float[] _values)
        {
            foreach (float value in _values)
            {
                _writer.Write(value);
            }
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader _reader;

        public NetworkReader(byte[] _buffer)
        {
            _reader = new BinaryReader(new MemoryStream(_buffer));
        }

        public short ReadInt16() => _reader.ReadInt16();

        public string ReadString() => _reader.ReadString();

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        public Color ReadColor() => new Color(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());

        public Vector3 ReadVector3() => new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());

        public Quaternion ReadQuaternion() => new Quaternion(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());

        public uint ReadPackedUInt32() => (uint)_reader.Read7BitEncodedInt();
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        private static readonly Dictionary<int, CmdDelegate> _commands = new Dictionary<int, CmdDelegate>();
        private static readonly Dictionary<int, CmdDelegate> _rpcs = new Dictionary<int, CmdDelegate>();

        /// <summary>
        /// On the host every object is on the server.
        /// </summary>
        public bool isServer => NetworkServer.active;

        public bool isLocalPlayer
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();

                return identity && identity.isLocalPlayer;
            }
        }

        public uint syncVarDirtyBits { get; private set; }

        /// <summary>
        /// Sets the field, and the dirty bit where the value changed.
        /// </summary>
        protected void SetSyncVar<T>(T _value, ref T _field, uint _dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(_value, _field))
            {
                syncVarDirtyBits |= _dirtyBit;
            }

            _field = _value;
        }

        public virtual bool OnSerialize(NetworkWriter _writer, bool _initialState) => false;

        public virtual void OnDeserialize(NetworkReader _reader, bool _initialState)
        {
        }

        protected static void RegisterCommandDelegate(Type _type, int _hash, CmdDelegate _handler)
        {
            _commands[_hash] = _handler;
        }

        protected static void RegisterRpcDelegate(Type _type, int _hash, CmdDelegate _handler)
        {
            _rpcs[_hash] = _handler;
        }

        protected void SendCommandInternal(NetworkWriter _writer, int _channelId, string _name)
        {
            // The channel and name are ignored and the command runs at once in this process; UNet
            // sends it as a message to the server.
            Dispatch(_commands, _writer);
        }

        protected void SendRPCInternal(NetworkWriter _writer, int _channelId, string _name)
        {
            // The channel and name are ignored and the call runs at once on this behaviour alone;
            // UNet sends it from the server to the clients.
            Dispatch(_rpcs, _writer);
        }

        /// <summary>
        /// Reads the message header (two shorts, the packed hash, the netId) and runs the delegate for that hash on
        /// this behaviour, with the reader at its arguments.
        /// </summary>
        private void Dispatch(Dictionary<int, CmdDelegate> _table, NetworkWriter _writer)
        {
            var reader = new NetworkReader(_writer.ToArray());

            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            reader.ReadNetworkId();
            // The netId is read past and the delegate runs on this behaviour, whereas UNet finds
            // the target object by that netId.
            _table[hash](this, reader);
        }
    }
}
