/*
 * Enumerates short chat message identifiers whose implicit values count up from 0 in declaration
 * order.
 */
namespace Assets.Scripts.Game.Bingo.Chat
{
    public enum ChatMessageId
    {
        HI,
        GL,
        WTG,
        TY,
        WOW,
        GR8,
        YW,
        GJ
    }
}
