/*
 * Resolves and caches the folder paths the game reads data from, such as root, data, per-platform
 * bundles, config and per-manifest folders, and lazily loads a GUI skin. Each path is built on
 * first read from the one above it (root → data → bundles/config → manifest folders) and is cached
 * until isPersistent changes. isPersistent chooses between a writable location and the location
 * the build ships with. Changing it empties every cached path and then calls the listeners
 * registered through ListenPath, so they can re-read paths that will now be rebuilt.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace CyneTra
{
    public class Resource
    {
        private static GUISkin m_skin;
        /// <summary>
        /// Multicast delegate run by the isPersistent setter after the path caches are reset.
        /// ListenPath appends to it, and nothing here removes listeners.
        /// </summary>
        public static Action m_pathListeners;
        public static GUISkin skin
        {
            get
            {
                if (m_skin == null)
                {
                    m_skin = Resources.Load<GUISkin>("Skin/Graph");
                }
                return m_skin;
            }
        }

        public static void ListenPath(Action listener)
        {
            if (m_pathListeners == null)
            {
                m_pathListeners = listener;
            }
            else
            {
                m_pathListeners += listener;
            }
        }


        /// <summary>
        /// Cache filled by GetManifestFolder with one entry per ManifestType. It is cleared
        /// together with the other folders when isPersistent changes.
        /// </summary>
        private static Dictionary<ManifestType, string> m_manifestFolders = new Dictionary<ManifestType, string>();

        private static bool m_isPersistent;
        public static bool isPersistent
        {
            // Only a real change does anything. Setting the current value again keeps the caches
            // and does not notify listeners.
            set
            {
                if (m_isPersistent != value)
                {
                    m_isPersistent = value;
                    // Empty strings make each getter below rebuild its path on next read under the
                    // new mode.
                    m_rootFolder = string.Empty;
                    m_dataFolder = string.Empty;
                    m_bundleFolder = string.Empty;
                    m_configFolder = string.Empty;
                    m_manifestFolders.Clear();

                    if (m_pathListeners != null)
                    {
                        m_pathListeners();
                    }
                }
            }
        }

        public static string GetManifestFolder(ManifestType manifestType)
        {
            string folder;
            if (m_manifestFolders.TryGetValue(manifestType, out folder) == false)
            {
                // Appends the enum name plus "s" to the bundle folder. For example,
                // ManifestType.role on a Windows player gives "<data>/Bundles/win/roles/".
                folder = string.Format("{0}{1}s/", bundleFolder, manifestType.ToString());
                m_manifestFolders.Add(manifestType, folder);
            }
            return folder;
        }

        private static string m_rootFolder = string.Empty;
        public static string rootFolder
        {
            get
            {
                // Recomputed while empty. On an unsupported mobile platform the error branch
                // leaves it empty, so each read logs the error again and returns "".
                if (string.IsNullOrEmpty(m_rootFolder))
                {
                    if (Application.isMobilePlatform)
                    {
                        if (m_isPersistent)
                        {
                            // Persistent mode on mobile uses the app's writable persistent data
                            // path.
                            m_rootFolder = Application.persistentDataPath + "/";
                        }
                        else
                        {
                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                m_rootFolder = Application.dataPath + "/Raw/";
                            }
                            else if (Application.platform == RuntimePlatform.Android)
                            {
                                // Android's shipped data lives inside the package, so the path is
                                // a jar:file URL pointing into its assets folder rather than a
                                // plain file path.
                                m_rootFolder = "jar:file://" + Application.dataPath + "!/assets/";
                            }
                            else
                            {
                                UT_Utility.Debugger.LogError("不支持当前平台,请提供支持");
                            }
                        }
                    }
                    else
                    {
                        if (m_isPersistent)
                        {
                            // On desktop, persistent mode uses the parent of the data folder with
                            // backslashes turned into forward slashes, so later string
                            // concatenation with "/" stays consistent.
                            m_rootFolder = Directory.GetParent(Application.dataPath).FullName.Replace('\\', '/') + "/";
                        }
                        else
                        {
                            // Non-persistent desktop reads from the streaming assets folder.
                            m_rootFolder = Application.streamingAssetsPath + "/";
                        }
                    }
                }
                return m_rootFolder;
            }
        }

        private static string m_dataFolder = string.Empty;
        public static string dataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(m_dataFolder))
                {
                    m_dataFolder = rootFolder + "data/";
                    // Folders are created only in persistent mode; in the shipped layout the path
                    // may not be a writable file-system folder (for example the Android jar URL).
                    if (!Directory.Exists(m_dataFolder) && m_isPersistent)
                    {
                        Directory.CreateDirectory(m_dataFolder);
                    }
                }
                return m_dataFolder;
            }
        }

        public static string bundleSuffix = ".assetbundle";
        private static string m_bundleFolder = string.Empty;
        public static string bundleFolder
        {
            get
            {
                if (string.IsNullOrEmpty(m_bundleFolder))
                {
                    // Example: persistent mode on a Windows player gives
                    // "<project>/data/Bundles/win/".
                    m_bundleFolder = string.Format("{0}Bundles/{1}/", dataFolder, platformName);
                    if (!Directory.Exists(m_bundleFolder) && m_isPersistent)
                    {
                        Directory.CreateDirectory(m_bundleFolder);
                    }
                }
                return m_bundleFolder;
            }
        }

        private static string m_configFolder = string.Empty;
        public static string configFolder
        {
            get
            {
                if (string.IsNullOrEmpty(m_configFolder))
                {
                    m_configFolder = dataFolder + "Config/";
                    if (!Directory.Exists(m_configFolder) && m_isPersistent)
                    {
                        Directory.CreateDirectory(m_configFolder);
                    }
                }
                return m_configFolder;
            }
        }

        /// <summary>
        /// Used in bundleFolder, so each platform reads its own bundle subfolder. Platforms not
        /// listed, including the editor, fall through to "unkown".
        /// </summary>
        public static string platformName
        {
            get
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return "ios";
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    return "android";
                }
                else if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    return "osx";
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return "win";
                }
                return "unkown";
            }
        }
    }
}
