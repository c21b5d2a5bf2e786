/*
 * Loads profile photos from URLs into NGUI textures or sprite renderers and keeps a URL-keyed
 * texture cache in a lazily created singleton GameObject. LoadPhoto first shows a bundled default
 * thumbnail, then uses the cached texture or starts a download coroutine that caches the result
 * and applies it if the target still exists. Failed downloads leave the current image in place and
 * are not cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.Support
{
	public class ProfilePhotoManager : MonoBehaviour
	{
		static private ProfilePhotoManager _instance;

		private Dictionary<string, Texture2D> _dic;

		static public ProfilePhotoManager instance
		{
			get
			{
				if (null == _instance) {
					// Creating the GameObject here means the manager exists only after first
					// access; HasInstance checks for it without creating one.
					_instance = new GameObject("ProfilePhotoManager").AddComponent<ProfilePhotoManager>();
					_instance._dic = new Dictionary<string, Texture2D>();
				}
				return _instance;
			}
		}
		
		static public bool HasInstance()
		{
			return _instance != null;
		}
		
		public void LoadPhoto(string url, UITexture target)
		{
			if(null == target)
				return;
			
			target.mainTexture = Resources.Load<Texture>(@"Images/DefaultProfileThumbnail");
			target.gameObject.SetActive(true);
			
			this._loadPhoto(url, target);
		}
		
		public void ClearCache()
		{
			if(null != _dic)
				_dic.Clear();
		}
		
		private Texture2D _find(string url)
		{
			if(!_dic.ContainsKey(url))
				return null;
			
			return _dic[url];
		}
		
		private void _addCache(string url, Texture2D t2d)
		{
			// Replacing the entry keeps one texture per URL, even if two downloads of the same URL
			// finish.
			if(_dic.ContainsKey(url))	//! 이미 같은키가 캐싱 되어있으면 삭제
				_dic.Remove(url);
			
			_dic.Add(url, t2d);	//! 캐시에 넣는다
		}
		
		private void _loadPhoto(string url, UITexture target)
		{
			if(url == null || string.Empty == url)
				return;
			
			Texture2D t2d = instance._find(url);
			
			if(null != t2d)
			{
				target.mainTexture = t2d;
			}
			else if(url != null && string.Empty != url)
			{
				StartCoroutine( _loadPhotoCoroutine(url, target));
			}
		}
		
		private IEnumerator _loadPhotoCoroutine(string url, UITexture target)
		{
			if( string.IsNullOrEmpty(url) == false && target )
			{
				WWW www = new WWW(url);
				yield return www;
				if(string.IsNullOrEmpty(www.error))
				{
					instance._addCache(url, www.texture);
					
					// The target may have been destroyed while waiting for the download, so it is
					// checked again here.
					if(null != target) target.mainTexture = www.texture;
				}
			}
		}
		
		public void LoadPhotoSpriteInRenderer(string url, UnityEngine.SpriteRenderer renderer, float size)
		{
			if( string.IsNullOrEmpty(url) )
				return;
			Texture2D t2d = instance._find(url);
			
			if(null != t2d)
			{

				renderer.sprite = ReturnTextureToSprite(t2d,size);
			}
			else
			{
				
				StartCoroutine( _loadSprite(url, renderer, size ) );
			}
		}

		private Sprite ReturnTextureToSprite(Texture2D texture, float size)
		{
			// Sets pixels per unit so the sprite spans size world units: a 256-pixel-wide texture
			// with size 2 gives 128.
			var getPixelsPerUnit =  1/( size / texture.width );
			return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height),  new Vector2(0.5f, 0.5f), getPixelsPerUnit);
		}
		
		private IEnumerator _loadSprite(string url, SpriteRenderer renderer, float size)
		{
			WWW www = new WWW(url);
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				instance._addCache(url, www.texture);
					
				if(null != renderer) 
					renderer.sprite = ReturnTextureToSprite(www.texture, size);
			}
			yield return null;
		}
	}
}
