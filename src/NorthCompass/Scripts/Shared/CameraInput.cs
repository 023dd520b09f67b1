using UnityEngine;

namespace Velralin.Shared
{
    /// <summary>
    /// Mouse delta is tested by vector length but stick axes one at a time: a stick at (0.08, 0.08)
    /// has length about 0.113 yet does not count.
    /// </summary>
    internal static class CameraInput
    {
        /// <summary>Mouse-delta / stick magnitude above which input counts as
        /// camera motion rather than sensor noise.</summary>
        public const float Threshold = 0.1f;

        /// <summary>Skip the first N seconds of input checks — the keypress that
        /// started the action registers as motion otherwise.</summary>
        public const float GracePeriod = 0.1f;

        /// <summary>True if the player has moved the view — mouse delta or right stick
        /// above threshold. Used to cancel a reading when the player looks away.</summary>
        public static bool Moved()
            => ZInput.GetMouseDelta().magnitude > Threshold
               || Mathf.Abs(ZInput.GetJoyRightStickX()) > Threshold
               || Mathf.Abs(ZInput.GetJoyRightStickY()) > Threshold;
    }
}
