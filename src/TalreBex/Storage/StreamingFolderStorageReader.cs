/*
 * Reads a comma-separated table mapping hashes to file paths from streaming assets into a
 * dictionary. It then uses a resource's lowercased hash to answer existence checks and to load raw
 * bytes. LoadMetaState must run first: until then the map is empty and every lookup misses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using TalreBex.AssetsManagment;

namespace TalreBex.Storage
{
	public class StreamingFolderStorageReader : IStorageReader
	{
		private readonly string metaFilePath;
        private readonly Dictionary<string, string> hashFilePathMap = new Dictionary<string, string>();
		public StreamingFolderStorageReader (string filePath)
		{
			metaFilePath = filePath;
		}

		public void LoadMetaState ()
		{
			string path = System.IO.Path.Combine (Application.streamingAssetsPath, metaFilePath);
			string hashFileTable = AssetsManagment.LocalResources.LoadText (path);
			
			if(!string.IsNullOrEmpty(hashFileTable))
			{
				// Normalize the file for any platform
				hashFileTable = hashFileTable.Replace("\r\n", "\n").Replace("\n\r", "\n");
				// Empty lines are dropped. Only the first comma splits a line, so
				// "AbC1,dir/a,b.bin" gives hash "abc1" and path "dir/a,b.bin".
				var lines = hashFileTable.Split(new string[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
				for(int i=0;i<lines.Length;i++)
				{
					string line = lines[i].Trim();
					int sepIndex = line.IndexOf(",", StringComparison.Ordinal);
					if(sepIndex == -1)
					{
						TeldaRen.LLogger.Current.Debug($"[StreamingFolderStorageReader] line {line} not valid");
						continue;
					}
                    // The hash is lowercased here and again at lookup, so matching ignores case.
                    var hash = line.Substring(0, sepIndex).ToLowerInvariant();
                    var val = line.Substring(sepIndex + 1, line.Length - sepIndex - 1);
                    val = val.Trim();

                    if (Application.platform == RuntimePlatform.IPhonePlayer){
						// Fix windows slashing
						val = val.Replace(@"\", "/");
					}
                    // Add throws on a hash already present, so a repeated hash in the table, or a
                    // second LoadMetaState call, stops loading at that line.
                    hashFilePathMap.Add(hash.Trim(), val);
				}
			}
		}

        public bool IsExists(ResourceItemData referenceItem)
        {
			string hash = referenceItem.Hash.ToLowerInvariant();
            return hashFilePathMap.ContainsKey(hash);
        }

        public Task<byte[]> GetRaw (ResourceItemData referenceItem)
		{
			var hash = referenceItem.Hash.ToLowerInvariant ();
            if(!hashFilePathMap.ContainsKey(hash))
            {
                // An unknown hash gives a faulted task rather than a thrown exception, so the
                // error surfaces when the caller awaits.
                return TaskExceptionHelper.ToTask<byte[]>(new Exception($"not found {hash}"));
            }

			var meta = hashFilePathMap[hash]; 

            return StreamingLoader.Load(meta);
		}
	}
}
