/*
 * Declares input queries: two float axes plus jump and fire buttons.
 */
namespace PelnoNor
{
    public interface IInputState
    {
        float GetHorizontalAxis();
        float GetVerticalAxis();
        bool GetButtonJump();
        bool GetButtonFire();
    }
}
