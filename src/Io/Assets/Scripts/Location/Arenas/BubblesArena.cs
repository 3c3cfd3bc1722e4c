/*
 * Sets up a bonus arena with one local player and no bots. Start fixes the camera zoom and sprint
 * values in Settings and then hands over to the shared arena startup. That startup's LoadSettings
 * step is overridden here so those values stay in place.
 */
using System.Collections;
using System.Collections.Generic;
using Io.Assets.Scripts.Helpers;
using Io.Assets.Scripts.Location.Respawns;
using Io.Assets.Scripts.Location.Scores;
using Io.Location.AI;
using Io.Player;
using UnityEngine;

namespace Io.Assets.Scripts.Location.Arenas
{
    using Io.Ads;
    using Io.Location;

    public class BubblesArena : AbstractArena<BubblesRespawn, BubbleScoreManager, BaseAiSettingsController>
    {
        /// <summary>
        /// Internal character ids. CreateAllPlayer picks one uniformly at random as a key into
        /// CharacterDatabase.Database.internalIdToChar.
        /// </summary>
        public string[] charactesr = new string[] { "66", "62", "52.5", "54", "22", "51" };

        protected override IEnumerator Start()
        {
            AnaliticsManager.LogFaceBookEvent("StartBonus");
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "StartBonus");
            // Must be assigned before base.Start, which reads cameraSize and playerCount from
            // Settings.
            this.Settings = new LocationSettings
            {
                cameraSize = GameSettings.Loaded.bubbleZoom,
                ArenaLevel = 0,
                sprintCoef = 5.84f,
                sprintTime = 0.25f,
                sprintRollback = 0.275f
            };
            return base.Start();
        }

        protected override void CreateAllPlayer()
        {
            // Steps MinimazeBack by hand rather than as a coroutine, so its scale updates run
            // inside this call instead of across frames.
            var enumator = this.MinimazeBack();
            while (enumator.MoveNext())
            {
            }

            var info = new BasePlayerInfo();
            var player = this.CreatePlayer(info);
            player.SetPlayerProperties(playerProp);
            // Replaces the character id that CreatePlayer took from the save, on the same info
            // object already passed to the player.
            info.characterId = CharacterDatabase.Database.internalIdToChar[charactesr[Random.Range(0, charactesr.Length)]].id;
            player.Score = 10;
        }

        public int GetMoney()
        {
            return scoreManager.GetMoney();
        }

        public int GetBubble()
        {
            return scoreManager.GetBubble();
        }

        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            return null;
        }

        /// <summary>
        /// Returning true keeps the Settings built in Start; the base version would replace them
        /// from level arguments or the first simple arena.
        /// </summary>
        protected override bool LoadSettings()
        {
            return true;
        }

        protected override void SetScene()
        {
            AnaliticsManager.SetScreen("Gameplay", "BonusArena");
        }
    }
}
