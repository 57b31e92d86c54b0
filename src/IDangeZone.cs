/*
 * Declares a zone that is updated by passing one float progress value.
 */
namespace PelnoNor
{
    public interface IDangeZone
    {
        void UpdateZone(float _progress);
    }
}
