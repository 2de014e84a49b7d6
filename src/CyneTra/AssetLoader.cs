/*
 * Caches asset bundles by manifest type and loads assets from them, either at once or through a
 * deferred queue. LoadBundle is the only place that reads a bundle from disk, and both the
 * immediate and deferred paths go through it. A bundle is therefore read once and reused until
 * Clear unloads everything. The async methods only wrap the work in a closure, and nothing loads
 * until Resolve runs it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyneTra
{
    /// <summary>
    /// Loads bundles from Resource.GetManifestFolder(type) + bundle path and keeps them per manifest.
    /// Async requests wait in a queue that Resolve (once per FixedUpdate) works off; each callback
    /// fires once, with null when the bundle or asset is missing.
    /// </summary>
    public static class AssetLoader
    {
        private static Dictionary<ManifestType, Dictionary<string, AssetBundle>> m_manifests = new Dictionary<ManifestType, Dictionary<string, AssetBundle>>();
        private static Queue<Action> m_requests = new Queue<Action>();

        public static void Init(MonoBehaviour app)
        {
            Clear();
        }

        /// <summary>
        /// Calling this more than once is harmless, and an existing bundle table is kept.
        /// </summary>
        public static void AddManifest(ManifestType manifestType)
        {
            if (!m_manifests.ContainsKey(manifestType))
            {
                m_manifests.Add(manifestType, new Dictionary<string, AssetBundle>());
            }
        }

        /// <summary>
        /// Looks only in the cache and never loads, so it gives null for a bundle that has not been
        /// loaded yet.
        /// </summary>
        public static AssetBundle FindAssetBundle(ManifestType manifestType, string bundleName)
        {
            Dictionary<string, AssetBundle> bundles;
            AssetBundle bundle = null;
            if (m_manifests.TryGetValue(manifestType, out bundles))
            {
                bundles.TryGetValue(bundleName, out bundle);
            }
            return bundle;
        }

        private static AssetBundle LoadBundle(ManifestType manifestType, string bundleName)
        {
            AssetBundle bundle = FindAssetBundle(manifestType, bundleName);
            // A failed load is not cached, so the next request tries the file again.
            if (bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(Resource.GetManifestFolder(manifestType) + bundleName);
                if (bundle != null)
                {
                    // Makes sure the inner table exists before the bundle is stored in it.
                    AddManifest(manifestType);
                    m_manifests[manifestType][bundleName] = bundle;
                }
            }
            return bundle;
        }

        public static void LoadBundleAsync(ManifestType manifestType, string bundleName, Action<AssetBundle, object[]> cbComplete, params object[] args)
        {
            // The load runs later, inside Resolve, and args come back to the callback unchanged.
            m_requests.Enqueue(() => cbComplete(LoadBundle(manifestType, bundleName), args));
        }

        public static T LoadAsset<T>(ManifestType manifestType, string bundleName, string assetName) where T : UnityEngine.Object
        {
            AssetBundle bundle = LoadBundle(manifestType, bundleName);
            return bundle == null ? null : bundle.LoadAsset<T>(assetName);
        }

        public static void LoadAssetAsync<T>(ManifestType manifestType, string bundleName, string assetName, Action<T, object[]> cbComplete, params object[] args) where T : UnityEngine.Object
        {
            m_requests.Enqueue(() => cbComplete(LoadAsset<T>(manifestType, bundleName, assetName), args));
        }

        /// <summary>
        /// Runs the requests queued before this call; those queued by their callbacks wait for the next one.
        /// </summary>
        public static void Resolve()
        {
            for (int count = m_requests.Count; count > 0; --count)
            {
                // If a callback throws, the loop stops; the requests after it stay queued for the
                // next Resolve.
                m_requests.Dequeue()();
            }
        }

        public static void Clear()
        {
            // Requests still queued are dropped, so their callbacks never run.
            m_requests.Clear();
            foreach (Dictionary<string, AssetBundle> bundles in m_manifests.Values)
            {
                foreach (AssetBundle bundle in bundles.Values)
                {
                    // Passing true also destroys every asset already loaded from the bundle.
                    bundle.Unload(true);
                }
            }
            m_manifests.Clear();
        }
    }
}
