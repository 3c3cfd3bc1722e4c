/*
 * Sets up a one-on-one match between the local player and a single bot described by level
 * arguments. LoadSettings reads the settings, the bot's name and both character ids from
 * GameManager before any entrant exists. CreateAllPlayer then forces botCount to 1 and lets the
 * base create the entrants through the CreatePlayer and CreateBot overrides here. Those overrides
 * spawn prefabs at spawner points, register the entrants with the score manager and apply property
 * sets. No random enemy is ever offered.
 */
namespace Io.Location.Arenas
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Helpers;
    using Network;
    using Player;
    using Player.Bot;
    using Respawns;
    using Scores;
    using UnityEngine;

    public sealed class DuelArena : AbstractArena<DuelRespawnManager, DuelScoreManager, AI.BaseAiSettingsController>
    {
        /// <summary>
        /// Filled by LoadSettings and read when the entrants are created.
        /// </summary>
        private string playerId;
        private string botId;
        private string botName;

        protected override void CreateAllPlayer()
        {
            // The MinimazeBack enumerator runs to its end in this frame; nothing it yields is
            // waited on.
            var enumerator = MinimazeBack();
            while (enumerator.MoveNext())
            {
                // wait
            }

            // Set just before the base call so that the base creates exactly one bot.
            this.botCount = 1;
            base.CreateAllPlayer();
        }

        protected override bool LoadSettings()
        {
            // Pulls arguments until GetArgument returns no value; keys not handled below are
            // skipped.
            for (var pair = GameManager.Instance.GetArgument(true); pair.HasValue; pair = GameManager.Instance.GetArgument(true))
            {
                if (pair.Value.Key == GameManager.LevelArguments.SettingsNumber)
                {
                    this.Settings = (LocationSettings)pair.Value.Value;
                }
                else if (pair.Value.Key == GameManager.LevelArguments.DuelEnemieName)
                {
                    this.botName = pair.Value.Value.ToString();
                }
                else if (pair.Value.Key == GameManager.LevelArguments.DuelEnemieFish)
                {
                    // The argument is an internal id string, mapped here to that character's id.
                    this.botId = CharacterDatabase.Database.internalIdToChar[pair.Value.Value.ToString()].id;
                }
                else if (pair.Value.Key == GameManager.LevelArguments.DuelSelfFish)
                {
                    this.playerId = CharacterDatabase.Database.internalIdToChar[pair.Value.Value.ToString()].id;
                }
            }
            // Without a SettingsNumber argument, the first simple-arena settings are used.
            if (this.Settings == null)
            {
                this.Settings = ArenasSettings.Current.simpleArenas[0];
            }

            return true;
        }

        /// <summary>Создание бота.</summary>
        /// <param name="playerInfo">Данные, о игроке.</param>
        /// <param name="playerPosition">Позиция игрока.</param>
        /// <returns>Возвращение контроллера созданного бота.</returns>
        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            // Spawns at a bot spawn point (flag false) with a random whole-degree rotation from 0
            // to 359.
            GameObject bot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Bots/PlayerBotTail"), Spawner.Current.GetRandomSpawnPoint(playerInfo, false), Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)));

            BotController botController = bot.GetComponent<BotController>();
            playerInfo.startLive = UnityEngine.Time.time;
            playerInfo.name = this.botName;
            // Set when the name holds an Arabic letter or any letter of the Unicode "other letter"
            // category; Regex.Match throws if botName was never set.
            playerInfo.isIero = Regex.Match(playerInfo.name, @"\p{IsArabic}").Success || Regex.Match(playerInfo.name, @"\p{Lo}").Success; // looks better from right to left
            // The bot takes the current number, and the counter moves on.
            playerInfo.number = this.currentNumber++;
            playerInfo.characterId = this.botId;
            botController.SetPlayerInfo(playerInfo);
            // The bot's brain is the arena settings themselves.
            botController.SetBrain(this.Settings);
            botController.Score = 0;

            this.scoreManager.AddPlayer(playerInfo);
            this.currentBot++;

            botController.SetPlayerProperties(this.botProperties);
            return botController;
        }

        /// <summary>Создание игрока.</summary>
        /// <param name="playerInfo">Информация об игроке.</param>
        /// <returns>Контроллер игрока.</returns>
        public override PlayerController CreatePlayer(BasePlayerInfo playerInfo)
        {
            GameObject localPlayer = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Players/PlayerTail"), Spawner.Current.GetRandomSpawnPoint(playerInfo, true), Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)));

            PlayerController playerController = localPlayer.GetComponent<PlayerController>();
            playerController.SetLocalPlayer();

            // Used when no name has been saved under "PlayerName".
            string playerName = "Pixel SwordFish";
            if (PlayerPrefs.HasKey("PlayerName"))
            {
                playerName = PlayerPrefs.GetString("PlayerName");
            }

            playerInfo.characterId = this.playerId;
            playerInfo.name = playerName;
            playerInfo.startLive = UnityEngine.Time.time;
            playerController.SetPlayerInfo(playerInfo);
            this.scoreManager.AddPlayer(playerInfo);

            // The analytics screen is reported as the player is created.
            this.SetScene();

            playerController.SetPlayerProperties(this.playerProp);
            return playerController;
        }

        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            // Always null in a duel.
            return null;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Duel");
        }
    }
}
