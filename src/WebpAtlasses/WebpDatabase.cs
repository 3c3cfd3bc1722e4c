/*
 * Asset that holds, for each sprite atlas, the WebP-encoded bytes of its textures plus
 * per-platform quality settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace WebpAtlasses
{
	public class WebpDatabase : ScriptableObject
	{
		[Serializable]
		public class WebpSettings
		{
			public SpriteAtlas unityAtlas;

			public List<PlatformSettings> platformAtlas;

			public TextureData[] datas;

			/// <summary>
			/// Not saved with the asset, so it starts false and marks only atlases already loaded
			/// in this session.
			/// </summary>
			[NonSerialized]
			public bool loaded;

			public bool handleReadWrite = true;
		}

		[Serializable]
		public class PlatformSettings
		{
			public string platformName;

			public float quality = 100f;
		}

		[Serializable]
		public struct TextureData
		{
			public byte[] data;
		}

		[SerializeField]
		public List<WebpSettings> atlases = new List<WebpSettings>();
	}
}
