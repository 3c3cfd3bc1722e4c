/*
 * Classic arena variant reported as "Smash" that runs MinimazeBack to its end before the base
 * creates the entrants.
 */
namespace Io.Location.Arenas
{
    using Player;

    public class SmashArena : SimpleArena
    {
        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            if (BasePlayer.allPlayers.Count <= 0)
            {
                return null;
            }

            return BasePlayer.allPlayers[UnityEngine.Random.Range(0, BasePlayer.allPlayers.Count)].PlayerInfo;
        }

        protected override void CreateAllPlayer()
        {
            // The enumerator is drained in this frame without waiting on its yields.
            var baseCreate = this.MinimazeBack();
                while (baseCreate.MoveNext()) { } // Waity

            base.CreateAllPlayer();
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Smash");
        }
    }
}
