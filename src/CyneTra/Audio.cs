/*
 * Builds a sound for an agent from a DAudio record: it resolves the bundle path from the DAsset
 * table, adds a new AudioSource to the owner's object, loads the clip and copies the playback
 * settings onto it.
 */
using UnityEngine;
using UT_Data;
using UT_Utility;

namespace CyneTra
{
    /// <summary>
    /// One sound of an agent: an AudioSource on the owner's object playing the clip of DAudio.asset.
    /// </summary>
    public class Audio
    {
        public int id;
        private AudioSource m_source;

        public float length
        {
            get { return m_source.clip.length; }
        }

        public static Audio Create(Agent owner, ManifestType manifestType, DAudio data)
        {
            string bundleName = UT_Config.Data.Find<DAsset>(data.asset).path;
            // The suffix is added only when it appears nowhere in the path.
            if (bundleName.LastIndexOf(Resource.bundleSuffix) == -1)
            {
                bundleName += Resource.bundleSuffix;
            }
            Audio audio = new Audio();
            audio.id = data.id;
            audio.m_source = owner.gameObject.AddComponent<AudioSource>();
            // The clip is null when the bundle or asset fails to load, and length then throws.
            audio.m_source.clip = AssetLoader.LoadAsset<AudioClip>(manifestType, bundleName, Helper.GetAssetNameFromBundleName(bundleName));
            audio.m_source.loop = data.loop;
            audio.m_source.spatialBlend = data.spatialBlend;
            audio.m_source.volume = data.volume;
            audio.m_source.minDistance = data.minDistance;
            audio.m_source.maxDistance = data.maxDistance;
            return audio;
        }

        public void Play()
        {
            m_source.Play();
        }

        public void Destroy()
        {
            // Removes only the AudioSource component and not the owner's object; Play and length
            // cannot be used afterwards.
            Object.Destroy(m_source);
            m_source = null;
        }
    }
}
