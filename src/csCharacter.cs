/*
 * Drives one player's character body. Input arrives through TryMove, TryJump and Fire, and each is
 * gated by an alive flag. Input becomes Rigidbody2D forces along axes derived from a settable
 * gravity vector, so the same code walks on floors or walls. Short raycasts from the ground and
 * wall check points decide grounded and wall-contact states, which both movement and jumping use.
 * Die only asks the network player to kill the character, while OnPlayerDeath and a later
 * OnPlayerRespawn hide and restore the body. Each physics step the local instance sends its pose,
 * and remote instances follow the pose they receive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PelnoNor
{
    public class csCharacter : MonoBehaviour, ICharacter
    {
        [SerializeField]
        private csPlayer _player;
        [SerializeField]
        private csWeapon _currentWeapon;

        [SerializeField]
        [Header("Rendering")]
        private GameObject _visuals;
        [SerializeField]
        private Transform _spriteSoldier;
        [SerializeField]
        private Animator _spriteSoldierAnimator;
        [SerializeField]
        private GameObject _prefabBlood;
        [SerializeField]
        private GameObject _prefabRespawn;
        [SerializeField]
        private Transform[] _groundCheckPoints;
        [SerializeField]
        private Transform[] _leftWallCheckPoints;
        [SerializeField]
        private Transform[] _rightWallCheckPoints;

        [SerializeField]
        [Header("Physics")]
        private Vector2 _gravityVector = Vector2.down;
        /// <summary>
        /// Forces are scaled by these values on each call. Move uses the ground or air value, and
        /// adds the extra gravity force only while airborne and not against a wall.
        /// </summary>
        private float _movementForcePerSecond = 80.0f;
        private float _movementAirForcePerSecond = 40.0f;
        /// <summary>
        /// Move clamps the sideways speed to the range -20 to 20.
        /// </summary>
        private float _maxMovementSpeed = 20.0f;
        private float _jumpForce = 1200.0f;
        private float _wallOffJumpForce = 3000.0f;
        private float _gravityForce = 80.0f;
        private float _lastMovementTime;
        private float _lastJumpTime;
        /// <summary>
        /// Minimum seconds between jumps, so a character still touching the ground just after
        /// takeoff can't jump again straight away.
        /// </summary>
        private const float NEXT_JUMP_DELAY = 0.2f;
        /// <summary>
        /// Length of every contact raycast; a hit within this distance of a check point counts as
        /// touching.
        /// </summary>
        private const float TOUCH_DISTANCE = 0.005f;

        /// <summary>
        /// OnPlayerDeath clears this, and only the end of the respawn coroutine sets it again;
        /// movement, jumping, firing and the per-frame updates all check it.
        /// </summary>
        private bool _isAlive = true;

        private Rigidbody2D _rigidbody2d;
        private Collider2D _collider;
        /// <summary>
        /// OnPlayerDeath saves the body type here because it makes the body static, and the respawn
        /// coroutine restores it.
        /// </summary>
        private RigidbodyType2D _cachedBodyType;

        /// <summary>
        /// The local state changes later, when OnPlayerDeath runs. With no player or network
        /// player, nothing happens.
        /// </summary>
        public void Die()
        {
            csNetworkPlayer networkPlayer = _player ? _player.GetNetworkPlayer() : null;

            if (networkPlayer)
            {
                networkPlayer.CallCmdDie();
            }
        }

        public void TryMove(csInputState _inputState)
        {
            if (CanMove(_inputState))
            {
                Move(_inputState);
            }
        }

        public void TryJump(csInputState _inputState)
        {
            if (CanJump(_inputState))
            {
                Jump(_inputState);
            }
        }

        private bool CanMove(csInputState _inputState)
        {
            return _isAlive;
        }

        private bool CanJump(csInputState _inputState)
        {
            // Contact and delay must both pass: a jump at time 3.0 blocks the next one until time
            // is past 3.2.
            return _isAlive && (IsGrounded() || IsStickedToWall(_inputState)) && Time.time - _lastJumpTime > NEXT_JUMP_DELAY;
        }

        public bool CanFire(csInputState _inputState, Quaternion _weaponRotation)
        {
            csWeapon weapon = GetCurrentWeapon();

            return _isAlive && weapon && weapon.CanFire(_inputState, _weaponRotation);
        }

        private bool IsGrounded()
        {
            if (_groundCheckPoints != null)
            {
                foreach (var point in _groundCheckPoints)
                {
                    // Each ray points along its check point's own up axis, and the first hit ends
                    // the search.
                    if (point != null && Physics2D.Raycast(point.position, point.up, TOUCH_DISTANCE))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsStickedToWall(csInputState _inputState)
        {
            // A wall counts only while the input pushes toward it: negative input tests the left
            // points, positive input tests the right ones, and zero or null input tests none.
            float horizontalAxis = _inputState != null ? _inputState.GetHorizontalAxis() : 0.0f;

            return (horizontalAxis < 0.0f && IsTouchingWall(_leftWallCheckPoints)) || (horizontalAxis > 0.0f && IsTouchingWall(_rightWallCheckPoints));
        }

        private bool IsTouchingWall(Transform[] _checkPoints)
        {
            if (_checkPoints != null)
            {
                foreach (var point in _checkPoints)
                {
                    if (point != null && Physics2D.Raycast(point.position, point.up, TOUCH_DISTANCE))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void Move(csInputState _inputState)
        {
            var currentTime = Time.time;
            float horizontalAxis = _inputState != null ? _inputState.GetHorizontalAxis() : 0.0f;
            float verticalAxis = _inputState != null ? _inputState.GetVerticalAxis() : 0.0f;

            Vector2 upVector = GetUpVector();
            Vector2 rightVector = GetRightVector();

            if (_rigidbody2d)
            {
                // Mathf.Sign returns 1 for zero, so the explicit zero test is needed. When input
                // opposes the sideways motion or is released, only the up-axis velocity is kept:
                // moving right at 5 while pressing -1 drops the sideways speed to 0.
                if (!Mathf.Sign(horizontalAxis).Equals(Mathf.Sign(Vector2.Dot(_rigidbody2d.velocity, rightVector))) || horizontalAxis.Equals(0.0f))
                {
                    _rigidbody2d.velocity = upVector * Vector2.Dot(_rigidbody2d.velocity, upVector);
                }

                Vector2 force = rightVector * horizontalAxis;
                var isGrounded = IsGrounded();
                var isStickedToWall = IsStickedToWall(_inputState);

                if (isGrounded)
                {
                    _rigidbody2d.AddForce(force * _movementForcePerSecond);
                }
                else
                {
                    _rigidbody2d.AddForce(force * _movementAirForcePerSecond);

                    if (!isStickedToWall)
                    {
                        _rigidbody2d.AddForce(-upVector * _gravityForce);
                    }
                }

                // Rebuilds the velocity from its two axis parts. The sideways part is clamped, and
                // the up-axis part is zeroed while grounded or pressed against a wall, which makes
                // the character cling to the wall. With gravity (0,-1), a grounded velocity of
                // (25,-3) becomes (20,0).
                _rigidbody2d.velocity = rightVector * Mathf.Clamp(Vector2.Dot(_rigidbody2d.velocity, rightVector), -_maxMovementSpeed, _maxMovementSpeed) + upVector * (isGrounded || isStickedToWall ? 0 : Vector2.Dot(_rigidbody2d.velocity, upVector));
                _lastMovementTime = currentTime;
            }

            if (_spriteSoldier && horizontalAxis != 0.0f)
            {
                float angle = horizontalAxis > 0.0f ? 0.0f : 180.0f;

                // Mirrors the sprite through its Y angle (0 faces right, 180 faces left) and keeps
                // the X and Z angles; zero input keeps the last facing.
                _spriteSoldier.localEulerAngles = Vector3.right * _spriteSoldier.localEulerAngles.x + Vector3.up * angle + Vector3.forward * _spriteSoldier.localEulerAngles.z;
            }

            if (_spriteSoldierAnimator)
            {
                // The walk animation runs only while there is sideways input.
                _spriteSoldierAnimator.speed = horizontalAxis != 0.0f ? 1.0f : 0.0f;
            }
        }

        private void Jump(csInputState _inputState)
        {
            var currentTime = Time.time;
            float horizontalAxis = _inputState != null ? _inputState.GetHorizontalAxis() : 0.0f;

            Vector2 upVector = GetUpVector();
            Vector2 rightVector = GetRightVector();

            if (_rigidbody2d)
            {
                // Drops the up-axis velocity so that a falling speed doesn't eat into the jump.
                _rigidbody2d.velocity = Vector3.Project(_rigidbody2d.velocity, rightVector);

                Vector2 force = upVector;

                _rigidbody2d.AddForce(force * _jumpForce);

                if (IsStickedToWall(_inputState))
                {
                    // Pushes away from the wall being pressed: holding right (1) pushes toward
                    // -right. Zeroing the velocity doesn't cancel the jump force added above,
                    // because added forces act at the next physics step, so a wall jump goes both
                    // up and away.
                    Vector2 wallOffForce = -Mathf.Sign(horizontalAxis) * rightVector;

                    _rigidbody2d.velocity = Vector2.zero;
                    _rigidbody2d.AddForce(wallOffForce * _wallOffJumpForce);
                }

                _lastJumpTime = currentTime;
            }
        }

        public void Fire(csInputState _inputState, Quaternion _weaponRotation)
        {
            csWeapon weapon = GetCurrentWeapon();

            if (weapon)
            {
                weapon.Fire(this, _weaponRotation);
            }
        }

        private csWeapon GetCurrentWeapon()
        {
            return _currentWeapon;
        }

        public void SetWeaponRotation(Quaternion _rotation)
        {
            if (GetCurrentWeapon())
            {
                GetCurrentWeapon().SetWeaponRotation(_rotation);
            }
        }

        public void SetGravityVector(Vector2 _vector)
        {
            _gravityVector = _vector;
        }

        public Vector2 GetGravityVector()
        {
            return _gravityVector;
        }

        public Vector2 GetPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Up is opposite to gravity, and right is gravity turned 90 degrees counterclockwise, so
        /// gravity (0,-1) gives up (0,1) and right (1,0).
        /// </summary>
        private Vector2 GetUpVector()
        {
            return -_gravityVector;
        }

        private Vector2 GetRightVector()
        {
            return Vector2.Perpendicular(_gravityVector);
        }

        private bool IsLocalPlayer()
        {
            return _player && _player.IsLocalPlayer();
        }

        public void NetworkSpawn(GameObject _go)
        {
            if (_player && _player.GetNetworkPlayer())
            {
                _player.GetNetworkPlayer().NetworkSpawn(_go);
            }
        }

        public csPlayer GetPlayer()
        {
            return _player;
        }

        /// <summary>
        /// Hides and freezes the body rather than destroying it, so that OnPlayerRespawn can bring
        /// it back.
        /// </summary>
        public void OnPlayerDeath()
        {
            _isAlive = false;

            if (_visuals)
            {
                _visuals.SetActive(false);
            }

            if (_collider)
            {
                _collider.enabled = false;
            }

            if (_rigidbody2d)
            {
                _cachedBodyType = _rigidbody2d.bodyType;
                _rigidbody2d.bodyType = RigidbodyType2D.Static;
            }

            if (_prefabBlood)
            {
                Instantiate(_prefabBlood, transform.position, transform.rotation);
            }
        }

        /// <summary>
        /// Expects OnPlayerDeath to have run first, because the coroutine restores the body type
        /// cached there.
        /// </summary>
        public void OnPlayerRespawn(Vector3 _position)
        {
            transform.position = _position;
            transform.rotation = Quaternion.identity;

            StartCoroutine(OnPlayerRespawnHelper());
        }

        private IEnumerator OnPlayerRespawnHelper()
        {
            if (_prefabRespawn)
            {
                Instantiate(_prefabRespawn, transform.position, Quaternion.identity);
            }

            // For half a second after the respawn effect appears, the character stays hidden, has
            // no collider and can't act.
            yield return new WaitForSeconds(0.5f);

            if (_visuals)
            {
                _visuals.SetActive(true);
            }

            if (_collider)
            {
                _collider.enabled = true;
            }

            if (_rigidbody2d)
            {
                _rigidbody2d.bodyType = _cachedBodyType;
            }

            _isAlive = true;
        }

        private void Start()
        {
            _rigidbody2d = GetComponent<Rigidbody2D>();
            _collider = GetComponent<Collider2D>();

            IsLocalPlayer();
        }

        private void Update()
        {
            if (_isAlive)
            {
                if (IsLocalPlayer())
                {
                    // Turns the character's up toward the opposite of gravity, covering 10 times
                    // the frame time of the gap each frame (about 0.16 at 60 frames per second).
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.forward, -_gravityVector), 10.0f * Time.deltaTime);
                }
                else if (_rigidbody2d)
                {
                    // Remote bodies are placed from network data, so while alive they are made
                    // kinematic every frame, which overrides the type restored on respawn.
                    _rigidbody2d.bodyType = RigidbodyType2D.Kinematic;
                }

                csNetworkPlayer networkPlayer = _player ? _player.GetNetworkPlayer() : null;

                if (networkPlayer)
                {
                    SetWeaponRotation(networkPlayer._weaponRotation);
                }
            }
        }

        private void FixedUpdate()
        {
            if (_isAlive)
            {
                csNetworkPlayer networkPlayer = _player ? _player.GetNetworkPlayer() : null;

                if (networkPlayer)
                {
                    if (IsLocalPlayer())
                    {
                        networkPlayer.SendPlayerPosition(transform.position);
                        networkPlayer.SendPlayerRotation(transform.rotation);
                    }
                    else
                    {
                        // Remote instances cover 10 times the fixed step of the remaining gap (a
                        // fifth of it with a 0.02 second step), while their rotation snaps to the
                        // received value.
                        transform.position = Vector3.Lerp(transform.position, networkPlayer._playerPosition, 10.0f * Time.fixedDeltaTime);
                        transform.rotation = networkPlayer._playerRotation;
                    }
                }
            }
        }
    }
}
