/*
 * Declares a player that hands out its csCharacter through one getter.
 */
namespace PelnoNor
{
    public interface IPlayer
    {
        csCharacter GetCharacter();
    }
}
