using System.Collections;
using UnityEngine;

namespace Velralin.Shared
{
    /// <summary>
    /// "Steady the instrument, then read it" — a message, a real duration, and an interruption
    /// that cancels cleanly.
    /// </summary>
    internal static class SteadyRead
    {
        /// <summary>
        /// Shows <paramref name="startMessage"/>, waits <paramref name="seconds"/>, then runs
        /// <paramref name="onDone"/>. When the player leaves the world or dies,
        /// <paramref name="onCancel"/> runs instead; when the player moves the view (after a grace
        /// that covers the keypress), <paramref name="cancelMessage"/> is shown and
        /// <paramref name="onCancel"/> runs. The caller sets its own busy gate before starting and
        /// clears it from both handlers.
        /// The keypress that starts the wait registers as camera motion, so the first
        /// <see cref="CameraInput.GracePeriod"/> seconds are exempt — without this the wait aborts
        /// the instant it begins.
        /// </summary>
        public static IEnumerator Run(Player player, float seconds, string startMessage, string cancelMessage, System.Action onDone, System.Action onCancel = null)
        {
            // Shown before the loop, so it appears even when seconds is zero or less and the loop
            // never runs.
            player.Message(MessageHud.MessageType.Center, startMessage);
            float elapsed = 0f;
            // Time.deltaTime is scaled by Time.timeScale, so the wait follows game time.
            while (elapsed < seconds)
            {
                // Player destroyed, replaced or dead: cancel through the caller's handler so it
                // always clears its own gate.
                if (player == null || player != Player.m_localPlayer || player.IsDead())
                {
                    // This path shows no message; only the caller's handler runs.
                    onCancel?.Invoke();
                    yield break;
                }
                // The strict comparison uses elapsed from before this frame, so on the first frame
                // (elapsed 0) motion is never checked.
                if (elapsed > CameraInput.GracePeriod && CameraInput.Moved())
                {
                    player.Message(MessageHud.MessageType.Center, cancelMessage);
                    onCancel?.Invoke();
                    yield break;
                }
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Checked again because the player can be destroyed or replaced during the last
            // yielded frame.
            if (player == null || player != Player.m_localPlayer)
            {
                onCancel?.Invoke();
                yield break;
            }
            onDone?.Invoke();
        }
    }
}
