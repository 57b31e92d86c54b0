/*
 * Declares a network player whose only member sets its name string.
 */
namespace PelnoNor
{
    public interface INetworkPlayer
    {
        void SetPlayerName(string _name);
    }
}
