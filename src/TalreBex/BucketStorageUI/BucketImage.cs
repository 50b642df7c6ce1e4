/*
 * Shows a bucket-stored sprite on a UI Image. UpdateImage does a one-shot lookup; when
 * UpdateOnChange is set, Update instead subscribes to BucketStorageManager, which pushes sprites
 * through OnSpriteReceive whenever the names or the context change. Update subscribes again when
 * ImageName or BucketName changes and releases the subscription when UpdateOnChange is cleared.
 * SetSpriteInternal falls back to a default sprite for missing items and destroys a replaced
 * dynamic texture that the manager does not cache.
 */
using System;
using TalreBex.BucketStorageUI;
using TalreBex.Storage;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.BucketStorageUI
{
	[ExecuteInEditMode]
	public class BucketImage : MonoBehaviour
	{
		public bool NativeSize;
		public string ImageName;
		public string BucketName;
		public bool UpdateOnChange;

		/// <summary>
		/// True while this image is registered as an owner in the manager; Update, OnSpriteReceive
		/// and OnDestroy keep it in step.
		/// </summary>
		private bool subscribeed = false;

		private string takenImageName = null;
		private string takenBucketName = null;

		private Image image;

		[SerializeField] private Sprite _defaultSprite;
		
		private void Init()
		{
			if (image == null)
			{
				image = GetComponent<Image>();
			}
		}

		private void SetSpriteInternal(Sprite sprite)
		{
			try
			{
				// The old texture is destroyed only when all of these hold: it is being replaced
				// by a different sprite, it is not the default sprite, the manager is still alive,
				// the texture is absent from its loadedSprites cache, and its name carries the
				// prefix.
				if (image.sprite != null && image.sprite != _defaultSprite && image.sprite != sprite)
				{
					if (!BucketStorageManager.IsQuitting)
					{
						if (!BucketStorageManager.Instance.IsSpriteInCache(image.sprite))
						{
							Texture2D texture = image.sprite.texture;
							
							if (texture.name.StartsWith("DYMANIC$$_"))
							{
								// The new sprite is assigned before Destroy, so the Image never
								// holds a sprite whose texture is gone.
								image.sprite = sprite;
								Destroy(texture);
							}
						}
					}
				}
			}
			catch
			{
			}

			// Runs even when the cleanup above threw, because the catch swallows every exception.
			image.sprite = sprite;
		}
		
		public void UpdateImage()
		{
			string path = null;
			
			try
			{
				path = BucketStorageManager.Instance.GetPath(ImageName, BucketName);
			}
			catch (Exception e)
			{
				LLogger.Current.Error(e, ImageName, BucketName);
			}
			
			// Also reached when GetPath threw, since path is still null after the error is logged.
			if (path == null)
			{
				Init();
				SetSpriteInternal(_defaultSprite);
				if (NativeSize)
				{
					image.SetNativeSize();
				}
				return;
			}
			
			var sprite = BucketStorageManager.Instance.GetSpriteByPath(path);
			
			Init();
			SetSpriteInternal(sprite ?? _defaultSprite);
			if (NativeSize)
			{
				image.SetNativeSize();
			}
		}

		public Sprite GetSprite()
		{
			return image.sprite;
		}
		
		public void OnSpriteReceive(Sprite sprite)
		{
			if (UpdateOnChange)
			{
				Init();
				SetSpriteInternal(sprite ?? _defaultSprite);
				if (NativeSize)
				{
					image.SetNativeSize();
				}
			}
			else
			{
				// A sprite that arrives after UpdateOnChange was turned off drops the subscription
				// instead of being shown.
				if (subscribeed)
				{
					subscribeed = false;
					BucketStorageManager.Release(this);
				}
			}
		}

		protected virtual void Update()
		{
			if (UpdateOnChange)
			{
				// Also true on the first frame, because subscribeed starts false.
				if (takenImageName != ImageName || takenBucketName != BucketName || !subscribeed)
				{
					subscribeed = true;
					takenImageName = ImageName;
					takenBucketName = BucketName;
					BucketStorageManager.Instance.SubsribeSprite(this, ImageName, BucketName);
				}
			}
			else
			{
				if (subscribeed)
				{
					subscribeed = false;
					BucketStorageManager.Release(this);
				}
			}
		}

		protected virtual void Awake()
		{
			Init();
		}

		protected virtual void OnDestroy()
		{
			// Passing null lets SetSpriteInternal destroy a dynamic texture before the manager
			// releases this owner.
			SetSpriteInternal(null);
			subscribeed = false;
			BucketStorageManager.Release(this);
		}

		public void UnsubscribeAndClean()
		{
			UpdateOnChange = false;
			SetSpriteInternal(null);
		}
	}
}
