/*
 * Chooses world positions for spawning and moving players on the current arena. The Inspector sets
 * two data sets: fixed SpawnPoint circles, and a grid of weighted DirectionPoint rectangles (rows
 * in points). Grid and spawn coordinates are arena-local and pass through
 * ArenaHelper.TransformPoint. Arena-edge checks compare absolute coordinates to CurrentArenaSize,
 * treating it as half-extents around the origin. The first instance becomes the static Current
 * that other code calls, and subclasses override spawning for other modes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;

namespace Io.Network
{
    public class Spawner : MonoBehaviour
    {
        [SerializeField]
        protected ArrayHelper[] points;

        [SerializeField]
        protected SpawnPoint[] spawns;

        /// <summary>
        /// Singleton set by the first Awake. Later instances remove only their own Spawner
        /// component, not the GameObject.
        /// </summary>
        public static Spawner Current { get; protected set; }
        /// <summary>
        /// Round-robin cursor into spawns, shared by every call to GetRandomSpawnPoint.
        /// </summary>
        private int realSpawner;
        private Camera mainCamera;

        protected virtual void Awake()
        {
            if (Current == null)
            {
                mainCamera = Camera.main;
                Current = this;
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Picks a point inside a spawn circle, by the cursor or at random. If it lands under 15
        /// units from the local player, the next circle in cursor order is tried once, without
        /// rechecking distance. The cursor then advances either way. Example: with 3 spawns and the
        /// cursor at 2, a point that is too close moves to spawn 0, and the cursor ends at 1.
        /// </summary>
        public virtual Vector2 GetRandomSpawnPoint(BasePlayerInfo playerInfo, bool random = false)
        {
            SpawnPoint point = spawns[random ? UnityEngine.Random.Range(0, spawns.Length) : realSpawner];
            Vector2 result = ArenaHelper.TransformPoint(point.center + UnityEngine.Random.insideUnitCircle * point.radius);
            if (BasePlayer.localPlayer != null && Vector2.Distance(BasePlayer.localPlayer.Position, result) < 15)
            {
                realSpawner++;
                if (realSpawner >= spawns.Length)
                {
                    realSpawner = 0;
                }
                point = spawns[realSpawner];
                result = ArenaHelper.TransformPoint(point.center + UnityEngine.Random.insideUnitCircle * point.radius);
            }
            realSpawner++;
            if (realSpawner >= spawns.Length)
            {
                realSpawner = 0;
            }
            return result;
        }

        public Vector2 GetRandomDirectionPoint(Vector2 currentPosition)
        {
            DirectionPoint point = GetNewPlayerPosition(currentPosition);
            // Samples uniformly inside the chosen rectangle, so size is the full width and height
            // and is halved for each side.
            return ArenaHelper.TransformPoint(point.center + new Vector2(UnityEngine.Random.Range(-1f, 1f) * (point.size.x / 2), UnityEngine.Random.Range(-1f, 1f) * (point.size.y / 2)));
        }

        public virtual Vector2 GetRandomDirectionPointToSpawn(Vector2 currentPosition)
        {
            DirectionPoint point = GetNewPlayerPositionToSpawn(currentPosition);
            return ArenaHelper.TransformPoint(point.center + new Vector2(UnityEngine.Random.Range(-1f, 1f) * (point.size.x / 2), UnityEngine.Random.Range(-1f, 1f) * (point.size.y / 2)));
        }

        /// <summary>
        /// The x component holds the camera's left edge minus 5 and the y component its right edge
        /// plus 5. Both are world x values marking a band to keep clear. A coin flip picks the left
        /// or right side of that band, and the other side is used when the edge reaches the arena
        /// bound.
        /// </summary>
        public Vector2 GetFarDirectionPoint()
        {
            Vector2 nonRecommendedArea = new Vector2(mainCamera.ViewportToWorldPoint(new Vector3(0, 0)).x - 5, mainCamera.ViewportToWorldPoint(new Vector3(1, 0)).x + 5);
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                if (Mathf.Abs(nonRecommendedArea.x) < ArenaHelper.currentArena.CurrentArenaSize.x)
                {
                    return new Vector2(UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.x, nonRecommendedArea.x), UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.x, ArenaHelper.currentArena.CurrentArenaSize.x));
                }
                return new Vector2(UnityEngine.Random.Range(nonRecommendedArea.y, ArenaHelper.currentArena.CurrentArenaSize.y), UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.y, ArenaHelper.currentArena.CurrentArenaSize.y));
            }
            else
            {
                if (Mathf.Abs(nonRecommendedArea.y) < ArenaHelper.currentArena.CurrentArenaSize.y)
                {
                    return new Vector2(UnityEngine.Random.Range(nonRecommendedArea.y, ArenaHelper.currentArena.CurrentArenaSize.y), UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.y, ArenaHelper.currentArena.CurrentArenaSize.y));
                }
                return new Vector2(UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.x, nonRecommendedArea.x), UnityEngine.Random.Range(-ArenaHelper.currentArena.CurrentArenaSize.x, ArenaHelper.currentArena.CurrentArenaSize.x));
            }
        }

        /// <summary>
        /// If a circle of radius height around from fits inside the arena, a random point on that
        /// circle is returned. Otherwise from is first pulled toward the centre by the overshoot on
        /// each axis. Example: with arena x of 20, from.x of 15 and height 10, outX is 5, so from.x
        /// becomes 10 and the result's x stays within 0..20.
        /// </summary>
        public Vector2 GetOnBorderOfCamera(Vector2 from, float height)
        {
            if (Mathf.Abs(from.y) + height < ArenaHelper.currentArena.CurrentArenaSize.y)
            {
                if (Mathf.Abs(from.x) + height < ArenaHelper.currentArena.CurrentArenaSize.x)
                {
                    return from + UnityEngine.Random.insideUnitCircle.normalized * height;
                }
            }
            float outX = Mathf.Max(0, Mathf.Abs(from.x) + height - ArenaHelper.currentArena.CurrentArenaSize.x);
            float outY = Mathf.Max(0, Mathf.Abs(from.y) + height - ArenaHelper.currentArena.CurrentArenaSize.y);
            from += new Vector2(outX * Mathf.Sign(-from.x), outY * Mathf.Sign(-from.y));
            return from + UnityEngine.Random.insideUnitCircle.normalized * height;
        }

        /// <summary>
        /// Only the first and last grid rows are checked, and only the first and last cell of each,
        /// giving the grid's corner cells. A corner counts as free when no player is inside it by
        /// IsPointInDirPoint. With no free corner, the camera-border fallback is used; with one,
        /// that corner is returned; otherwise the free corner farthest from from is returned.
        /// </summary>
        public Vector3 GetMaxEmptyPoint(Vector3 from, float ortSize)
        {
            List<DirectionPoint> acceptable = new List<DirectionPoint>();
            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0 || i == points.Length - 1)
                {
                    bool isFree = true;
                    for (int j = 0; j < BasePlayer.allPlayers.Count; j++)
                    {
                        isFree &= !IsPointInDirPoint(ref points[i].points[0], BasePlayer.allPlayers[j].Position);
                        if (!isFree)
                        {
                            break;
                        }
                    }
                    if (isFree)
                    {
                        acceptable.Add(points[i].points[0]);
                    }
                    isFree = true;
                    for (int j = 0; j < BasePlayer.allPlayers.Count; j++)
                    {
                        isFree &= !IsPointInDirPoint(ref points[i].points[points[i].points.Length - 1], BasePlayer.allPlayers[j].Position);
                        if (!isFree)
                        {
                            break;
                        }
                    }
                    if (isFree)
                    {
                        acceptable.Add(points[i].points[points[i].points.Length - 1]);
                    }
                }
            }
            if (acceptable.Count == 0)
            {
                return GetOnBorderOfCamera(from, ortSize);
            }
            else
            {
                if (acceptable.Count == 1)
                {
                    return ArenaHelper.TransformPoint(acceptable[0].center);
                }
                // Distances are never negative, so the first candidate always beats this start
                // value and found is always set.
                float curDist = -34f;
                int found = -1;
                for (int i = 0; i < acceptable.Count; i++)
                {
                    float newDist = Vector2.Distance(from, ArenaHelper.TransformPoint(acceptable[i].center));
                    if (newDist > curDist)
                    {
                        found = i;
                        curDist = newDist;
                    }
                }
                return ArenaHelper.TransformPoint(acceptable[found].center);
            }
        }

        /// <summary>
        /// A target counts as out only when an absolute coordinate exceeds the arena half-size, so
        /// a point exactly on the border is inside.
        /// </summary>
        public bool PointOutOfArena(Vector2 moveTarget, string name)
        {
            if (Mathf.Abs(moveTarget.x) > ArenaHelper.currentArena.CurrentArenaSize.x || Mathf.Abs(moveTarget.y) > ArenaHelper.currentArena.CurrentArenaSize.y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the grid cell whose transformed centre is nearest the player, gathers its
        /// neighbours within one row and column, and makes a weighted random pick by chance.
        /// Example: chances 1 and 3 give a total of 4, and a target of 2.5 passes cumulative 1 and
        /// stops at 4, picking the second cell.
        /// </summary>
        private DirectionPoint GetNewPlayerPosition(Vector2 playerPosition)
        {
            int ix = 0;
            int iy = 0;
            float range = float.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                for (int j = 0; j < points[i].points.Length; j++)
                {
                    float temprange = Vector2.Distance(playerPosition, ArenaHelper.TransformPoint(points[i].points[j].center));
                    if (temprange < range)
                    {
                        range = temprange;
                        ix = i;
                        iy = j;
                    }
                }
            }
            List<DirectionPoint> nearPoints = new List<DirectionPoint>();
            for (int i = ix - 1; i <= ix + 1; i++)
            {
                for (int j = iy - 1; j <= iy + 1; j++)
                {
                    // j is bounded by the row count rather than the row length.
                    if (i >= 0 && i < points.Length && j >= 0 && j < points.Length)
                    {
                        nearPoints.Add(points[i].points[j]);
                    }
                }
            }

            float allChances = 0;
            for (int i = 0; i < nearPoints.Count; i++)
            {
                allChances += nearPoints[i].chance;
            }
            float targetChance = UnityEngine.Random.Range(0f, allChances);
            float currentChance = 0;
            for (int i = 0; i < nearPoints.Count; i++)
            {
                currentChance += nearPoints[i].chance;
                if (targetChance <= currentChance)
                {
                    return nearPoints[i];
                }
            }
            // Reached only if the loop returns nothing, as happens when no neighbour cell was
            // gathered.
            throw new Exception("Pathfinding error");
        }

        /// <summary>
        /// Flattens the grid into a rows-by-rows array at index i + j*rows for a weighted pick over
        /// the whole grid. Unfilled slots stay default structs with chance 0, so they add nothing
        /// to the total.
        /// </summary>
        private DirectionPoint GetNewPlayerPositionToSpawn(Vector2 currentPosition)
        {
            DirectionPoint[] nearPoints = new DirectionPoint[points.Length * points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                for (int j = 0; j < points[i].points.Length; j++)
                {
                    if (i >= 0 && i < points.Length && j >= 0 && j < points.Length)
                    {
                        nearPoints[i + j * points.Length] = points[i].points[j];
                    }
                }
            }

            float allChances = 0;
            for (int i = 0; i < nearPoints.Length; i++)
            {
                allChances += nearPoints[i].chance;
            }
            float targetChance = UnityEngine.Random.Range(0f, allChances);
            float currentChance = 0;

            for (int i = 0; i < nearPoints.Length; i++)
            {
                currentChance += nearPoints[i].chance;
                if (targetChance <= currentChance)
                {
                    return nearPoints[i];
                }
            }
            throw new Exception("Pathfinding error");
        }

        private bool IsPointInDirPoint(ref DirectionPoint dirPoint, Vector2 point)
        {
            // A player counts as inside when within 70% of the cell width, scaled by the arena's
            // size percent. Example: width 10 at 0.5 gives radius 3.5.
            return Vector2.Distance(ArenaHelper.TransformPoint(dirPoint.center), point) < (dirPoint.size.x * 0.7f) * ArenaHelper.currentArena.CurrentArenaSizePercent.x;
        }

        [Serializable]
        protected struct ArrayHelper
        {
            [SerializeField]
            public DirectionPoint[] points;
        }

        [Serializable]
        public struct DirectionPoint
        {
            public Vector2 center;
            public Vector2 size;
            /// <summary>
            /// Relative weight in the weighted picks; cells with 0 are picked only at the exact
            /// lower edge of the range.
            /// </summary>
            public float chance;
        }

        [Serializable]
        public struct SpawnPoint
        {
            public float radius;
            public Vector2 center;
        }
    }
}
