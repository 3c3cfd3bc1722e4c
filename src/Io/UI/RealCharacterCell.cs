/*
 * Builds a character's on-screen rig from the CharacterDatabase entry whose id or internalId
 * matches the id field. It sets the head sprite and trims the tail renderers to the character's
 * tail count. It creates one object per weapon from the "WeaponNew" resource, each drawn with its
 * own MaterialPropertyBlock over one shared material copy and given a sized collider. It then
 * computes tail chain distances and can attach particle prefabs to the head, a weapon or the last
 * tail. It runs from Awake when id is set, or from the Build context menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Player;
using Io.Player.Properies;
using UnityEngine;

namespace Io.UI
{
	public class RealCharacterCell : MonoBehaviour
	{
		public string id;

		[SerializeField]
		public SpriteRenderer headRenderer;

		[SerializeField]
		protected SpriteRenderer[] tails;

		[SerializeField]
		protected Material staticWeaponMaterial;

		[SerializeField]
		protected PlayerProperties playerProperties;

		[SerializeField]
		protected bool drawParticles;

		[SerializeField]
		protected bool spawnWeaponColliders;

		private CharacterDatabase.Character character;

		/// <summary>
		/// One block per weapon, aligned by index with weaponColliders and weaponTransforms.
		/// </summary>
		private MaterialPropertyBlock[] weaponProperties;

		/// <summary>
		/// Both chain distances are converted by 100 over the head sprite's pixelsPerUnit.
		/// </summary>
		private float tailChainDistanceMin;

		private float tailChainDistanceMax;

		private List<ParticleSystem> particles;

		private Transform[] particleTransfroms;

		protected Transform[] weaponTransforms;

		/// <summary>
		/// Shared by all of this cell's weapons, so changes to it leave the staticWeaponMaterial
		/// asset untouched.
		/// </summary>
		private Material defaultWeaponMaterialCopy;

		public CircleCollider2D[] weaponColliders;

		private void Awake()
		{
			if (!string.IsNullOrEmpty(this.id))
			{
				this.InitializeCharacter();
			}
		}

		public void InitializeCharacter()
		{
			this.defaultWeaponMaterialCopy = UnityEngine.Object.Instantiate<Material>(this.staticWeaponMaterial);
			CharacterDatabase database = CharacterDatabase.Database;
			// The first entry whose id or internalId matches wins.
			for (int i = 0; i < database.characters.Length; i++)
			{
				if (database.characters[i].id == this.id || database.characters[i].internalId == this.id)
				{
					this.character = database.characters[i];
					break;
				}
			}
			if (this.character == null)
			{
				// The message lists every known id to help find a mistyped one.
				throw new KeyNotFoundException("Character with " + this.id + " not found. (" + string.Join(",", (from c in database.characters
					select c.id).ToArray<string>()) + ")");
			}
			this.headRenderer.sprite = this.character.head;
			// With a tail count of 0 the serialized tails are kept as they are; otherwise
			// renderers beyond the count are destroyed.
			if (this.character.tailsLengt > 0)
			{
				SpriteRenderer[] keptTails = new SpriteRenderer[this.character.tailsLengt];
				for (int j = 0; j < this.tails.Length; j++)
				{
					if (j < this.character.tailsLengt)
					{
						keptTails[j] = this.tails[j];
					}
					else
					{
						UnityEngine.Object.Destroy(this.tails[j].gameObject);
					}
				}
				this.tails = keptTails;
			}
			// Every tail except the last gets the tail sprite, and the last gets lastTail, so at
			// least one tail must remain.
			for (int k = 0; k < this.tails.Length - 1; k++)
			{
				this.tails[k].sprite = this.character.tail;
			}
			this.tails[this.tails.Length - 1].sprite = this.character.lastTail;
			this.weaponProperties = new MaterialPropertyBlock[this.character.weapons.Length];
			this.weaponColliders = new CircleCollider2D[this.character.weapons.Length];
			this.weaponTransforms = new Transform[this.character.weapons.Length];
			for (int l = 0; l < this.character.weapons.Length; l++)
			{
				CharacterDatabase.Weapon weapon = this.character.weapons[l];
				GameObject weaponObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("WeaponNew"));
				weaponObject.name += l;
				this.weaponTransforms[l] = weaponObject.transform;
				// Weapons attach either to the head or to the last tail.
				weaponObject.transform.SetParent((weapon.connectTo == CharacterDatabase.Weapon.ConnectTo.Head) ? this.headRenderer.transform : this.tails[this.tails.Length - 1].transform);
				weaponObject.transform.localEulerAngles = new Vector3(0f, 0f, weapon.rotation);
				int initialCount = weapon.initialCount;
				MeshRenderer meshRenderer = weaponObject.GetComponentInChildren<MeshRenderer>();
				meshRenderer.sharedMaterial = this.defaultWeaponMaterialCopy;
				// Head weapons draw on the Weapon layer at order 0, and tail weapons on the Tail
				// layer at -100.
				if (weapon.connectTo == CharacterDatabase.Weapon.ConnectTo.Head)
				{
					meshRenderer.sortingLayerName = "Weapon";
					meshRenderer.sortingOrder = 0;
				}
				else
				{
					meshRenderer.sortingLayerName = "Tail";
					meshRenderer.sortingOrder = -100;
				}
				// spriteHeight is the sprite's height in world units, capped at 1. Example: a 64 px high
				// sprite at 100 ppu gives 0.64, and a 200 px one gives 1.
				float spriteHeight = Mathf.Min(1f, weapon.sprite.rect.height / weapon.sprite.pixelsPerUnit);
				// Shifts the weapon back along its rotated up axis by half of spriteHeight, so its base
				// sits at weapon.position, then scales by 100/head ppu. Example: rotation 0, spriteHeight
				// 0.64, position (0,1) and head ppu 100 give (0,0.68).
				weaponObject.transform.localPosition = (weapon.position - (Vector2)(Quaternion.Euler(0f, 0f, weapon.rotation) * Vector3.up * spriteHeight / 2f)) * (100f / this.character.head.pixelsPerUnit);
				// The width follows the sprite's aspect ratio times size.y times spriteHeight, capped at
				// 0.7. Example: a 32x64 sprite with size.y 1 and spriteHeight 0.64 gives 0.32.
				float x = Mathf.Min(0.7f, weapon.sprite.rect.width * weapon.size.y * spriteHeight / weapon.sprite.rect.height);
				// The Y scale is multiplied by initialCount, so repeated copies stretch along the
				// weapon's length; Z is taken from this cell's own scale.
				weaponObject.transform.localScale = new Vector3(x, weapon.size.y * spriteHeight * initialCount, base.transform.localScale.z);
				MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
				this.weaponProperties[l] = materialPropertyBlock;
				Sprite sprite = weapon.sprite;
				materialPropertyBlock.SetTexture("_MainTex", sprite.texture);
				materialPropertyBlock.SetFloat("_Count", weapon.initialCount);
				materialPropertyBlock.SetFloat("_On", weapon.distance / spriteHeight);
				materialPropertyBlock.SetFloat("_FlipX", weapon.flipX ? 1f : 0f);
				// _Offset holds the sprite's rectangle within its texture in 0 to 1 UV terms.
				materialPropertyBlock.SetVector("_Offset", new Vector4(sprite.textureRect.xMin / sprite.texture.width, sprite.textureRect.yMin / sprite.texture.height, sprite.textureRect.xMax / sprite.texture.width, sprite.textureRect.yMax / sprite.texture.height));
				meshRenderer.SetPropertyBlock(materialPropertyBlock);
				CircleCollider2D circleCollider2D = weaponObject.GetComponent<CircleCollider2D>();
				this.weaponColliders[l] = circleCollider2D;
				// initialCount cancels out, leaving spriteHeight/distance/2.6. Example: spriteHeight 0.64 and
				// distance 0.5 give about 0.49.
				circleCollider2D.offset = new Vector2(0f, initialCount / (initialCount * weapon.distance / spriteHeight)) / 2.6f;
				// Dividing by the Y scale keeps the radius times the Y scale at 0.225.
				circleCollider2D.radius = 0.1f / weaponObject.transform.localScale.y * 2.25f;
				weaponObject.layer = LayerMask.NameToLayer("Weapon");
			}
			this.tailChainDistanceMin = this.playerProperties.tailChainDistanceMin * 100f / this.character.head.pixelsPerUnit;
			this.tailChainDistanceMax = this.playerProperties.tailChainDistanceMax * 100f / this.character.head.pixelsPerUnit;
			if (this.character.tailsLengt > 0)
			{
				// Example: 5 tails divide the maximum by 1, and 10 tails halve it.
				this.tailChainDistanceMax /= 0.2f * this.character.tailsLengt;
			}
			this.particles = new List<ParticleSystem>();
			// Particles are built in edit mode whenever drawParticles is set; in play mode they
			// also need useParticles.
			if (this.drawParticles && (!Application.isPlaying || GameSettings.Loaded.useParticles))
			{
				this.particleTransfroms = new Transform[this.character.characterParticles.Length];
				for (int m = 0; m < this.character.characterParticles.Length; m++)
				{
					CharacterDatabase.CharacterParticle characterParticle = this.character.characterParticles[m];
					GameObject particleObject;
					switch (characterParticle.connectTo)
					{
					case CharacterDatabase.CharacterParticle.ConnectTo.Head:
						particleObject = UnityEngine.Object.Instantiate<GameObject>(characterParticle.particles, this.headRenderer.transform);
						break;
					case CharacterDatabase.CharacterParticle.ConnectTo.Weapon:
						// weponIndex reads weaponTransforms, so the weapon loop above must run
						// first.
						particleObject = UnityEngine.Object.Instantiate<GameObject>(characterParticle.particles, this.weaponTransforms[characterParticle.weponIndex]);
						break;
					case CharacterDatabase.CharacterParticle.ConnectTo.Tail:
						particleObject = UnityEngine.Object.Instantiate<GameObject>(characterParticle.particles, this.tails[this.tails.Length - 1].transform);
						break;
					default:
						throw new ArgumentOutOfRangeException();
					}
					this.particleTransfroms[m] = particleObject.transform;
					particleObject.name += m;
					particleObject.transform.localPosition = characterParticle.particlesPosition;
					particleObject.transform.localRotation = Quaternion.Euler(characterParticle.particlesRotation);
					ParticleSystem[] particleSystems = particleObject.GetComponentsInChildren<ParticleSystem>();
					for (int i = 0; i < particleSystems.Length; i++)
					{
						// All child systems are collected and played individually, so each Play
						// skips its children.
						particleSystems[i].Play(false);
					}
					this.particles.AddRange(particleSystems);
				}
				return;
			}
			// An empty array is used otherwise, so particleTransfroms is never left null after
			// initialization.
			this.particleTransfroms = new Transform[0];
		}

		[ContextMenu("Build")]
		public void Build()
		{
			if (!string.IsNullOrEmpty(this.id))
			{
				this.InitializeCharacter();
			}
		}
	}
}
