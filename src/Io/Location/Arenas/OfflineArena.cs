/*
 * Runs an arena without network features. Start finishes the base setup in one frame and then
 * detaches the internet-status handlers, so connection changes no longer reach this arena. Bots
 * use the simple bot prefab, get empty names, and take their character and brain from
 * characterCreatorHelper. OpenMain leaves for scene 1 at most once.
 */
namespace Io.Location.Arenas
{
    using System;
    using System.Collections;
    using Location.AI;
    using Location.Respawns;
    using Location.Scores;
    using Network;
    using Player;
    using Player.Bot;
    using UI;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Helpers;

    public class OfflineArena : AbstractArena<BaseRespawnManager, OfflineScoreManager, AI.BaseAiSettingsController>
    {
        /// <summary>
        /// Set by OpenMain so that later calls return early.
        /// </summary>
        private bool isMenuOpening;

        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            // No random enemy is offered.
            return null;
        }

        /// <summary>Запуск класса.</summary>
        /// <returns>Токен ожидания.</returns>
        protected override IEnumerator Start()
        {
            IEnumerator baseStart = base.Start();
            // Base Start is driven to its end here; whatever it yields is not waited on.
            while (baseStart.MoveNext()) { }

            // Detached after the base setup so that status and speed-up events no longer call this
            // arena.
            InternetStatusManager.OnStatusChanged -= this.GameManagerOnOnConnectionChanges;
            InternetStatusManager.AfterSpeedUp -= this.InternetStatusManagerOnAfterSpeedUp;
            yield break;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Offline");
        }

        /// <summary>Создание бота.</summary>
        /// <param name="playerInfo">Данные, о игроке.</param>
        /// <param name="playerPosition">Позиция игрока.</param>
        /// <returns>Возвращение контроллера созданного бота.</returns>
        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            // Spawns at a random direction point around playerPosition.
            GameObject bot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Bots/StupidBotTail"), Network.Spawner.Current.GetRandomDirectionPointToSpawn(playerPosition), Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)));

            BotController botController = bot.GetComponent<BotController>();
            playerInfo.name = string.Empty;
            playerInfo.startLive = Time.time;
            playerInfo.number = this.currentNumber++;

            LocationSettings settings;
            // The helper picks a character for the team and returns the matching brain settings
            // through settings; it must still exist here, and OnDestroy clears it.
            playerInfo.characterId = this.characterCreatorHelper.GetCharacterId(playerInfo.team, out settings);
            
            botController.SetPlayerInfo(playerInfo);
            botController.SetBrain(settings);
            botController.Score = 0;

            this.scoreManager.AddPlayer(playerInfo);
            this.currentBot++;

            return botController;
        }

        public override void CalculateRespawn(BasePlayerInfo info, BaseEndGameStatistic endGameStatistic, Action<bool, bool> onRespawn, bool doInitialDelay)
        {
            if (endGameStatistic != null)
            {
                // Life time is zeroed before the base handles the statistics; null statistics pass
                // through untouched.
                endGameStatistic.liveTime = 0f;
            }

            base.CalculateRespawn(info, endGameStatistic, onRespawn, doInitialDelay);
        }

        public void OpenMain()
        {
            if (this.isMenuOpening)
            {
                return;
            }

            // The match stops and is not marked as ended before the menu scene loads.
            this.IsGameRun = false;
            this.IsGameEnd = false;
            this.isMenuOpening = true;
            // Loads build index 1 asynchronously and shows the loading panel in the meantime.
            SceneManager.LoadSceneAsync(1);
            LoadingPanel.Instance.Show(true);
        }

        /// <summary>Метод события при удалении класса.</summary>
        protected override void OnDestroy()
        {
            if (aiManager != null)
            {
                aiManager.Dispose();
            }

            this.characterCreatorHelper = null;
        }
    }
}
