/*
 * Helpers that collect the distinct textures behind a sprite atlas and shrink them to 1×1 pixels.
 * WebpAtlasWorker.SwapData later treats that 1×1 size as the sign that a texture needs refilling.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;

namespace WebpAtlasses
{
	public static class SpriteAtlasUnility
	{
		private static MethodInfo getPreviewTexturesMethod;

		public static Texture2D[] GetAllTextures(this SpriteAtlas spriteAtlas)
		{
			Sprite[] array = new Sprite[spriteAtlas.spriteCount];
			spriteAtlas.GetSprites(array);
			List<Texture2D> list = new List<Texture2D>();
			foreach (Sprite sprite in array)
			{
				// Many sprites share one atlas page, so duplicates are skipped; the order follows
				// first appearance.
				if (!list.Contains(sprite.texture))
				{
					list.Add(sprite.texture);
				}
			}
			return list.ToArray();
		}

		public static void ResizeAtlasTextures(SpriteAtlas atlas)
		{
			Texture2D[] allTextures = GetAllTextures(atlas);
			foreach (Texture2D texture2D in allTextures)
			{
				texture2D.Resize(1, 1, TextureFormat.RGBA32, mipmap: false);
				texture2D.Apply(updateMipmaps: false);
			}
		}
	}
}
