/*
 * Enumerates three chat message themes, Start, GameProcess and End, numbered 0, 1 and 2 by
 * position.
 */
namespace Assets.Scripts.Game.Bingo.Chat
{
    public enum ChatMessageTheme
    {
        Start,
        GameProcess,
        End
    }
}
