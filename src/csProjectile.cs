/*
 * Moves a projectile along its right axis. On the server it kills any other character it touches
 * and credits the kill to the shooter. Each copy destroys itself on its first contact or after
 * five seconds.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace PelnoNor
{
    public class csProjectile : NetworkBehaviour, IProjectile
    {

        private const float MAX_PROJECTILE_LIFETIME = 5f;

        private float _launchForce = 70f;

        private csCharacter _owner;

        private Rigidbody2D _rigidbody2d;

        private void Start()
        {
            _rigidbody2d = GetComponent<Rigidbody2D>();
            if (_rigidbody2d)
            {
                // Sets a velocity of 70 units per second along transform.right, the axis the
                // weapon rotation aims.
                _rigidbody2d.velocity = transform.right * _launchForce;
            }
            Destroy(gameObject, MAX_PROJECTILE_LIFETIME);
        }

        private void OnCollisionEnter2D(Collision2D _other)
        {
            Hit(_other.gameObject);
        }

        private void OnTriggerEnter2D(Collider2D _other)
        {
            Hit(_other.gameObject);
        }

        private void Hit(GameObject _go)
        {
            if (NetworkServer.active)
            {
                var _character = _go.gameObject.GetComponent<csCharacter>();
                // No kill happens when the owner is unset or the projectile hits its own shooter;
                // the projectile is still destroyed below.
                if (_character && _owner && (_owner != _character))
                {
                    _character.Die();
                    var _networkPlayer = _owner.GetPlayer() ? _owner.GetPlayer().GetNetworkPlayer() : null;
                    if (_networkPlayer)
                    {
                        _networkPlayer.AddKill();
                    }
                }
            }
            Destroy(gameObject);
        }

        public void SetOwner(csCharacter _character)
        {
            _owner = _character;
        }

        private void UNetVersion()
        {
        }

        /// <summary>
        /// No synced state exists, so nothing is written and false is returned.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

    }

}
