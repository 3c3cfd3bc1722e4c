using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using Io.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.Player
{
    public class WeaponLengthTests : PlayerTest
    {
        /// <summary>The weapon's segment count, as the shader draws it.</summary>
        private static float Segments(BasePlayer player)
        {
            return Get<MaterialPropertyBlock[]>(player, "weaponProperties")[0].GetFloat("_Count");
        }

        private static int Initial(BasePlayer player)
        {
            return Get<CharacterDatabase.Character>(player, "character").weapons[0].initialCount;
        }

        [Fact]
        public void BoughtStartLevelLengthensTheWeaponAndAKillAddsALevel()
        {
            Saver.GetCurrenetSave().startLevel = 10;
            StartMatch(1);
            WaitProtection();
            // Level 10 is 5 segments beyond the character's own; level 11 is 6.
            Assert.Equal(Initial(Local) + 5, Segments(Local));

            Touch(Bots[0].HeadTransform.gameObject, WeaponOf(Local));
            Assert.Equal(Initial(Local) + 6, Segments(Local));
            var weapon = Get<Transform[]>(Local, "weaponTransforms")[0];
            Assert.Equal(0.64f * (Initial(Local) + 6), weapon.localScale.y, 3);
            // The hit circle stays where the spawn put it: texture height 0.64 over distance 0.5.
            Assert.Equal(0.64f / 0.5f, WeaponOf(Local).offset.y, 3);
        }

        [Fact]
        public void PlayersWeaponStopsAtFifteenWhileBotsGoOnToTheSettingsCap()
        {
            Saver.GetCurrenetSave().startLevel = 100;
            StartMatch(1);
            BasePlayer bot = Bots[0];
            Assert.Equal(Initial(Local) + 15, Segments(Local));

            bot.Score = 0;
            bot.StartLevel = 48;
            bot.UpdateWeapon(false);
            Assert.Equal(Initial(bot) + 15, Segments(bot));
            bot.StartLevel = 100;
            bot.UpdateWeapon(false);
            Assert.Equal(Initial(bot) + 25, Segments(bot));
            GameSettings.Loaded.maxNoseLenght = 20;
            bot.UpdateWeapon(false);
            Assert.Equal(Initial(bot) + 20, Segments(bot));

            // A duel ignores the bought start level.
            ArenaHelper.currentMode = Mode.Duel;
            Local.UpdateWeapon(false);
            Assert.Equal(Initial(Local), Segments(Local));
        }
    }
}
