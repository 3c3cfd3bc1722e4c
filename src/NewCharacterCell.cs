/*
 * Builds a character preview in a UI cell from a Database entry matched by id: the head sprite, a
 * tail trimmed and stretched to the character's length, groups of weapon copies, and optionally
 * particle prefabs. SetChar does the building. When called with doAnim it gives every image a
 * private copy of animMaterial, whose _Cutoff the DoAnim coroutine, started through StartAnim,
 * ramps from 0 to 1 over two seconds. The layout depends on tailCore's children: child 0 becomes
 * the end piece and the anchor for tail-connected weapons, and the last child is the template
 * cloned for each weapon copy. Drop replaces the cell with the RealCharPref prefab and hands it
 * the same material.
 */
using System.Collections;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using static Io.Player.CharacterDatabase;
using UnityEngine;
using UnityEngine.UI;

public class NewCharacterCell : MonoBehaviour 
{
	public string id;
	public GameObject head;
	public GameObject tailCore;
	/// <summary>
	/// Used by every image when SetChar runs with doAnim; its _Cutoff is what DoAnim drives.
	/// </summary>
	public Material animMaterial;

	/// <summary>
	/// Filled from the inspector and disabled in Awake when particles are off; SetChar replaces the
	/// array with the instances it creates.
	/// </summary>
	public GameObject[] particles;

	/// <summary>
	/// Maps the elapsed fraction of the reveal to a _Cutoff value; with these keys the first half
	/// of the two seconds covers 0.75 of the range.
	/// </summary>
	public AnimationCurve speedCurve = new AnimationCurve(new[]
	{
		new Keyframe(0f, 0f), 
		new Keyframe(0.5f, 0.75f), 
		new Keyframe(1f, 1f)
	});

	private void Awake()
	{
		// Particles placed in the scene are switched off before the first frame when the setting
		// disables them; the null check covers a cell with no array assigned.
		if (!GameSettings.Loaded.useParticles && particles != null)
			for (int i = 0; i < particles.Length; i++)
				particles[i].SetActive(false);
	}

	public void SetChar(bool doAnim = false)
	{
		if (doAnim)
		{
			// Copying the material lets this cell change _Cutoff without affecting the asset or
			// other cells that use it.
			animMaterial = Instantiate(animMaterial);
		}
		// Looks up by internalId first and falls back to id; if neither matches, the cell is left
		// as it was.
		Character character = Database.characters.FirstOrDefault(c => c.internalId == id);
		if (character == null)
		{
			character = Database.characters.FirstOrDefault(c => c.id == id);
			if (character == null)
			{
				Debug.Log("Null char");
				return;
			}
		}
		var headImage = head.GetComponent<Image>();
		// Sprite pivot is in pixels, so dividing by the texture rect gives the normalized pivot a
		// RectTransform needs, e.g. pivot (64, 32) in a 128×128 rect gives (0.5, 0.25).
		headImage.rectTransform.pivot = new Vector2(character.head.pivot.x / character.head.textureRect.width, character.head.pivot.y / character.head.textureRect.height);
		headImage.sprite = character.head;
		if (doAnim)
		{
			headImage.material = animMaterial;
		}
		// Scale 0.01 combined with SetNativeSize shows the sprite at its pixel size shrunk a
		// hundredfold; the same pair is used for every tail piece.
		head.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		headImage.SetNativeSize();

		var wanted = 70 * headImage.canvas.scaleFactor / 1.7f;

		tailCore.transform.position = head.transform.position - head.transform.up * wanted * (transform.localScale.x / 28.5f) * 0;

		// Removes the first 9 - tailsLengt children, e.g. tailsLengt 5 removes four.
		// DestroyImmediate is used so GetChild and childCount see the change at once in the lines
		// that follow. A tailsLengt of 9 or more removes none, and tailCore must hold enough
		// children.
		if (character.tailsLengt >= 1)
		{
			for (int kk = 0; kk <= 8 - character.tailsLengt; kk++)
			{
				DestroyImmediate(tailCore.transform.GetChild(0).gameObject);
			}
		}

		if (character.internalId == "86")
		{
			tailCore.transform.position -= tailCore.transform.GetChild(0).rotation * new Vector3(0, 35f, 0);
		}

		// After trimming, child 0 is the end piece and gets lastTail; every other child gets the
		// regular tail sprite.
		var tail = tailCore.transform.GetChild(0);
		var tailImage = tail.gameObject.GetComponent<Image>();
		tailImage.sprite = character.lastTail;
		if (doAnim)
		{
			tailImage.material = animMaterial;
		}
		tailImage.SetNativeSize();
		tailImage.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		for (int i = 1; i < tailCore.transform.childCount; i++)
		{
			tail = tailCore.transform.GetChild(i);
			tailImage = tail.gameObject.GetComponent<Image>();
			tailImage.sprite = character.tail;
			if (doAnim)
			{
				tailImage.material = animMaterial;
			}
			tailImage.SetNativeSize();
			tailImage.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		}

		// Spreads or packs the remaining segments in proportion to length: tailsLengt 5 leaves
		// positions unchanged and 4 moves each to 0.8 of its distance from tailCore.
		if (character.tailsLengt >= 1)
		{
			for (int i = 0; i < tailCore.transform.childCount; i++)
			{
				var tran = tailCore.transform.GetChild(i).GetComponent<RectTransform>();
				tran.anchoredPosition *= character.tailsLengt/5f;
			}
		}

		// Each weapon becomes an empty group holding initialCount copies of its sprite; head
		// weapons are built in the head's space and the others in the end tail piece's space.
		for (int i = 0; i < character.weapons.Length; i++)
		{
			if (character.weapons[i].connectTo == Io.Player.CharacterDatabase.Weapon.ConnectTo.Head)
			{
				var go = new GameObject("weapon" + i);
				go.transform.parent = head.transform;
				// position is scaled by 10000 / pixelsPerUnit, so with 100 pixels per unit it
				// becomes position × 100; the listed internalId values then shift the group along
				// its own rotated down axis.
				go.transform.localPosition = character.weapons[i].position * 100f * 100 / (character.head.pixelsPerUnit);
				go.transform.localEulerAngles = new Vector3(0f, 0f, character.weapons[i].rotation);
				go.transform.localScale = character.weapons[i].size;
				if (character.internalId == "85" || character.internalId == "52.5")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 25.1f, 0);
				}
				else if (character.internalId == "87")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 35.1f, 0);
				}
				else if (character.internalId == "86")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 0, 0);
				}
				else if (character.internalId == "89")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 35.1f, 0);
				}
				else if (character.internalId == "90")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 25.1f, 0);
				}
				else if (character.internalId == "91")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 35.1f, 0);
				}
				// Copies are cloned from the last tail child so they carry its Image setup. Copy j
				// sits (initialCount - 1 - j) steps up the group's y axis, so the last copy is at
				// the group origin. Default case: distance 0.5, initialCount 3 and 100 pixels per
				// unit put copy 0 at y = 100 and copy 1 at y = 50.
				for (int j = 0; j < character.weapons[i].initialCount; j++)
				{
					var go2 = Instantiate(tailCore.transform.GetChild(tailCore.transform.childCount - 1).gameObject, go.transform);
					if (character.internalId == "85")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0.8f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*65 / (character.head.pixelsPerUnit);
					}
					else if (character.internalId == "87")
					{
						if (i == 19 || i == 20 || i == 18 || i == 1)
						{
							go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance *
							                                                               (character.weapons[i].initialCount - 1 - j) * 65 /
							                                                               (character.head.pixelsPerUnit);
						}
						else
						{
							go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance *
							                                                               (character.weapons[i].initialCount - 1 - j) * 100 /
							                                                               (character.head.pixelsPerUnit);
						}
					}
					else if (character.internalId == "86")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0.8f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*85
						                                                               / (character.head.pixelsPerUnit);
					}
					else if (character.internalId == "89")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*80
						                                                               / (character.head.pixelsPerUnit);
					}
					else if (character.internalId == "90" || character.internalId == "91")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*60
						                                                               / (character.head.pixelsPerUnit);
					}
					else
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j) * 100 / (character.head.pixelsPerUnit);
					}
					// Rotation is cleared so each copy follows the group's rotation; flipX mirrors
					// it through a negative x scale.
					go2.transform.localEulerAngles = new Vector3(0, 0, 0);
					var image = go2.GetComponent<Image>();
					image.sprite = character.weapons[i].sprite;
					if (doAnim)
					{
						image.material = animMaterial;
					}

					if (!character.weapons[i].flipX)
					{
						go2.transform.localScale = Vector3.one;
					}
					else
					{
						go2.transform.localScale = new Vector3(-1, 1, 1);
					}
					image.SetNativeSize();
					go2.GetComponent<RectTransform>().anchoredPosition = go2.transform.localPosition;
				}

				
				// Moving the group to the head's parent keeps its world placement, and sibling
				// index 0 makes it draw first, behind the other children of that parent.
				go.transform.parent = head.transform.parent;
				go.transform.SetSiblingIndex(0);
			}
			else
			{
				var go = new GameObject("weapon" + i);
				// Anchored to child 0, the end piece, so that child must still exist after
				// trimming.
				go.transform.parent = tailCore.transform.GetChild(0);
				go.transform.localPosition = character.weapons[i].position * 100f * 100 / (character.head.pixelsPerUnit);
				go.transform.localEulerAngles = new Vector3(0f, 0f, character.weapons[i].rotation);
				go.transform.localScale = character.weapons[i].size;
				if (character.internalId == "85" || character.internalId == "86")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 25.1f, 0);
				}
				else if (character.internalId == "87")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 35.1f, 0);
				}
				else if (character.internalId == "90")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 25.1f, 0);
				}
				else if (character.internalId == "91")
				{
					go.transform.localPosition -= Quaternion.Euler(0, 0, character.weapons[i].rotation) * new Vector3(0, 25.1f, 0);
				}
				for (int j = 0; j < character.weapons[i].initialCount; j++)
				{
					var go2 = Instantiate(tailCore.transform.GetChild(tailCore.transform.childCount - 1).gameObject, go.transform);
					if (character.internalId == "85" || character.internalId == "86")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0.8f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*65
						                                                               / (character.head.pixelsPerUnit);
					}
					else if (character.internalId == "89")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0.8f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*80
						                                                               / (character.head.pixelsPerUnit);
					}
					else if (character.internalId == "90" || character.internalId == "91")
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0.8f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j)*60
						                                                               / (character.head.pixelsPerUnit);
					}
					else
					{
						go2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 1f, 0) * 100 * character.weapons[i].distance * (character.weapons[i].initialCount - 1 - j) * 100 / (character.head.pixelsPerUnit);
					}
					go2.transform.localEulerAngles = new Vector3(0, 0, 0);
					var image = go2.GetComponent<Image>();
					image.sprite = character.weapons[i].sprite;
					if (doAnim)
					{
						image.material = animMaterial;
					}

					if (!character.weapons[i].flipX)
					{
						go2.transform.localScale = Vector3.one;
					}
					else
					{
						go2.transform.localScale = new Vector3(-1, 1, 1);
					}
					
					image.SetNativeSize();
				}
				
				go.transform.parent = head.transform.parent;
				go.transform.SetSiblingIndex(0);
				if (doAnim)
				{
					// Sets the copied material's cutoff to 0, the value DoAnim ramps up from.
					animMaterial.SetFloat("_Cutoff", 0f);
				}
			}
		}

		// In play mode the particle instances are skipped when the setting disables them; in the
		// editor they are always built.
		if (Application.isPlaying && !GameSettings.Loaded.useParticles)
			return;

		// Each instance is placed under this cell with its per-character anchored position,
		// rotation and scale, then moved to sibling index 0 so it is drawn first.
		particles = new GameObject[character.uiCharacterParticles.Length];
		for (int i = 0; i < character.uiCharacterParticles.Length; i++)
		{
			var par = Instantiate(character.uiCharacterParticles[i].particles, transform);
			particles[i] = par;
			var comp = par.GetComponent<RectTransform>();
			comp.anchoredPosition = character.uiCharacterParticles[i].particlesPosition;
			comp.localEulerAngles = character.uiCharacterParticles[i].particlesRotation;
			comp.localScale = character.uiCharacterParticles[i].scale;
			par.transform.SetSiblingIndex(0);
		}
	}
	/// <summary>
	/// Expects animMaterial to be this cell's copy from SetChar(true). Each frame sets _Cutoff from
	/// speedCurve at the elapsed fraction: one second in evaluates at 0.5, giving 0.75 with the
	/// default keys. The final set to 1 covers the last frame overshooting two seconds.
	/// </summary>
	public IEnumerator DoAnim()
	{
		float constAnimTime = 2f;

		float startTime = Time.time;

		while (Time.time - startTime < constAnimTime)
		{
			yield return null;
			animMaterial.SetFloat("_Cutoff", speedCurve.Evaluate((Time.time - startTime)/constAnimTime));
		}

		animMaterial.SetFloat("_Cutoff", 1f);
	}

	[ContextMenu("Drop")]
	public NewCharacterCell Drop()
	{
		// Created at the same position, rotation and parent so it takes this cell's place.
		var go = Instantiate(Resources.Load<GameObject>("UIPrefabs/RealCharPref"), transform.position, transform.rotation, transform.parent);
		// Destroy is deferred to the end of the frame and only allowed in play mode, so the editor
		// context menu path destroys immediately. Either way, callers should keep the returned
		// cell, not this one.
		if (Application.isPlaying)
		{
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
		var newCell = go.GetComponent<NewCharacterCell>();
		// Hands over the same material reference, including a per-cell copy made by SetChar(true).
		newCell.animMaterial = animMaterial;
		return newCell;
	}

	public void StartAnim()
	{
		// The coroutine runs on this cell, so it stops if the cell is destroyed, as Drop does.
		StartCoroutine(DoAnim());
	}
}
