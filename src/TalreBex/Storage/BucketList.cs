using System.Collections.Generic;

namespace TalreBex.Storage
{
    /// <summary>
    /// One version of a named list of files (a bucket): what BucketsStorage downloads, and what it
    /// keeps as a bucket's target and loaded versions.
    /// </summary>
    public class BucketList
    {
        public int Version { get; set; }
        public string Name { get; set; }
        public List<ResourceItemData> Items { get; set; }
    }
}
