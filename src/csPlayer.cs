/*
 * Turns local input into character actions and network commands for one player, and passes death
 * and respawn calls from csNetworkPlayer on to the character. Only the local player's instance
 * reads input. Update samples it and handles per-frame actions: gravity turning, aiming and
 * firing. FixedUpdate reuses the last sample for movement and jumping. Aim and fire go to the
 * server as csNetworkPlayer commands instead of acting locally.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;

namespace PelnoNor
{
    public class csPlayer : MonoBehaviour, IPlayer
    {

        public enum UpdateMode
        {
            General, Physics
        }

        [SerializeField]
        private csNetworkPlayer _networkPlayer;

        [SerializeField]
        private csCharacter _character;

        [SerializeField]
        private Texture2D _cursor;

        private Camera _camera;

        private const string AXIS_HORIZONTAL = "Horizontal";

        private const string AXIS_VERTICAL = "Vertical";

        private const string BUTTON_JUMP = "Jump";

        private const string BUTTON_FIRE = "Fire1";

        /// <summary>
        /// Input sampled in Update and reused by the following FixedUpdate calls. It is null until
        /// the first Update; ProcessUserInput does nothing with it then.
        /// </summary>
        private csInputState _lastInputState;

        private void Start()
        {
            if (IsLocalPlayer())
            {
                // The main camera becomes a child placed 10 units back on z, so it follows this
                // player.
                _camera = Camera.main;
                if (_camera)
                {
                    _camera.transform.parent = transform;
                    _camera.transform.localPosition = -10f * Vector3.forward;
                }

                // The hotspot sits at the texture centre, for example (16, 16) for a 32 by 32
                // cursor.
                var _cursorHotspot = new Vector2(_cursor.width / 2f, _cursor.height / 2f);
                Cursor.SetCursor(_cursor, _cursorHotspot, CursorMode.Auto);
            }
        }

        private void Update()
        {
            if (IsLocalPlayer())
            {
                _lastInputState = GetInputState();
                ProcessUserInput(_lastInputState, _character, UpdateMode.General);
            }
        }

        private void FixedUpdate()
        {
            if (IsLocalPlayer())
            {
                ProcessUserInput(_lastInputState, _character, UpdateMode.Physics);
            }
        }

        private csInputState GetInputState()
        {
            var _horizontal = CrossPlatformInputManager.GetAxisRaw(AXIS_HORIZONTAL);
            var _vertical = CrossPlatformInputManager.GetAxisRaw(AXIS_VERTICAL);
            var _buttonJump = CrossPlatformInputManager.GetButton(BUTTON_JUMP);
            var _buttonFire = CrossPlatformInputManager.GetButton(BUTTON_FIRE);
            return new csInputState(_horizontal, _vertical, _buttonJump, _buttonFire);
        }

        /// <summary>
        /// Each call handles one mode only. Physics does movement and jumps; General does gravity
        /// turns, aim and fire.
        /// </summary>
        private void ProcessUserInput(csInputState _inputState, ICharacter _character, UpdateMode _updateMode)
        {
            if (_inputState != null && _character != null)
            {
                var _buttonJump = _inputState.GetButtonJump();
                var _buttonFire = _inputState.GetButtonFire();
                if (_updateMode == UpdateMode.Physics)
                {
                    _character.TryMove(_inputState);
                    if (_buttonJump)
                    {
                        _character.TryJump(_inputState);
                    }
                }
                if (_updateMode == UpdateMode.General)
                {
                    if (Input.GetKeyDown(KeyCode.Q))
                    {
                        // Vector2.Perpendicular turns a vector 90 degrees counter-clockwise, (x,
                        // y) to (-y, x). With gravity (0, -1), E gives (1, 0), while Q turns the
                        // negated vector and gives (-1, 0). The two keys therefore turn gravity
                        // opposite ways.
                        _character.SetGravityVector(Vector2.Perpendicular(-_character.GetGravityVector()));
                    }
                    if (Input.GetKeyDown(KeyCode.E))
                    {
                        _character.SetGravityVector(Vector2.Perpendicular(_character.GetGravityVector()));
                    }
                    if (_camera)
                    {
                        var _worldMousePosition = (Vector2)_camera.ScreenToWorldPoint(CrossPlatformInputManager.mousePosition);
                        var _direction = (_worldMousePosition - _character.GetPosition()).normalized;
                        // Forward on z with up set perpendicular to the aim puts the rotation's
                        // right axis on the aim direction. Aiming straight right, (1, 0), gives
                        // identity.
                        var _weaponRotation = Quaternion.LookRotation(Vector3.forward, Vector2.Perpendicular(_direction));
                        // Sent every frame. Firing passes the same rotation, so the server checks
                        // the shot with the current aim.
                        _networkPlayer.CallCmdSetWeaponRotation(_weaponRotation);
                        if (_buttonFire)
                        {
                            _networkPlayer.CallCmdTryFire(_weaponRotation);
                        }
                    }
                }
            }
        }

        public void OnPlayerDeath()
        {
            if (_character)
            {
                _character.OnPlayerDeath();
            }
        }

        public void OnPlayerRespawn(Vector3 _position)
        {
            if (_character)
            {
                _character.OnPlayerRespawn(_position);
            }
        }

        public csCharacter GetCharacter()
        {
            return _character;
        }

        /// <summary>
        /// False when no network player is assigned.
        /// </summary>
        public bool IsLocalPlayer()
        {
            return _networkPlayer && _networkPlayer.isLocalPlayer;
        }

        public csNetworkPlayer GetNetworkPlayer()
        {
            return _networkPlayer;
        }

    }

}
