/*
 * Classic arena variant reported as "Pro." After the base creates each bot or player, it applies
 * the arena's bot property set or player property set to that entrant.
 */
namespace Io.Location.Arenas
{
    using Player;
    using Player.Bot;
    using UnityEngine;

    public sealed class SimpleArena1 : SimpleArena
    {
        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            BotController bot = base.CreateBot(playerInfo, playerPosition);
            bot.SetPlayerProperties(this.botProperties);
            return bot;
        }

        public override PlayerController CreatePlayer(BasePlayerInfo playerInfo)
        {
            PlayerController player = base.CreatePlayer(playerInfo);
            player.SetPlayerProperties(this.playerProp);
            return player;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Pro");
        }
    }
}
