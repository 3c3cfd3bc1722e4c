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
			Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];
			spriteAtlas.GetSprites(sprites);
			List<Texture2D> textures = new List<Texture2D>();
			foreach (Sprite sprite in sprites)
			{
				// Many sprites share one atlas page, so duplicates are skipped; the order follows
				// first appearance.
				if (!textures.Contains(sprite.texture))
				{
					textures.Add(sprite.texture);
				}
			}
			return textures.ToArray();
		}

		public static void ResizeAtlasTextures(SpriteAtlas atlas)
		{
			Texture2D[] allTextures = GetAllTextures(atlas);
			foreach (Texture2D texture in allTextures)
			{
				texture.Resize(1, 1, TextureFormat.RGBA32, mipmap: false);
				texture.Apply(updateMipmaps: false);
			}
		}
	}
}
