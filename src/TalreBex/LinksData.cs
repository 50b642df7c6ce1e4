/*
 * Keeps a list of links and, for each link alias, versioned inner data that is persisted through
 * an IStorager. For each of these it also keeps a bucket list in a BucketsStorage that describes
 * the item's downloadable resources. An index of saved versions per alias is loaded lazily,
 * cached, and written back after each change. Inner data is stored under keys built from name,
 * alias and version. Callers apply links first with ApplyLinkItems, because the alias lookups read
 * Links, which stays unset until then. Applying a new inner saves it, deletes other saved versions
 * of its alias, and registers its resources as a bucket list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.Response;
using TalreBex.Storage;

namespace TalreBex
{
	/// <summary>
	/// This is one resource entry in a bucket list, copied from a link's or an inner's resources.
	/// </summary>
	public class ResourceItemData
	{
		public string Name       { set; get; }
		public string Hash       { set; get; }
		public string RemotePath { set; get; }
		public string ContentType { set; get; }
	}
	public class CommonLinsInnerDataStorager< TInnerData, TLinkData >
		where TInnerData : class, IInnerData
		where TLinkData : class, ILinkData
	{
		private readonly IStorager      storager;
		/// <summary>
		/// Maps each alias to its saved versions in the order they were saved. It is null until
		/// GetSavedVersions first loads it, and after that the same instance is mutated and written
		/// back by SaveSavedVersions.
		/// </summary>
		private Dictionary< string, List< int > > cachedSavedVersions;
		private readonly BucketsStorage bucketsStorage;
		private readonly string name;
		public  readonly string LinksBucketListName;
		private readonly System.Func<string,string> getInnerBucketListNameFunc;
		private readonly System.Func<string, string,string> getLinkBucketItemNameFunc;
		public CommonLinsInnerDataStorager(string name,BucketsStorage bucketsStorage, IStorager storager,string linksBucketListName, System.Func<string,string> getInnerBucketListNameFunc, System.Func<string,string, string> getLinkBucketItemNameFunc) {
			this.name              = name;
			this.bucketsStorage    = bucketsStorage;
			this.storager          = storager;
			this.LinksBucketListName          = linksBucketListName;
			this.getInnerBucketListNameFunc          = getInnerBucketListNameFunc;
			this.getLinkBucketItemNameFunc = getLinkBucketItemNameFunc;
		}
		/// <summary>
		/// For example, with name "cfg", alias "main" and version 3, the key is
		/// "cfg.Configuration.main.3".
		/// </summary>
		private string GetKeyInner(string alias, int version) { 
			return string.Format( "{0}.Configuration.{1}.{2}", name, alias, version );
		}
		private string GetKeyMetaInners() { 
			return string.Format( "{0}.SavedVersions", name );
		}
		private void SaveSavedVersions() { 
			// Nothing is written until the index has been loaded, so a fresh instance never
			// overwrites the stored index with an empty one.
			if( cachedSavedVersions != null ) {
				var key = GetKeyMetaInners();
				storager.SaveDataSync( cachedSavedVersions, key );
			}
		}
		private Dictionary< string, List< int > > GetSavedVersions() { 
			if( cachedSavedVersions == null ) {
				var key = GetKeyMetaInners();
				// A missing stored index becomes an empty dictionary, so callers see "no saved
				// versions" instead of null.
				cachedSavedVersions = storager.GetDataSync< Dictionary< string, List< int > > >( key ) ?? new Dictionary<string, List<int>>();
			}
			return cachedSavedVersions;
		}
		/// <summary>
		/// The data is stored before its version is recorded, so the index only lists versions
		/// whose data was written. A version that is already listed is not added again.
		/// </summary>
		private void SaveInnerData( TInnerData inner ) { 
			var version      = inner.Version;
			var alias        = inner.Alias;
			var key          = GetKeyInner(alias, version);
			storager.SaveDataSync( inner, key );
			var cachedVersions = GetSavedVersions();
			if( cachedVersions.ContainsKey( alias ) ) {
				var savedVersions = cachedVersions[ alias ] ?? new List<int>();
				if( savedVersions.IndexOf( version ) == -1 ) {
					savedVersions.Add( version );
				}
			} else {
				cachedVersions.Add( alias,new List<int>{ version } );
			}
			SaveSavedVersions();
		}
		private TInnerData LoadInnerData( string alias, int version) { 
			var key          = GetKeyInner(alias, version);
			return storager.GetDataSync<TInnerData>( key );
		}
		/// <summary>
		/// The stored data is removed first, then the version entry. An alias whose list becomes
		/// empty is dropped from the index, and the index is saved again.
		/// </summary>
		private void DeleteInnerData( string alias, int version ) { 
			var key = GetKeyInner(alias, version);
			storager.Delete( key );
			var cachedVersions = GetSavedVersions();
			if( cachedVersions == null ) {
				return;
			}
			if( !cachedVersions.ContainsKey( alias ) ) {
				return;
			}
			var savedVersions = cachedVersions[ alias ];
			if( savedVersions == null ) {
				cachedVersions.Remove( alias );
				SaveSavedVersions();
				return;
			}
			var existIndex = savedVersions.IndexOf( version );
			if( existIndex > -1 ) {
				savedVersions.RemoveAt( existIndex );
			}
			if( savedVersions.Count == 0 ) {
				cachedVersions.Remove( alias );
			}
			SaveSavedVersions();
		}
		public List<TLinkData> Links { get; private set; }
		public int Version { get; private set; }
		public Func<string, string> GetInnerBucketListNameFunc
		{
			get { return getInnerBucketListNameFunc; }
		}
		public Func<string, string,string> GetLinkBucketItemNameFunc
		{
			get { return getLinkBucketItemNameFunc; }
		}
		
		/// <summary>
		/// Returns an already-completed task. Nothing changes when links is null or when version
		/// equals Version.
		/// </summary>
		public Task ApplyLinkItems( List<TLinkData> links, int version ) {
			var currentVersion = Version;
			if( links == null ) {
				return Task.FromResult<object>( null );
			}
			if( version == currentVersion ) {
				return Task.FromResult<object>( null );
			}
			TeldaRen.LLogger.Current.Debug( string.Format( "[CommonLinsInnerDataStorager] ApplyLinkItems from version {1} to version {0}", version, currentVersion ) );
			Links = links;
			SetupLinkDataToBucketsStorage(Links, version);
			return Task.FromResult<object>( null );
		}
		/// <summary>
		/// Nothing is rebuilt if the links bucket list already targets this version. Otherwise the
		/// list is replaced with one item per resource of every link, named through
		/// GetLinkBucketItemNameFunc from the resource name and the alias. For example, two links
		/// with 3 and 1 resources give 4 items.
		/// </summary>
		private void SetupLinkDataToBucketsStorage( List<TLinkData> links, int version) {
			var listName = LinksBucketListName;
			if( bucketsStorage.ReferenceBuckets.ContainsKey( listName ) ) {
				var bucketList = bucketsStorage.ReferenceBuckets[listName];
				if( bucketList != null && bucketList.TargetVersion != null && bucketList.TargetVersion.Version == version ) {
					return;
				}
			}
			bucketsStorage.RemoveLoadedBucketList( listName );
			var bucketListData            = new TalreBex.Storage.BucketList {
				Version = version,
				Name    = listName,
				Items   = new List<ResourceItemData>()
			};
			foreach (var link in links) {
				for( var linkResourceItemIndex = 0; linkResourceItemIndex < link.Resources.Count; linkResourceItemIndex++ ) {
					var resource = link.Resources[ linkResourceItemIndex ];
					bucketListData.Items.Add( new ResourceItemData {
						Hash        = resource.Hash,
						Name        =  GetLinkBucketItemNameFunc( resource.Name, link.Alias ),
						ContentType = resource.ContentType,
						RemotePath  = resource.RemotePath
					} );
				}
			}
			bucketsStorage.AddBucketList(bucketListData);
			bucketsStorage.SaveMetaState();
		}
		/// <summary>
		/// This is the same replace-unless-same-version step for one inner, under the list name
		/// derived from its alias. The resource names are kept as they are.
		/// </summary>
		private void SetupInnerDataToBucketsStorage( TInnerData inner) {
			var	version      = inner.Version;
			var	alias        = inner.Alias;
			var listName     = GetInnerBucketListName( alias );
			var resources    = inner.Resources;
			if( bucketsStorage.ReferenceBuckets.ContainsKey( listName ) ) {
				var bucketList = bucketsStorage.ReferenceBuckets[listName];
				if( bucketList != null && bucketList.TargetVersion != null && bucketList.TargetVersion.Version == version ) {
					return;
				}
			}
			bucketsStorage.RemoveLoadedBucketList( listName );
			var bucketListData            = new TalreBex.Storage.BucketList {
				Version = version,
				Name    = listName,
				Items   = new List<ResourceItemData>()
			};
			for( var resourceIndex = 0; resourceIndex < resources.Count; resourceIndex++ ) {
				var resource = resources[ resourceIndex ];
				bucketListData.Items.Add( new ResourceItemData {
					Hash        = resource.Hash,
					Name        = resource.Name,
					ContentType = resource.ContentType,
					RemotePath  = resource.RemotePath
				} );
			}
			bucketsStorage.AddBucketList(bucketListData);
			bucketsStorage.SaveMetaState();
		}
		/// <summary>
		/// Throws when the alias has no link, when its link cannot load inner data, or when nothing
		/// has been saved for the alias. If the link's version is not saved, the last version in
		/// the list is used instead. For example, with link version 5 and saved [3, 4], this loads
		/// 4.
		/// </summary>
		public TInnerData GetInner( string alias ) { 
			var links    = Links;
			var link = links.FindElement(( item ) => item.Alias == alias);
			if( link == null || !link.IsAbleToLoadInnerData  ) {
				throw new Exception( string.Format( "Not valid alias:{0}", alias ) );
			}
			var savedVersion = GetSavedVersions();
			if( savedVersion == null || !savedVersion.ContainsKey( alias ) ) {
				throw new Exception( string.Format( "Not valid alias:{0}", alias ) );
			}
			var version = link.Version;
			var versions = savedVersion[ alias ];
			if( versions == null ) {
				throw new Exception( string.Format( "Not valid alias:{0}", alias ) );
			}
			if( !versions.Contains( version ) ) {
				version = versions[ versions.Count - 1 ];
			}
			return LoadInnerData( alias, version );
		}

		public string GetInnerBucketListName(string alias) {
			return this.getInnerBucketListNameFunc(alias);
		}
		/// <summary>
		/// Nothing happens for a null inner or when the inner's version equals loadedVersion,
		/// meaning it is the version already stored. Otherwise the inner is saved, other saved
		/// versions of its alias are deleted, and its bucket list is registered.
		/// </summary>
		public Task ApplyInner( TInnerData inner, int loadedVersion ) {
			if( inner == null ) {
				return Task.FromResult<object>( null );
			}
			var version = inner.Version;
			var alias   = inner.Alias;
			if( version == loadedVersion ) {
				return Task.FromResult<object>( null );
			}
			TeldaRen.LLogger.Current.DebugTag("CommonLinsInnerDataStorager", string.Format( "ApplyInner with version {0} from version {1}", version, loadedVersion ) );
			// The save steps run as a continuation of an already-completed task, so failures
			// surface through the returned task.
			return TaskHelpersThen.OkVoid(Task.FromResult<object>( null ), ()=>{
				SaveInnerData( inner );
				var savedVersion = GetSavedVersions();
				if( savedVersion == null ) {
					return;
				}
				if( !savedVersion.ContainsKey( alias ) ) {
					return;
				}
				var versions = savedVersion[ alias ];
				if( versions == null ) {
					return;
				}
				for( var index = 0; index < versions.Count; index++ ) {
					var saveVersion      = versions[ index ];
					if( saveVersion == version ) {
						continue;
					}
					DeleteInnerData( alias, saveVersion );
				}
				SetupInnerDataToBucketsStorage( inner );
			});
		}
		/// <summary>
		/// First, every saved version of aliases that no longer have a link is deleted. Then, for
		/// each loadable link whose version is saved, the other versions are deleted. The
		/// dictionary is copied before each pass because DeleteInnerData removes keys from the
		/// cached one while it is being enumerated.
		/// </summary>
		public void DeleteUnusedInners() { 
			var links    = Links;
			var savedVersion = TalreBex.Helpers.ListHelper.CloneDictionaryNonCloningValues( GetSavedVersions() );
			if( savedVersion != null ) {
				foreach (var keyAndValue in savedVersion) {
					var alias        = keyAndValue.Key;
					var versions     = keyAndValue.Value;
					if( versions == null ){
						continue;
					}
					var link = links.FindElement(( item ) => item.Alias == alias);
					if( link == null  ) {
						for( var index = 0; index < versions.Count; index++ ) {
							var version = versions[ index ];
							DeleteInnerData( alias, version );
						}
					}
				}
			}
			// The copy is taken again so that aliases removed in the first pass are not visited
			// again.
			savedVersion = TalreBex.Helpers.ListHelper.CloneDictionaryNonCloningValues( GetSavedVersions() );
			foreach (var link in links) {
				if( link == null ) {
					continue;
				}
				if( !link.IsAbleToLoadInnerData  ) {
					continue;
				}
				var alias = link.Alias;
				var version = link.Version;
				if( savedVersion != null && savedVersion.ContainsKey( alias ) ) {
					var versions = savedVersion[ alias ];
					if( versions != null && versions.Contains(version) ) {
						for( var index = 0; index < versions.Count; index++ ) {
							var currentVersion = versions[ index ];
							if( currentVersion == version ) {
								continue;
							}
							DeleteInnerData( alias, currentVersion );
						}
					}
				}
			}
		}
		/// <summary>
		/// loadedVersion is -1 when the alias has no loadable link, and the method then returns
		/// false. It is 0 when nothing usable is saved, and otherwise it is the last saved version.
		/// For example, link version 7 with saved [5, 6] returns true with 6, and saved [7] returns
		/// false with 0.
		/// </summary>
		public bool IsNeedUpdateInner(string alias, out int loadedVersion) { 
			var links    = Links;
			var savedVersion = GetSavedVersions();
			var link = links.FindElement(( item ) => item.Alias == alias);
			loadedVersion = -1;
			if( link == null ) {
				return false;
			}
			if( !link.IsAbleToLoadInnerData  ) {
				return false;
			}
			var version = link.Version;
			loadedVersion = 0;
			var isNeedUpdate    = false;
			if( savedVersion != null && savedVersion.ContainsKey( alias ) ) {
				var versions = savedVersion[ alias ];
				if( versions == null ) {
					isNeedUpdate = true;
				} else if( !versions.Contains(version) ) {
					isNeedUpdate = true;
					if( versions.Count > 0 ) {
						loadedVersion = versions[ versions.Count - 1 ];
					}
				}
			} else {
				isNeedUpdate = true;
			}
			return isNeedUpdate;
		}
		/// <summary>
		/// machFunc, when given, limits the work to the links it accepts. Unused inners are deleted
		/// before any check, so IsNeedUpdateInner sees the pruned index.
		/// </summary>
		public Task UpdateInners( TalreBex.Storage.IProgress progress, Func<string,int,Task< TInnerData >> downloadInner, Func< TLinkData, bool > machFunc = null ) {
			var syncStorager       = this;
			List< TLinkData > links;
			if( machFunc != null ){
				links = new List<TLinkData>();
				for( var index = 0; index < syncStorager.Links.Count; index++ ) {
					if( machFunc( syncStorager.Links[ index ] ) ) {
						links.Add( syncStorager.Links[ index ] );
					}
				}
			}else{
				links = syncStorager.Links;
			}
			syncStorager.DeleteUnusedInners();
			Task task              = Task.FromResult<object>( null );
			var allItemsCount      = links.Count;
			var doneItemsCount     = 0;
			var inProgressItemsCount = 0;
			progress.Set( allItemsCount, doneItemsCount, inProgressItemsCount );
			foreach (var link in links) { 
				int loadedVersion;
				if( link == null ) {
					continue;
				}
				if( !link.IsAbleToLoadInnerData  ) {
					continue;
				}
				var alias = link.Alias;
				var isNeedUpdateInner = syncStorager.IsNeedUpdateInner( alias, out loadedVersion );
				// Each download is chained onto the previous task, so inners are fetched and
				// applied one after another. The counters are shared by the closures: a queued
				// download raises the in-progress count, and the count moves to done after its
				// apply step.
				if( isNeedUpdateInner ) {
					inProgressItemsCount+=1;
					task = task.OkTaskResult(()=>{
						return downloadInner( alias, loadedVersion );
					}).OkTaskVoid((inner)=>{
						return syncStorager.ApplyInner( inner, loadedVersion );
					}).OkVoid(()=> {
						inProgressItemsCount-=1;
						doneItemsCount+=1;
						progress.Set(allItemsCount, doneItemsCount, inProgressItemsCount);
					});
				} else {
					doneItemsCount+=1;
					progress.Set( allItemsCount, doneItemsCount, inProgressItemsCount );
				}    
			}
			return task.SThenVoid(( taks )=>{
				if( !taks.IsCompleted ) {
					progress.Cancel();
				}
				return taks;
			});
		}
		/// <summary>
		/// Return task to config inner data, with downloading new data if have any new version
		/// </summary>
		/// <returns>The to date inner.</returns>
		/// <param name="downloadInner">Download inner.</param>
		public Task< TInnerData > GetUpToDateInner( string alias, Func<string,int,Task< TInnerData >> downloadInner ) { 
			// A download happens only when IsNeedUpdateInner says one is needed, and it receives
			// the last saved version. The result is then read back through GetInner. An alias
			// without a loadable link is not downloaded, and it reaches GetInner, which throws.
			int loadedVersion;
			var grandparent = this;
			var isNeedUpdateInner   = grandparent.IsNeedUpdateInner( alias, out loadedVersion );
			if( isNeedUpdateInner ) {
				return downloadInner( alias, loadedVersion ).OkTaskVoid(( loadedInner )=>{
					return grandparent.ApplyInner( loadedInner, loadedVersion );
				}).OkResult(()=>{
					return grandparent.GetInner( alias );
				});
			} 
			var inner = grandparent.GetInner( alias );
			SetupInnerDataToBucketsStorage( inner );
			return Task.FromResult( inner );
		}
		/// <summary>
		/// Returns null instead of downloading when an update is needed. When the inner is current,
		/// it also makes sure its bucket list targets this version.
		/// </summary>
		public TInnerData TryGetInner( string alias  ) { 
			int loadedVersion;
			var grandparent = this;
			var isNeedUpdateInner   = grandparent.IsNeedUpdateInner( alias, out loadedVersion );
			if( isNeedUpdateInner ) {
				return null;
			}
			var inner = grandparent.GetInner( alias );
			SetupInnerDataToBucketsStorage( inner );
			return inner;
		}
	}
}
