/*
 * Tournament restriction levels with explicit values from 0 to 3.
 */
namespace Slotmachine.Tournament.Logic
{
    public enum RestrictionType
    {
        NoRestriction = 0,
        Not1 = 1,
        Not12 = 2,
        Not123 = 3,
    }
}
