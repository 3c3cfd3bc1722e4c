/*
 * Spawns players in king mode along the arena edges instead of at configured points. Both
 * overrides pick one of four sides at random and return a point in a 5-unit strip along it, spread
 * over the full length of that side. The coordinates are not passed through
 * ArenaHelper.TransformPoint, unlike the base class results.
 */
using System;
using Io.Helpers.SaveSystem.Data;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;
using UnityEngine;

namespace Io.Network
{
    public sealed class SpawnerKing : Spawner
    {
        public override Vector2 GetRandomSpawnPoint(BasePlayerInfo info, bool random = false)
        {
            float x = ArenaHelper.currentArena.CurrentArenaSize.x;
            float y = ArenaHelper.currentArena.CurrentArenaSize.y;
            // Cases 0 and 1 are the left and right strips, and 2 and the default are the top and
            // bottom ones. Example: with x of 20, case 0 gives x in -20..-15 and y anywhere in
            // -y..y.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    return new Vector2(UnityEngine.Random.Range(-x, -x + 5), UnityEngine.Random.Range(-y, y));
                case 1:
                    return new Vector2(UnityEngine.Random.Range(x, x - 5), UnityEngine.Random.Range(-y, y));
                case 2:
                    return new Vector2(UnityEngine.Random.Range(-x, x), UnityEngine.Random.Range(y, y - 5));
                default:
                    return new Vector2(UnityEngine.Random.Range(-x, x), UnityEngine.Random.Range(-y, -y + 5));
            }
        }

        /// <summary>
        /// Uses the same four-edge pick as GetRandomSpawnPoint, so spawn-direction targets also
        /// land in an edge strip.
        /// </summary>
        public override Vector2 GetRandomDirectionPointToSpawn(Vector2 currentPosition)
        {
            float x = ArenaHelper.currentArena.CurrentArenaSize.x;
            float y = ArenaHelper.currentArena.CurrentArenaSize.y;
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    return new Vector2(UnityEngine.Random.Range(-x, -x + 5), UnityEngine.Random.Range(-y, y));
                case 1:
                    return new Vector2(UnityEngine.Random.Range(x, x - 5), UnityEngine.Random.Range(-y, y));
                case 2:
                    return new Vector2(UnityEngine.Random.Range(-x, x), UnityEngine.Random.Range(y, y - 5));
                default:
                    return new Vector2(UnityEngine.Random.Range(-x, x), UnityEngine.Random.Range(-y, -y + 5));
            }
        }
    }
}
