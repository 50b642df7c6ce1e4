/*
 * Enumerates six chat triggers with implicit values 0 to 5, so reordering the members renumbers
 * them.
 */
namespace Assets.Scripts.Game.Bingo.Chat
{
    public enum ChatTriggersEnum
    {
        PLAYER_SILENT,
        PLAYER_TALK,
        BOT_TALK,
        AUTO_SEND,
        PLAYER_BINGO,
        BOT_BINGO
    }
}
