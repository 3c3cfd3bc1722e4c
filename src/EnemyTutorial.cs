/*
 * Tutorial enemy that reacts only to its first trigger contact. It plays the kill sound, disables
 * its weapon and animation, and moves its renderers onto private copies of the hide materials. It
 * then raises the static OnKill event and fades those copies over 0.8 seconds before deactivating
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Io.Assets.Scripts.UI.Tutorial;
using Io.Sounds;
using UnityEngine;
using Object = UnityEngine.Object;

public class EnemyTutorial : MonoBehaviour
{
	/// <summary>
	/// Initialised with an empty delegate so OnKill() can be raised with no subscribers and no null
	/// check.
	/// </summary>
	public static event Action OnKill = delegate
	{
	};

	public Material spriteHideMat;

	public Material weaponHideMat;

	public SpriteRenderer[] spriteRend;

	public MeshRenderer[] weaponsRend;

	public GameObject target;

	/// <summary>
	/// Set on the first hit, so trigger contacts during the fade return early.
	/// </summary>
	private bool isHiden;

	private Material weaponHideMatCopy;

	private Material spriteHideMatCopy;

	private static int killed;

	protected virtual void OnTriggerEnter2D(Collider2D other)
	{
		if (isHiden)
		{
			return;
		}
		SoundManager.Play(SoundType.OnKill);
		isHiden = true;
		// Copies keep the fade on this enemy; changing the shared asset would fade every renderer
		// that uses it.
		weaponHideMatCopy = Object.Instantiate(weaponHideMat);
		weaponHideMatCopy.name = "1";
		spriteHideMatCopy = Object.Instantiate(spriteHideMat);
		spriteHideMatCopy.name = "2";
		GetComponent<Animation>().enabled = false;
		// Destroy only takes effect at frame end, so the flag is cleared first to stop the weapon
		// killing the player in the meantime.
		GetComponentInChildren<EnemyWeaponTutorial>().doDestroy = false;
		Object.Destroy(GetComponentInChildren<EnemyWeaponTutorial>());
		foreach (SpriteRenderer spriteRenderer in spriteRend)
		{
			spriteRenderer.sharedMaterial = spriteHideMatCopy;
		}
		foreach (MeshRenderer meshRenderer in weaponsRend)
		{
			meshRenderer.sharedMaterial = weaponHideMatCopy;
		}
		target.SetActive(false);
		OnKill();
		StartCoroutine(Hide());
	}

	private IEnumerator Hide()
	{
		float startTime = Time.time;
		while (Time.time - startTime < 0.8f)
		{
			// Falls linearly from 1 to 0, for example 1 - 0.4/0.8 = 0.5 at 0.4 seconds.
			float current = 1f - (Time.time - startTime) / 0.8f;
			spriteHideMatCopy.SetFloat("_Cutoff", current);
			weaponHideMatCopy.SetFloat("_Cutoff", current);
			yield return null;
		}
		base.gameObject.SetActive(false);
	}
}
