using System.Linq;
using Io.Helpers.SaveSystem;
using Io.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.Player
{
    public class CharacterLookTests : PlayerTest
    {
        private const string Eye = "6542b236-f3c5-463d-9f9e-23033f8bd9d2";
        private const string FourTails = "14a03569-d26b-4496-92e5-dfe8cb1855fe";
        private const string SixTails = "b313fc7e-8db9-492c-903c-2ac9316774fe";

        [Fact]
        public void SavedCharacterGivesTheBodyItsSpritesTailAndWeapons()
        {
            Saver.GetCurrenetSave().currentCharacter = Eye;
            StartMatch(1);
            var eye = CharacterDatabase.Database.idToChar[Eye];

            Assert.Same(eye.head, Local.HeadTransform.GetComponent<SpriteRenderer>().sprite);
            var tails = TailsOf(Local);
            Assert.Equal(eye.tailsLengt, tails.Length);
            Assert.Same(eye.tail, tails[0].GetComponent<SpriteRenderer>().sprite);
            Assert.Same(eye.lastTail, tails[tails.Length - 1].GetComponent<SpriteRenderer>().sprite);
            // One weapon on the head, one on the last tail piece, each with its hit circle.
            var weapons = Get<Transform[]>(Local, "weaponTransforms");
            Assert.Equal(new[] { Local.HeadTransform, tails[tails.Length - 1].transform }, weapons.Select(w => w.parent));
            Assert.All(weapons, w => Assert.Equal(LayerMask.NameToLayer("Weapon"), w.gameObject.layer));
            Assert.Equal(2, Local.GetComponentsInChildren<CircleCollider2D>().Count(c => c.gameObject.name.StartsWith("WeaponNew")));
        }

        [Fact]
        public void EachPlayerGetsItsOwnHueOnEverySpawn()
        {
            StartMatch(1);
            WaitProtection();
            var bot = Bots[0];
            float hue = Local.HeadTransform.GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_HueShift");
            float botHue = bot.HeadTransform.GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_HueShift");

            Assert.NotEqual(hue, botHue);
            Assert.Same(Local.HeadTransform.GetComponent<SpriteRenderer>().sharedMaterial, TailsOf(Local)[4].GetComponent<SpriteRenderer>().sharedMaterial);
            Touch(Local.HeadTransform.gameObject, WeaponOf(bot));
            PressPlay();
            Assert.NotEqual(hue, Get<Material>(Local, "fadeMaterialCopy").GetFloat("_HueShift"));
        }

        [Fact]
        public void TheCharactersParticlesTakeThePlayersHueOnEverySpawn()
        {
            var eye = CharacterDatabase.Database.idToChar[Eye];
            CharacterDatabase.CharacterParticle[] own = eye.characterParticles;
            var prefab = new GameObject("Sparks");
            ParticleSystem.MainModule main = prefab.AddComponent<ParticleSystem>().main;
            main.startColor = Color.red;
            eye.characterParticles = new[] { new CharacterDatabase.CharacterParticle { particles = prefab } };
            try
            {
                Saver.GetCurrenetSave().currentCharacter = Eye;
                StartMatch(1);
                WaitProtection();
                Assert.Equal(Hue(Local), SparkHue(), 3);

                Touch(Local.HeadTransform.gameObject, WeaponOf(Bots[0]));
                PressPlay();
                Assert.Equal(Hue(Local), SparkHue(), 3);
            }
            finally
            {
                eye.characterParticles = own;
            }
        }

        private static float Hue(BasePlayer player)
        {
            return player.HeadTransform.GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_HueShift");
        }

        private static float SparkHue()
        {
            Color.RGBToHSV(Local.HeadTransform.GetComponentInChildren<ParticleSystem>().main.startColor.color, out float hue, out _, out _);
            return hue;
        }

        [Fact]
        public void SwitchingCharacterRebuildsTailAndWeapons()
        {
            Saver.GetCurrenetSave().currentCharacter = Eye;
            StartMatch(0);
            Local.InitChar(FourTails);
            Host.Frame();

            var tails = TailsOf(Local);
            Assert.Equal(4, tails.Length);
            Assert.Equal(4, Local.GetComponentsInChildren<Rigidbody2D>().Length - 1);
            Assert.Single(Get<Transform[]>(Local, "weaponTransforms"));
            Assert.Single(Local.GetComponentsInChildren<MeshRenderer>(), r => r.gameObject.name == "Mesh");
        }

        [Fact]
        public void SwitchingToALongerCharacterGrowsTheTailWithPiecesThatCanBeHit()
        {
            Saver.GetCurrenetSave().currentCharacter = FourTails;
            StartMatch(1);
            WaitProtection();
            Local.InitChar(SixTails);
            Host.Frame();

            var tails = TailsOf(Local);
            Assert.Equal(6, Local.GetComponentsInChildren<Rigidbody2D>().Length - 1);
            Assert.Same(CharacterDatabase.Database.idToChar[SixTails].lastTail, tails[5].GetComponent<SpriteRenderer>().sprite);
            Touch(tails[4].gameObject, WeaponOf(Bots[0]));
            Assert.True(Local.isDead);
        }

        [Fact]
        public void SwitchingCharacterScalesTheHeadHitOnceByItsSprite()
        {
            var eye = CharacterDatabase.Database.idToChar[Eye];
            Sprite head = eye.head;
            eye.head = Sprite.Create(head.texture, head.rect, new Vector2(0.5f, 0.5f), 50);
            try
            {
                Saver.GetCurrenetSave().currentCharacter = Eye;
                StartMatch(0);
                Local.InitChar(Eye);
                Assert.Equal(0.8f, Local.HeadTransform.GetComponent<CircleCollider2D>().radius, 3);
            }
            finally
            {
                eye.head = head;
            }
        }
    }
}
