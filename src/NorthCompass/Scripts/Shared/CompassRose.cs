/*
 * Maps a horizontal direction to one of eight compass names by its clockwise angle from +Z.
 */
using UnityEngine;

namespace Velralin.Shared
{
    internal static class CompassRose
    {
        public static readonly string[] Directions =
            { "North", "NorthEast", "East", "SouthEast", "South", "SouthWest", "West", "NorthWest" };

        public static string Label(Vector3 direction)
        {
            float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;     // +X is east
            if (angle < 0f) angle += 360f;
            // Each sector spans 45°; for example, 350° gives 7.78, which rounds to 8 and wraps to
            // 0, North.
            int sector = Mathf.RoundToInt(angle / (360f / Directions.Length)) % Directions.Length;
            return Directions[sector];
        }
    }
}
