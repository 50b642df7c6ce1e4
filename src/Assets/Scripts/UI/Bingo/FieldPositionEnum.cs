/*
 * Names the left, center and right positions as 1 to 3, so the default value 0 matches no member.
 */
namespace Assets.Scripts.UI.Bingo
{
    public enum FieldPositionEnum
    {
        Left = 1,
        Center = 2,
        Right = 3
    }
}
