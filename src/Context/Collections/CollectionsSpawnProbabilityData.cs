/*
 * Plain data record for a collection's spawn probability, with its name, quality and description.
 */
namespace Context.Collections
{
    public class CollectionsSpawnProbabilityData
    {
        public string collection_name { get; set;}

        public string collection_quality { get; set; }

        public double probability { get; set; }

        public string description { get; set; }
    }
}
