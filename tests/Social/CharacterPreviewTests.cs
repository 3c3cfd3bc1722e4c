using System.Linq;
using Io.Player;
using Io.Player.Properies;
using Io.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Social
{
    public class CharacterPreviewTests : GameTest
    {
        /// <summary>A preview cell under a canvas.</summary>
        private static NewCharacterCell BuildCell(string id)
        {
            NewCharacterCell cell = CharCell(Ui<RectTransform>("CharCell", Ui<Canvas>("Canvas").transform).gameObject);
            cell.id = id;
            return cell;
        }

        [Fact]
        public void APreviewShowsTheCharactersHeadTailAndWeaponsThenFadesIn()
        {
            CharacterDatabase.Character character = CharacterDatabase.Database.characters.Single(c => c.internalId == "1");
            NewCharacterCell cell = BuildCell(character.internalId);
            Material asset = cell.animMaterial;

            cell.SetChar(true);
            cell.StartAnim();

            Transform tail = cell.tailCore.transform;
            Assert.Equal(character.tailsLengt, tail.childCount);
            Assert.Same(character.lastTail, tail.GetChild(0).GetComponent<Image>().sprite);
            Assert.All(Enumerable.Range(1, tail.childCount - 1), i => Assert.Same(character.tail, tail.GetChild(i).GetComponent<Image>().sprite));
            Assert.Same(character.head, cell.head.GetComponent<Image>().sprite);
            Assert.Equal(new[] { "weapon1", "weapon0" }, Enumerable.Range(0, 2).Select(i => cell.transform.GetChild(i).name));
            Image[] weapon = cell.transform.GetChild(1).GetComponentsInChildren<Image>();
            Assert.Equal(character.weapons[0].initialCount, weapon.Length);
            Assert.All(weapon, w => Assert.Same(character.weapons[0].sprite, w.sprite));
            Assert.NotSame(asset, cell.animMaterial);
            Assert.Same(cell.animMaterial, weapon[0].material);
            Assert.Equal(0f, cell.animMaterial.GetFloat("_Cutoff"));
            Host.RunFor(1f);
            Assert.InRange(cell.animMaterial.GetFloat("_Cutoff"), 0.7f, 0.8f);
            Host.RunFor(1.1f);
            Assert.Equal(1f, cell.animMaterial.GetFloat("_Cutoff"));
        }

        [Fact]
        public void DroppingACellPutsTheRealPrefabInItsPlace()
        {
            UiPrefab("UIPrefabs/RealCharPref", root => CharCell(root));
            NewCharacterCell cell = BuildCell("no such character");
            cell.SetChar();
            Assert.Contains("Log: Null char", Host.Log);

            Material material = cell.animMaterial;

            NewCharacterCell dropped = cell.Drop();
            Host.Frame();

            Assert.True(cell == null);
            Assert.Same(material, dropped.animMaterial);
            Assert.Equal("Canvas", dropped.transform.parent.name);
        }

        [Fact]
        public void ARigGetsTheCharactersSpritesAndOneSizedWeaponPerSword()
        {
            WeaponPrefab();
            CharacterDatabase.Character character = CharacterDatabase.Database.characters.Single(c => c.internalId == "3");

            var cell = Build<RealCharacterCell>("Rig", r =>
            {
                r.id = character.internalId;
                r.headRenderer = new GameObject("Head").AddComponent<SpriteRenderer>();
                Set(r, "tails", Enumerable.Range(0, 6).Select(i => new GameObject("Tail" + i).AddComponent<SpriteRenderer>()).ToArray());
                Set(r, "staticWeaponMaterial", new Material(Shader.Find("Weapon")));
                Set(r, "playerProperties", ScriptableObject.CreateInstance<PlayerProperties>());
            });
            Host.Frame();

            var tails = Get<SpriteRenderer[]>(cell, "tails");
            Assert.Equal(character.tailsLengt, tails.Length);
            Assert.Equal(character.tailsLengt, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("Tail")));
            Assert.Same(character.lastTail, tails.Last().sprite);
            Assert.Same(character.head, cell.headRenderer.sprite);
            CircleCollider2D weapon = Assert.Single(cell.weaponColliders);
            Assert.Same(cell.headRenderer.transform, weapon.transform.parent);
            Assert.Equal("Weapon", weapon.GetComponentInChildren<MeshRenderer>().sortingLayerName);
            Assert.Equal(0.225f, weapon.radius * weapon.transform.localScale.y, 3);
        }
    }
}
