namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Entry for one collected collection item.
    /// </summary>
    public class CollectionUserType
    {
        public CollectionUserType()
        { }
        /// <summary>
        /// Unicue id of collection entity - actually not unique, all the subobjects should have same id!
        /// </summary>
        public string Id
        {
            get; set;
        }

        /// <summary>
        /// Collected times
        /// </summary>
        public int Count
        {
            get; set;
        }
        
        /// <summary>
        /// Collection quality - common, rare, unique, etc.
        /// </summary>
        public string Quality
        {
            get; set;
        }
    }
}
