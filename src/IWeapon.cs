using UnityEngine;

namespace PelnoNor
{
    /// <summary>
    /// Weapon that decides whether it can fire and fires projectiles for its owner.
    /// </summary>
    public interface IWeapon
    {
        bool CanFire(csInputState _inputState, Quaternion _weaponRotation);
        void Fire(csCharacter _owner, Quaternion _weaponRotation);
        void SetWeaponRotation(Quaternion _rotation);
    }
}
