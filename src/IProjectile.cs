namespace PelnoNor
{
    /// <summary>
    /// Projectile that remembers the character who fired it.
    /// </summary>
    public interface IProjectile
    {
        void SetOwner(csCharacter _character);
    }
}
