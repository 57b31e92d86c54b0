/*
 * Spawns projectiles under a fire-rate limit: CanFire checks ammo and time since the last shot,
 * and Fire rotates the weapon, spawns a projectile owned by the shooter and records the shot
 * without checking again.
 */
using UnityEngine;

namespace PelnoNor
{
    public class csWeapon : MonoBehaviour, IWeapon
    {
        [SerializeField]
        private string _name = "default";
        [SerializeField]
        private csProjectile _prefabProjectile;
        [SerializeField]
        private Transform _projectileOrigin;
        private float _fireRate = 5f;
        private float _lastFireTime = float.NegativeInfinity;
        private int _ammoCount = int.MaxValue;

        public bool CanFire(csInputState _inputState, Quaternion _weaponRotation)
        {
            // At rate 5 the gap must exceed 0.2 s, and the negative-infinity start lets the first
            // shot pass.
            return _ammoCount > 0 && Time.time - _lastFireTime > 1 / _fireRate;
        }
        public void Fire(csCharacter _owner, Quaternion _weaponRotation)
        {
            SetWeaponRotation(_weaponRotation);

            if (_prefabProjectile && _projectileOrigin)
            {
                Instantiate(_prefabProjectile, _projectileOrigin.position, _projectileOrigin.rotation).SetOwner(_owner);
            }

            // The shot is counted even when no projectile spawns.
            _ammoCount--;
            _lastFireTime = Time.time;
        }

        public void SetWeaponRotation(Quaternion _rotation)
        {
            transform.rotation = _rotation;
        }
    }
}
