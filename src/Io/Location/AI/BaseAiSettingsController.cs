/*
 * Adjusts shared bot settings and decides who counts as an enemy. Init stores the settings and
 * score manager and subscribes to changes in the local player's score. Each change recomputes the
 * bot rotation speeds, and Dispose removes the subscription. The base class treats everyone as an
 * enemy. The King variant pairs only the top player with others, and the Team variant compares
 * teams.
 */
using Io.Location.Arenas;
using Io.Location.Scores;
using Io.Player;
using Io.Player.Properies;
using UnityEngine;

namespace Io.Location.AI
{
    public sealed class KingAiSettingsController : BaseAiSettingsController
    {
        public override bool IsEnemy(BasePlayerInfo self, BasePlayerInfo enemy)
        {
            // True when either side is the top player, so two other players never count as
            // enemies.
            return self.basePlayer == BasePlayer.topPlayer || enemy.basePlayer == BasePlayer.topPlayer;
        }

        
    }
    public sealed class TeamAiSettingController : BaseAiSettingsController
    {
        public override bool IsEnemy(BasePlayerInfo self, BasePlayerInfo enemy)
        {
            return self.team != enemy.team;
        }

    }
    public class BaseAiSettingsController : System.IDisposable
    {
        protected PlayerProperties botSettings;
        protected BaseScoreManager scoreManager;
        /// <summary>
        /// Dispose must be called to remove the handler added here.
        /// </summary>
        public void Init(PlayerProperties botSettings, BaseScoreManager scoreManager)
        {
            this.botSettings = botSettings;
            this.scoreManager = scoreManager;
            scoreManager.OnLocalPlayerChangeScore += OnLocalPlayerChangeScore;
        }

        protected void OnLocalPlayerChangeScore(int newScore)
        {
            // Reads the local player's score from BasePlayer and clamps the result to [0.2, 0.55].
            // Example: initial 0.3, 0.01 per level and score 10 give 0.4, so the sprint rotation
            // speed becomes 0.1.
            botSettings.rotationSpeed = Mathf.Clamp(ArenaHelper.Settings.initialRotation + ArenaHelper.Settings.rotationPerLevel * BasePlayer.localPlayer.Score, 0.2f, 0.55f);
            botSettings.rotationSprintSpeed = botSettings.rotationSpeed / 4;
        }

        public void Dispose()
        {
            scoreManager.OnLocalPlayerChangeScore -= OnLocalPlayerChangeScore;
        }

        public virtual bool IsEnemy(BasePlayerInfo self, BasePlayerInfo enemy)
        {
            return true;
        }

        void OnDestroy()
        {
            botSettings.rotationSpeed = 0.4f;
            botSettings.rotationSprintSpeed = 0.1f;
        }
    }
}
