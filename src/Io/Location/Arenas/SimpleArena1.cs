namespace Io.Location.Arenas
{
    using Player;
    using Player.Bot;
    using UnityEngine;

    /// <summary>
    /// Pro mode: classic rules, but the player and the bots also get the configured property sets.
    /// </summary>
    public sealed class SimpleArena1 : SimpleArena
    {
        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            BotController returnValue = base.CreateBot(playerInfo, playerPosition);
            // Properties are applied after the base creation so they replace whatever it set.
            returnValue.SetPlayerProperties(this.botProperties);
            return returnValue;
        }

        public override PlayerController CreatePlayer(BasePlayerInfo playerInfo)
        {
            PlayerController returnValue = base.CreatePlayer(playerInfo);
            returnValue.SetPlayerProperties(this.playerProp);
            return returnValue;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Pro");
        }
    }
}
