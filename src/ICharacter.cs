/*
 * Declares what a character offers: dying, input-driven moving and jumping, gravity vector and
 * position.
 */
using UnityEngine;

namespace PelnoNor
{
    public interface ICharacter
    {
        void Die();
        void TryMove(csInputState _inputState);
        void TryJump(csInputState _inputState);
        Vector2 GetGravityVector();
        void SetGravityVector(Vector2 _vector);
        Vector2 GetPosition();
    }
}
