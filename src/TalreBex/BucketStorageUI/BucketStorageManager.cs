/*
 * A singleton MonoBehaviour resolves item and bucket names to file paths through BucketsStorage
 * and loads sprites, audio clips and SWF data from those paths. Names may hold {{key}}
 * placeholders, which are filled from a context dictionary; each change made by SetContext
 * re-resolves every subscribed BucketImage. Subscribed images are tracked as Owner records. Their
 * sprites are shared and reference-counted in spriteMemory, and a texture is destroyed when its
 * last owner leaves. Init must receive a storage before any lookup can return a path.
 */
using System;
using System.Collections.Generic;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.Storage;
using TeldaRen;
using System.Threading.Tasks;
using UnityEngine;

namespace TalreBex.BucketStorageUI
{
	[ExecuteInEditMode]
	public class BucketStorageManager : MonoBehaviour
	{
		/// <summary>
		/// Set on quit; together with a null instance it makes IsQuitting true, so that BucketImage
		/// stops calling the manager during teardown.
		/// </summary>
		private static bool _applicationIsQuitting;

		private BucketsStorage bucketsStorage;

		private readonly Dictionary<string, string> contextDictionary = new Dictionary<string, string>();
		/// <summary>
		/// Path-keyed sprites that are kept only by calls passing saveToMemory; BucketImage never
		/// destroys textures found here.
		/// </summary>
		private readonly Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
		private readonly Dictionary<string, SWF_Animation_Data> loadedAnimations = new Dictionary<string, SWF_Animation_Data>();

		/// <summary>
		/// Keyed by resolved path followed by border hash; each entry lists its owners and is
		/// removed, with its texture destroyed, once that list is empty.
		/// </summary>
		private readonly Dictionary<string, SpriteMemoryItem> spriteMemory = new Dictionary<string, SpriteMemoryItem>();
		/// <summary>
		/// One record per subscribed BucketImage; SubsribeSprite reuses the existing record for the
		/// same image.
		/// </summary>
		private readonly List<Owner> owners = new List<Owner>();

		private class Owner
		{
			public BucketImage BucketImage;
			public string ImageName;
			public string BucketName;
			public Vector4 Border;
			public int LoadedBorderHash;
			public string LoadedImageName;
			public string LoadedBucketName;
			/// <summary>
			/// The spriteMemory key this owner currently counts against; null until the first
			/// RefreshOwner.
			/// </summary>
			public string LoadedHash;
		}

		private class SpriteMemoryItem
		{
			public Sprite Sprite;
			public List<Owner> Owners;
		}

		private static BucketStorageManager _instance = null;

		public static BucketStorageManager Instance
		{
			get
			{
				// Finds a manager already in the scene or creates a GameObject hosting one, so
				// this getter never returns null.
				if (_instance == null)
				{
					_instance = FindObjectOfType<BucketStorageManager>();
					if (_instance == null)
					{
						var go = new GameObject
						{
							name = "BucketStorageUI"
						};
						_instance = go.AddComponent<BucketStorageManager>();
					}
				}

				return _instance;
			}
		}

		public void Awake()
		{
			// Any later manager destroys itself so the first one stays the instance; in play mode
			// it survives scene loads.
			if (_instance != null && _instance != this)
			{
				DestroyImmediate(gameObject);
				return;
			}
			if (Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public void OnDestroy()
		{
			// A duplicate being destroyed must not clear the real instance's state.
			if (_instance != null && _instance != this)
			{
				return;
			}
			ReleaseAll(true);
			_instance = null;
		}

		public static bool IsQuitting
		{
			// Also true after OnDestroy has cleared the instance.
			get { return _applicationIsQuitting || _instance == null; }
		}
		
		protected virtual void OnApplicationQuit()
		{
			_applicationIsQuitting = true;
		}

		public void ReleaseAll(bool permanent)
		{
			// Entries and owner lists are copied first because OnSpriteReceive can call Release,
			// which edits both collections during the loop.
			var items = new List<SpriteMemoryItem>();
			foreach (var item in spriteMemory)
			{
				items.Add(item.Value);
			}
			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				var owners = new List<Owner>(item.Owners);
				for (int j = 0; j < owners.Count; j++)
				{
					var owner = owners[j];
					owner.BucketImage.OnSpriteReceive(null);
				}
				if (permanent && item.Sprite != null)
				{
					DestroyImmediate(item.Sprite.texture);
				}
			}
			// Without permanent the entries stay, so UnremoveSprites or a later refresh can hand
			// the same sprites back.
			if (permanent)
			{
				spriteMemory.Clear();
				this.owners.Clear();
			}
		}
		
		public void Init(BucketsStorage bucketsStorage)
		{
			this.bucketsStorage = bucketsStorage;
			
			// Refreshing here gives sprites to owners that subscribed before any storage was set.
			Refresh();
		}

		public bool IsSpriteInCache(Sprite sprite)
		{
			return loadedSprites.ContainsValue(sprite);
		}
		
		/// <summary>
		/// Replaces each {{key}} with its value: with context lang=en, "icons_{{lang}}" becomes
		/// "icons_en". A placeholder with no context key stays as written.
		/// </summary>
		private string GetStringWithContext(string text)
		{
			foreach (var pair in contextDictionary)
			{
				text = text.Replace("{{" + pair.Key + "}}", pair.Value);
			}

			return text;
		}

		/// <summary>
		/// Returns null when the storage, the loaded buckets, the bucket or the item is missing; it
		/// logs only in play mode and only when silentInEditor is true. The first matching
		/// reference item wins.
		/// </summary>
		public string GetPath(string itemName, string bucketName, bool silentInEditor = true)
		{
			if (bucketsStorage == null)
			{
				if (silentInEditor && Application.isPlaying)
				{
					LLogger.Current.Error("bucketsStorage is null");
				}

				return null;
			}
			if (bucketsStorage.ReferenceBuckets == null)
			{
				if (silentInEditor && Application.isPlaying)
				{
					LLogger.Current.Error("No loaded bucket!");
				}

				return null;
			}

			string resultBucketName = GetStringWithContext(bucketName);
			string resultItemName = GetStringWithContext(itemName);

			if (!bucketsStorage.ReferenceBuckets.ContainsKey(resultBucketName))
			{
				if (silentInEditor && Application.isPlaying)
				{
					LLogger.Current.Debug("BucketImage '" + resultBucketName + "' bucket doest exist!");
				}
				return null;
			}
				
			var referenceList = bucketsStorage.ReferenceBuckets[resultBucketName].LoadedVersion;

			var referenceItems = bucketsStorage.GetReferenceItems(referenceList, resultItemName);

			if (referenceItems == null || referenceItems.Count == 0)
			{
				if (silentInEditor && Application.isPlaying)
				{
					LLogger.Current.Debug("ItemName '" + resultItemName + "' bucket doest exist!");
				}
				return null;
			}
			
			var path = bucketsStorage.GetPath(referenceItems[0]);
			
			return path;
		}
		
		public Sprite GetSprite(string itemName, string bucketName, Vector4 border = default(Vector4), bool saveToMemory = false)
		{
			var path = GetPath(itemName, bucketName);
			if (path == null)
			{
				return null;
			}
			Sprite sprite;
			// The loadedSprites cache is filled only with saveToMemory, so other calls load a
			// fresh sprite every time. The cache key ignores border, so a cached sprite keeps the
			// border it was first loaded with.
			if (loadedSprites.ContainsKey(path))
			{
				sprite = loadedSprites[path];
			}
			else
			{
				sprite = LocalResources.LoadSprite2D(path, border);
 				sprite.name = path;
				if (saveToMemory)
				{
					loadedSprites.Add(path, sprite);
				}
			}
			
			return sprite;
		}
		
		public Sprite GetSpriteByPath(string path, Vector4 border = default(Vector4), bool saveToMemory = false)
		{
			Sprite sprite;
			if (loadedSprites.ContainsKey(path))
			{
				sprite = loadedSprites[path];
			}
			else
			{
				sprite = LocalResources.LoadSprite2D(path, border);
				sprite.name = path;
				if (saveToMemory)
				{
					loadedSprites.Add(path, sprite);
				}
			}
			
			return sprite;
		}

		
		public Task<AudioClip> GetAudioClip(string itemName, string bucketName)
		{
			var path = GetPath(itemName, bucketName);

			// The path is resolved now, so a context change made while the clip loads does not
			// affect it.
			Task<AudioClip> asyncClip = LocalResources.LoadAudioClip(path);
			
			return asyncClip;
		}
		
		/// <summary>
		/// The returned Key is the resolved path, which BucketAnimationSwf uses as its SWF cache
		/// key.
		/// </summary>
		public SWF_Animation_Data GetAnimation(string itemName, string bucketName, bool saveToMemory = false)
		{
			var path = GetPath(itemName, bucketName);
			if (path == null)
			{
				return null;
			}
			SWF_Animation_Data data;
			if (loadedAnimations.ContainsKey(path))
			{
				data = loadedAnimations[path];
			}
			else
			{
				byte[] raw = LocalResources.LoadSWF_Animation(path);
				data = new SWF_Animation_Data
				{
					Key = path,
					Raw = raw,
				};
				if (saveToMemory)
				{
					loadedAnimations.Add(path, data);
				}
			}
			
			return data;
		}

		/// <summary>
		/// Skips name and context resolution and takes the path from the given item; caching works
		/// as in the name-based overload.
		/// </summary>
		public Sprite GetSprite(ResourceItemData referenceItem, Vector4 border = default(Vector4), bool saveToMemory = false)
		{
			if (bucketsStorage == null)
			{
				LLogger.Current.Error("bucketsStorage is null");
				return null;
			}
			if (referenceItem == null)
			{
				LLogger.Current.Error("referenceItem is null");
				return null;
			}
			var path = bucketsStorage.GetPath(referenceItem);
			
			Sprite sprite;
			if (loadedSprites.ContainsKey(path))
			{
				sprite = loadedSprites[path];
			}
			else
			{
				sprite = LocalResources.LoadSprite2D(path, border);
				sprite.name = path;
				if (saveToMemory)
				{
					loadedSprites.Add(path, sprite);
				}
			}
			
			return sprite;
		}

		/// <summary>
		/// A null value removes the key, an unchanged value does nothing, and any real change
		/// refreshes every owner.
		/// </summary>
		public void SetContext(string key, string value)
		{
			if (contextDictionary.ContainsKey(key))
			{
				if (value == null)
				{
					contextDictionary.Remove(key);
					Refresh();
				}
				else if (contextDictionary[key] != value)
				{
					contextDictionary[key] = value;
					Refresh();
				}
			}
			else
			{
				contextDictionary.Add(key, value);
				Refresh();
			}
		}

		/// <summary>
		/// Re-resolves the owner's names with the current context and acts only when the
		/// path-plus-border key has changed. It first leaves the old memory entry, destroying its
		/// texture if no owners remain, then joins or creates the entry for the new key and pushes
		/// the sprite to the image.
		/// </summary>
		private void RefreshOwner(Owner owner)
		{
			string bucketName = GetStringWithContext(owner.BucketName);
			string imageName = GetStringWithContext(owner.ImageName);
			
			owner.LoadedBucketName = bucketName;
			owner.LoadedImageName = imageName;
			owner.LoadedBorderHash = owner.Border.GetHashCode();

			var path = GetPath(owner.LoadedImageName, owner.LoadedBucketName);
			// For example, path "a/b.png" with border hash 0 gives key "a/b.png0"; a null path
			// gives just "0". An unresolved item still gets a stable key, so later refreshes with
			// the same names do nothing.
			var hash = path + owner.LoadedBorderHash;
			if (hash != owner.LoadedHash)
			{
				if (owner.LoadedHash != null && spriteMemory.ContainsKey(owner.LoadedHash))
				{
					var poor = spriteMemory[owner.LoadedHash];
					poor.Owners.Remove(owner);
					if (poor.Owners.Count == 0)
					{
						spriteMemory.Remove(owner.LoadedHash);
						if (poor.Sprite != null)
						{
							DestroyImmediate(poor.Sprite.texture);
						}
					}
				}
				if (path != null)
				{
					Sprite sprite;
					if (!spriteMemory.ContainsKey(hash))
					{
						sprite = LocalResources.LoadSprite2D(path, owner.Border);
						spriteMemory.Add(hash, new SpriteMemoryItem
						                       {
							                       Sprite = sprite,
												   Owners = new List<Owner>
												            {
													            owner
												            }
						                       });
					}
					else
					{
						var poor = spriteMemory[hash];
						poor.Owners.Add(owner);
						sprite = poor.Sprite;
					}
					owner.LoadedHash = hash;
					owner.BucketImage.OnSpriteReceive(sprite);
				}
				else
				{
					owner.LoadedHash = hash;
					// With UpdateOnChange set, the image answers null by showing its default
					// sprite.
					owner.BucketImage.OnSpriteReceive(null);
				}
			}
		}
		
		public void Refresh()
		{
			// Copied because OnSpriteReceive may call Release, which removes from owners during
			// the loop.
			var owners = new List<Owner>(this.owners);
			for (int i = 0; i < owners.Count; i++)
			{
				var owner = owners[i];
				RefreshOwner(owner);
			}
		}

		/// <summary>
		/// Removes the image's owner record and drops its share of the memory entry, destroying the
		/// texture when it was the last owner. Does nothing when no instance exists or the image is
		/// not subscribed.
		/// </summary>
		public static void Release(BucketImage bucketImage)
		{
			if (_instance != null)
			{
				var owners = _instance.owners;
				var spriteMemory = _instance.spriteMemory;
				for (int i = 0; i < owners.Count; i++)
				{
					var owner = owners[i];
					if (owner.BucketImage != bucketImage)
					{
						continue;
					}

					owners.RemoveAt(i);
					if (owner.LoadedHash != null && spriteMemory.ContainsKey(owner.LoadedHash))
					{
						var poor = spriteMemory[owner.LoadedHash];
						poor.Owners.Remove(owner);
						if (poor.Owners.Count == 0)
						{
							spriteMemory.Remove(owner.LoadedHash);
							if (poor.Sprite != null)
							{
								DestroyImmediate(poor.Sprite.texture);
							}
						}
					}

					break;
				}
			}
		}

		public void SubsribeSprite(BucketImage bucketImage, string imageName, string bucketName, Vector4 border = default(Vector4))
		{
			Owner owner = null;
			for (int i = 0; i < owners.Count; i++)
			{
				var ownerItem = owners[i];
				if (ownerItem.BucketImage != bucketImage)
				{
					continue;
				}

				owner = ownerItem;
				
				break;
			}

			if (owner == null)
			{
				owner = new Owner
				{
					BucketImage = bucketImage,
					ImageName = imageName,
					BucketName = bucketName,
					Border = border
				};
				owners.Add(owner);
			}
			else
			{
				owner.ImageName = imageName;
				owner.BucketName = bucketName;
				owner.Border = border;
			}
			// Subscribing again with unchanged names and border keeps the current sprite, since
			// RefreshOwner sees the same key.
			RefreshOwner(owner);
		}

		/// <summary>
		/// Set by RemoveSprites, so UnremoveSprites acts only after a removal.
		/// </summary>
		private static bool isSpritesRemoved = false;

		/// <summary>
		/// Pushes each owner's shared sprite back to its image in every manager found. The memory
		/// entries were kept, so nothing is reloaded.
		/// </summary>
		public static void UnremoveSprites()
		{
			if (!isSpritesRemoved)
			{
				return;
			}

			isSpritesRemoved = false;
			var managers = FindObjectsOfType<BucketStorageManager>();
			if (managers == null || managers.Length == 0)
			{
				return;
			}

			var images = FindObjectsOfType<BucketImage>();
			if (images == null || images.Length == 0)
			{
				return;
			}
			
			for (int i = 0; i < managers.Length; i++)
			{
				var manager = managers[i];
				var owners = new List<Owner>(manager.owners);
				for (int j = 0; j < owners.Count; j++)
				{
					var owner = owners[j];
					if (!String.IsNullOrEmpty(owner.LoadedHash) && manager.spriteMemory.ContainsKey(owner.LoadedHash))
					{
						owner.BucketImage.OnSpriteReceive(manager.spriteMemory[owner.LoadedHash].Sprite);
					}
				}
			}
		}

		/// <summary>
		/// Blanks every auto-updating BucketImage without releasing owners or textures; those
		/// images show their default sprite.
		/// </summary>
		public static void RemoveSprites()
		{
			isSpritesRemoved = true;
			var images = FindObjectsOfType<BucketImage>();
			foreach (var image in images)
			{
				if (image.UpdateOnChange)
				{
					image.OnSpriteReceive(null);
				}
			}
		}

		public bool IsSubscribed(BucketImage bucketImage)
		{
			return ListHelper.FindElement(owners, i => i.BucketImage == bucketImage) != null;
		}

		[Serializable]
		private class KeyValey
		{
			public string Key;
			public string Value;
		}
	}

	/// <summary>
	/// Key is the resolved path and Raw holds the file bytes loaded from it.
	/// </summary>
	public class SWF_Animation_Data
	{
		public string Key;
		public byte[] Raw;
	}
}
