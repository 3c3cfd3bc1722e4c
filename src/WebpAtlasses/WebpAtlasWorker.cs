/*
 * Decodes stored WebP bytes into textures. GetData builds new textures, while SwapData refills
 * existing atlas textures in place. Each texture is matched to the data entry at the same index.
 */
using UnityEngine;
using WebP;

namespace WebpAtlasses
{
	public static class WebpAtlasWorker
	{
		public static Texture2D[] GetData(WebpDatabase.WebpSettings webpSettings)
		{
			Texture2D[] textures = new Texture2D[webpSettings.datas.Length];
			int width;
			int height;
			Error error = default(Error);
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2DExt.GetWebPDimensions(webpSettings.datas[i].data, out width, out height);
				textures[i] = new Texture2D(width, height, TextureFormat.RGBA32, mipmap: false);
				Texture2DExt.LoadWebP(textures[i], webpSettings.datas[i].data, ref error);
			}
			return textures;
		}

		public static void SwapData(Texture2D[] atlasTextures, WebpDatabase.WebpSettings webpSettings)
		{
			// Pairing by index needs equal counts, so on a mismatch nothing is loaded.
			if (atlasTextures.Length != webpSettings.datas.Length)
			{
				Debug.LogError("Texture count mismatch");
				return;
			}
			int width;
			int height;
			Error error = default(Error);
			for (int i = 0; i < atlasTextures.Length; i++)
			{
				// Only 1×1 textures, as left by ResizeAtlasTextures, are refilled; textures of any
				// other size are left untouched.
				if (atlasTextures[i].height == 1 && atlasTextures[i].width == 1)
				{
					Texture2DExt.GetWebPDimensions(webpSettings.datas[i].data, out width, out height);
					// Resized to the WebP image's own dimensions before decoding into it.
					atlasTextures[i].Resize(width, height, TextureFormat.RGBA32, mipmap: false);
					Texture2DExt.LoadWebP(atlasTextures[i], webpSettings.datas[i].data, ref error);
				}
			}
		}

		public static void CreateData(WebpDatabase.WebpSettings webpSettings, bool cleanCache = false)
		{
		}

		public static void CleanAtlasCache()
		{
		}
	}
}
