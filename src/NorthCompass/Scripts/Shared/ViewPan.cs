/*
 * A coroutine that turns the player's look direction toward a horizontal target over Duration
 * seconds with a quadratic ease-out. Through done it reports true when the turn completes and
 * false when it is cut off.
 */
using System.Collections;
using UnityEngine;

namespace Velralin.Shared
{
    /// <summary>
    /// Smooth player-view pan toward a direction.
    /// </summary>
    internal static class ViewPan
    {
        /// <summary>Seconds to swing the view from the current direction to the target.</summary>
        public const float Duration = 1.8f;

        /// <summary>
        /// Eased (ease-out) swing of the player view to <paramref name="targetDirection"/>
        /// (horizontal), then <paramref name="done"/>(finished).
        /// </summary>
        public static IEnumerator Run(Player player, Vector3 targetDirection, bool cancelOnCameraInput, System.Action<bool> done)
        {
            targetDirection.y = 0f;
            Vector3 startDirection = player.GetLookDir();
            startDirection.y = 0f;
            // A near-zero horizontal vector has no usable heading for LookRotation, so such a pan
            // counts as finished at once.
            if (targetDirection.sqrMagnitude < 0.0001f || startDirection.sqrMagnitude < 0.0001f)
            {
                done?.Invoke(true);
                yield break;
            }

            // Both vectors are flattened first, so only yaw is interpolated.
            Quaternion startYaw = Quaternion.LookRotation(startDirection.normalized);
            Quaternion targetYaw = Quaternion.LookRotation(targetDirection.normalized);
            float elapsed = 0f;
            while (elapsed < Duration)
            {
                // Checked every frame, so a destroyed, replaced or dead player ends the pan with
                // false.
                if (player == null || player != Player.m_localPlayer || player.IsDead())
                {
                    done?.Invoke(false);
                    yield break;
                }
                if (cancelOnCameraInput && elapsed > CameraInput.GracePeriod && CameraInput.Moved())
                {
                    done?.Invoke(false);
                    yield break;
                }

                elapsed += Time.deltaTime;
                // The clamp holds p at 1 on the frame where elapsed overshoots Duration.
                float p = Mathf.Clamp01(elapsed / Duration);
                // For example, at p = 0.5 eased is 1 - 0.25 = 0.75, so three quarters of the turn
                // is done at half time.
                float eased = 1f - Mathf.Pow(1f - p, 2f);
                player.SetLookDir(Quaternion.Slerp(startYaw, targetYaw, eased) * Vector3.forward, 0f);
                yield return null;
            }
            player.SetLookDir(targetYaw * Vector3.forward, 0f);
            done?.Invoke(true);
        }
    }
}
