using UnityEngine;

namespace Velralin.Shared
{
    /// <summary>
    /// Shared trophy-item + ItemStand plumbing.
    /// </summary>
    internal static class TrophyItem
    {
        /// <summary>
        /// Hides any base-mesh visuals on the item prefab and stops its particle systems.
        /// </summary>
        public static void HideBaseVisuals(GameObject itemPrefab)
        {
            // includeInactive true also covers disabled children, so they stay hidden if activated
            // later.
            foreach (MeshRenderer renderer in itemPrefab.GetComponentsInChildren<MeshRenderer>(true))
            {
                renderer.enabled = false;
                MeshFilter mf = renderer.GetComponent<MeshFilter>();
                // Clearing the mesh as well keeps the object invisible even if something
                // re-enables the renderer.
                if (mf != null) mf.sharedMesh = null;
            }

            foreach (SkinnedMeshRenderer skinned in itemPrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                skinned.enabled = false;
                skinned.sharedMesh = null;
            }

            foreach (ParticleSystem ps in itemPrefab.GetComponentsInChildren<ParticleSystem>(true))
            {
                // StopEmittingAndClear, with children included, also removes particles that are
                // already alive.
                ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        /// <summary>
        /// Returns the prefab's "attach" transform, searching all children when it isn't a
        /// direct child, or null if not found.
        /// </summary>
        public static Transform FindAttach(GameObject itemPrefab)
        {
            // Transform.Find looks only at direct children; the fallback scans the whole
            // hierarchy, inactive objects and the root itself included, and returns the first
            // match.
            Transform attach = itemPrefab.transform.Find("attach");
            if (attach != null) return attach;
            foreach (Transform t in itemPrefab.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == "attach") return t;
            }
            return null;
        }

        /// <summary>
        /// Renames the "attachobj" child of an attach transform to "attachobj_unused".
        /// Harmless on transforms without an "attachobj" child.
        /// </summary>
        public static void ShowWholeAttachOnStands(Transform attach)
        {
            Transform attachObj = attach != null ? attach.Find("attachobj") : null;
            // Once renamed, a lookup of "attachobj" no longer finds this child, so repeat calls
            // change nothing.
            if (attachObj != null) attachObj.name = "attachobj_unused";
        }
    }
}
