/*
 * Plain pair of integer settings: RiggedCount and RiggedLevel.
 */
namespace Slotmachine.Loby.Models
{
    public class RiggedSettings
    {
        public int RiggedCount { get; set; }

        public int RiggedLevel { get; set; }
    }
}
