namespace Slotmachine.Logic.Models
{
    public enum NudgeType
    {
        /// <summary>
        /// Up and Down take the implicit values 1 and 2, and Both is 3; reordering renumbers them.
        /// </summary>
        None = 0,
        Up,
        Down,
        Both,
        /// <summary>
        /// No nudge of its own; the symbol is the random filler shown beside a nudged result.
        /// </summary>
        Random
    }
}
