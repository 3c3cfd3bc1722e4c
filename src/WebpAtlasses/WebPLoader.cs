/*
 * On Awake, loads the WebpDatabase asset from Resources and refills atlas textures from its WebP
 * data. It does this for the listed atlases or, if the list is empty, for every entry when loadAll
 * is set.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace WebpAtlasses
{
	public class WebPLoader : MonoBehaviour
	{
		[SerializeField]
		private SpriteAtlas[] atllasesToLoad;

		[SerializeField]
		private bool loadAll = true;

		/// <summary>
		/// Static, so all loaders share the last database loaded; the per-entry loaded flag stops a
		/// second loader from repeating a swap.
		/// </summary>
		private static WebpDatabase database;

		private void Awake()
		{
			database = Resources.Load<WebpDatabase>("WebpDatabase");
			if (database == null)
			{
				return;
			}
			if (atllasesToLoad != null && atllasesToLoad.Length != 0)
			{
				foreach (SpriteAtlas spriteAtlas in atllasesToLoad)
				{
					for (int j = 0; j < database.atlases.Count; j++)
					{
						WebpDatabase.WebpSettings webpSettings = database.atlases[j];
						if (webpSettings.unityAtlas == spriteAtlas)
						{
							if (!webpSettings.loaded && webpSettings.datas != null && webpSettings.datas.Length >= 1)
							{
								WebpAtlasWorker.SwapData(webpSettings.unityAtlas.GetAllTextures(), database.atlases[j]);
								webpSettings.loaded = true;
							}
							// Stops at the first matching entry, even when that entry was skipped.
							break;
						}
					}
				}
			}
			else if (loadAll)
			{
				foreach (WebpDatabase.WebpSettings webpSettings in database.atlases)
				{
					if (!webpSettings.loaded && webpSettings.datas != null && webpSettings.datas.Length >= 1)
					{
						WebpAtlasWorker.SwapData(webpSettings.unityAtlas.GetAllTextures(), webpSettings);
						webpSettings.loaded = true;
					}
				}
			}
		}
	}
}
