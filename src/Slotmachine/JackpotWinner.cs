/*
 * Holds a jackpot winner's name and avatar as plain strings.
 */
namespace Slotmachine
{
    public class JackpotWinner
    {
        public string Name { get; set; }

        public string Avatar { get; set; }
    }
}
