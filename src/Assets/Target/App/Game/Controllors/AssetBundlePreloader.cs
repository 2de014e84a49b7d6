/*
 * Preloads a fixed set of asset bundles, grouped by manifest type, through a throttled job queue.
 * The constructor fills the bundle table and sets Count. BeginLoad turns every listed bundle into
 * a queued job, and each Update call starts at most one job while fewer than ThreadCount are
 * running. A job either finds the bundle already held by AssetLoader or starts an async load. Both
 * routes end in onBundleResourceLoaded, which records the name, raises AssetBundleLoadedEvent and
 * frees a running slot. Until BeginLoad has been called, Update has nothing to run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Utility;
using Object = UnityEngine.Object;


namespace Assets.Target.App.Game.Controllors
{
    public class AssetBundlePreloader :Singleton<AssetBundlePreloader>
    {
        /// <summary>
        /// Bundle paths per manifest type. BeginLoad reads this table to build the job queue, and
        /// both init and addAssetBundle write into it.
        /// </summary>
        private Dictionary<ManifestType, List<string>> mAssetsBundles = new Dictionary<ManifestType, List<string>>();
        /// <summary>
        /// Names already reported as loaded, and LoadedCount is its size. A name is added at most
        /// once, so a repeated completion neither counts again nor raises the event.
        /// </summary>
        private List<string> mAssetsBundlesLoaded = new List<string>();
        /// <summary>
        /// Jobs started but not yet reported done. Update raises it after invoking a job and
        /// onBundleResourceLoaded lowers it. A job that finds its bundle already held reports
        /// during Invoke, so the count goes from 0 to -1 and back to 0, and no slot stays taken.
        /// </summary>
        protected int mRunningJob = 0;
        protected Dictionary<string, string> mContentDegistMap = new Dictionary<string, string>();

        /// <summary>
        /// Upper bound on jobs in flight; Update checks mRunningJob against it before dequeuing.
        /// </summary>
        protected int mThreadCount = 2;
        /// <summary>
        /// Pending load closures, filled by BeginLoad and taken one per Update call.
        /// </summary>
        protected Queue<System.Action> mLoadJobs = new Queue<System.Action>();
        protected float mPreloadStartTime;

        public delegate void AssetBundleLoadedEventHandler(AssetBundlePreloader preloader, ManifestType type, string bundleName);

        /// <summary>
        /// Raised once per distinct bundle name. This happens when the bundle was found already
        /// held, when its async load finished (even with a null bundle), or when loading threw.
        /// </summary>
        public AssetBundleLoadedEventHandler AssetBundleLoadedEvent { get; set; }

        /// <summary>
        /// Update reads this on every call, so a change applies from the next call.
        /// </summary>
        public int ThreadCount { get { return mThreadCount; } set { mThreadCount = value; } }

        /// <summary>
        /// Count is summed from the table after init because init adds its lists directly rather
        /// than through addAssetBundle, which would also raise Count.
        /// </summary>
        public AssetBundlePreloader()
        {
            Count = 0;
            init();

            foreach (var group in mAssetsBundles)
            {
                Count += group.Value.Count;
            }
        }

        /// <summary>
        /// Appends one name under its manifest type, creating the list on first use, and increments
        /// Count. Names are not checked for duplicates.
        /// </summary>
        protected void addAssetBundle(ManifestType manifestType, string bundleName)
        {
            List<String> bundleList = null;
            if (!mAssetsBundles.TryGetValue(manifestType, out bundleList))
            {
                bundleList = new List<String>();
                mAssetsBundles[manifestType] = bundleList;
            }
            bundleList.Add(bundleName);
            ++Count;
        }

        /// <summary>
        /// Registers the manifest type with AssetLoader, then walks its folder, recording and
        /// logging each path that Helper.ScanFolder reports through addAssetBundle.
        /// </summary>
        protected void scanManifestFolder(ManifestType manifestType)
        {
            AssetLoader.AddManifest(manifestType);
            var folder = Resource.GetManifestFolder(manifestType);
            // Matches paths containing .svn or .manifest; it is handed to Helper.ScanFolder as its
            // path predicate.
            Predicate<string> isAscii = (path) =>
            {
                return (path.Contains(".svn") || path.Contains(".manifest"));
            };
            Action<string, string, object[]> action = (rootFolder, path, args)=>
            {
                addAssetBundle(manifestType, path);
                Debugger.Log("<color=#00ff00>扫描到资源【{0}】</color>", path);
            };
            Helper.ScanFolder(folder, folder, isAscii, action);
        }

        /// <summary>
        /// Fills the table from disk by scanning the folder of every ManifestType value, instead of
        /// from fixed lists.
        /// </summary>
        protected void init1()
        {
            var values = Enum.GetValues(typeof(ManifestType));
            foreach (ManifestType type in values)
            {
                scanManifestFolder(type);
            }
        }

        /// <summary>
        /// Fixed preload list, one list per manifest type, 110 names in all. Each group goes in
        /// with Dictionary.Add, so running this twice on one instance throws on the repeated key.
        /// </summary>
        protected void init()
        {
             var effectAssetList = new List<string>();   
            effectAssetList.Add("model/materials/mesh/materials.assetbundle");
            effectAssetList.Add("model/materials/shaders/cubemaps.assetbundle");
            effectAssetList.Add("model/materials/textures.assetbundle");
            effectAssetList.Add("prefab/common/luoxiashuihuo.assetbundle");
            effectAssetList.Add("prefab/common/pow_full_move.assetbundle");
            effectAssetList.Add("prefab/common/pow_full_stand.assetbundle");
            effectAssetList.Add("prefab/man/born.assetbundle");
            effectAssetList.Add("prefab/man/buff_fire.assetbundle");
            effectAssetList.Add("prefab/man/death.assetbundle");
            effectAssetList.Add("prefab/man/hurt.assetbundle");
            effectAssetList.Add("prefab/man/normal_fire.assetbundle");
            effectAssetList.Add("prefab/man/sneak.assetbundle");
            effectAssetList.Add("prefab/man/trick.assetbundle");
            effectAssetList.Add("prefab/woman/born.assetbundle");
            effectAssetList.Add("prefab/woman/death.assetbundle");
            effectAssetList.Add("prefab/woman/hurt.assetbundle");
            effectAssetList.Add("prefab/woman/move_and_fire_back.assetbundle");
            effectAssetList.Add("prefab/woman/move_and_fire_forward.assetbundle");
            effectAssetList.Add("prefab/woman/move_and_fire_left.assetbundle");
            effectAssetList.Add("prefab/woman/move_and_fire_right.assetbundle");
            effectAssetList.Add("prefab/woman/sneak.assetbundle");
            effectAssetList.Add("prefab/woman/stand_and_fire.assetbundle");
            effectAssetList.Add("prefab/woman/trick.assetbundle");
            mAssetsBundles.Add(ManifestType.effect, effectAssetList);

            var resourceAssets = new List<string>();
            resourceAssets.Add("icons.assetbundle");
            mAssetsBundles.Add(ManifestType.resource, resourceAssets);

           

            var roleAssetList = new List<string>();
            roleAssetList.Add("model/bullet/materials/cubemaps.assetbundle");
            roleAssetList.Add("model/bullet/materials/shader.assetbundle");
            roleAssetList.Add("model/bullet/mesh/materials.assetbundle");
            roleAssetList.Add("model/bullet/textures.assetbundle");
            roleAssetList.Add("model/common.assetbundle");
            roleAssetList.Add("model/role/man/materials.assetbundle");
            roleAssetList.Add("model/role/woman/materials.assetbundle");
            roleAssetList.Add("model/shaders.assetbundle");
            roleAssetList.Add("model/weapon/brush/materials.assetbundle");
            roleAssetList.Add("model/weapon/ejector/materials.assetbundle");
            roleAssetList.Add("model/weapon/lipstick/materials.assetbundle");
            roleAssetList.Add("music/battle_bgm.assetbundle");
            roleAssetList.Add("music/born_1.assetbundle");
            roleAssetList.Add("music/death_1.assetbundle");
            roleAssetList.Add("music/girl_move_1.assetbundle");
            roleAssetList.Add("music/girl_move_2.assetbundle");
            roleAssetList.Add("music/girl_trick_1.assetbundle");
            roleAssetList.Add("music/girl_trick_2.assetbundle");
            roleAssetList.Add("music/lip_attack_1.assetbundle");
            roleAssetList.Add("music/lip_attack_2.assetbundle");
            roleAssetList.Add("music/lose.assetbundle");
            roleAssetList.Add("music/main_bgm.assetbundle");
            roleAssetList.Add("music/man_move.assetbundle");
            roleAssetList.Add("music/man_trick.assetbundle");
            roleAssetList.Add("music/teethgun_attack.assetbundle");
            roleAssetList.Add("music/win.assetbundle");
            roleAssetList.Add("prefab/bullet/bullet_1.assetbundle");
            roleAssetList.Add("prefab/bullet/bullet_2.assetbundle");
            roleAssetList.Add("prefab/common/circle.assetbundle");
            roleAssetList.Add("prefab/common/rolebooth.assetbundle");
            roleAssetList.Add("prefab/role/man/bone.assetbundle");
            roleAssetList.Add("prefab/role/man/skin.assetbundle");
            roleAssetList.Add("prefab/role/woman/bone.assetbundle");
            roleAssetList.Add("prefab/role/woman/skin.assetbundle");
            roleAssetList.Add("prefab/weapon/brush.assetbundle");
            roleAssetList.Add("prefab/weapon/ejector.assetbundle");
            roleAssetList.Add("prefab/weapon/lipstick.assetbundle");
            mAssetsBundles.Add(ManifestType.role, roleAssetList);

            var sceneAssetList = new List<string>();
            sceneAssetList.Add("camera.assetbundle");
            sceneAssetList.Add("model/map/cubemaps/materials.assetbundle");
            sceneAssetList.Add("model/map/effects/light/changjingdeng.assetbundle");
            sceneAssetList.Add("model/map/effects/light/materials.assetbundle");
            sceneAssetList.Add("model/map/effects/television/dadianziping.assetbundle");
            sceneAssetList.Add("model/map/materials/skybox.assetbundle");
            sceneAssetList.Add("model/map/shaders.assetbundle");
            sceneAssetList.Add("model/other/man/materials.assetbundle");
            sceneAssetList.Add("prefab/common/battlemapcamera.assetbundle");
            sceneAssetList.Add("prefab/common/battleresultcamera.assetbundle");
            sceneAssetList.Add("prefab/common/light.assetbundle");
            sceneAssetList.Add("prefab/common/maincamera.assetbundle");
            sceneAssetList.Add("prefab/scenes/map/map_001.assetbundle");
            sceneAssetList.Add("texture/brush.assetbundle");
            mAssetsBundles.Add(ManifestType.scene, sceneAssetList);

            var windowAssetList = new List<string>();
            windowAssetList.Add("fonts.assetbundle");
            windowAssetList.Add("prefab/common/hudbar.assetbundle");
            windowAssetList.Add("prefab/common/joystick.assetbundle");
            windowAssetList.Add("prefab/common/messageboxwindow.assetbundle");
            windowAssetList.Add("prefab/common/playerheadlineleft.assetbundle");
            windowAssetList.Add("prefab/common/playerheadlineright.assetbundle");
            windowAssetList.Add("prefab/common/uiwindow.assetbundle");
            windowAssetList.Add("prefab/windows/alertwindow.assetbundle");
            windowAssetList.Add("prefab/windows/batllepreparewindow.assetbundle");
            windowAssetList.Add("prefab/windows/battlemapwindow.assetbundle");
            windowAssetList.Add("prefab/windows/battlestartcountdownwindow.assetbundle");
            windowAssetList.Add("prefab/windows/deathviewwindow.assetbundle");
            windowAssetList.Add("prefab/windows/hurtstatewindow.assetbundle");
            windowAssetList.Add("prefab/windows/ingamesyncwindow.assetbundle");
            windowAssetList.Add("prefab/windows/ingameuiwindow.assetbundle");
            windowAssetList.Add("prefab/windows/loadingwindow.assetbundle");
            windowAssetList.Add("prefab/windows/loginwindow.assetbundle");
            windowAssetList.Add("prefab/windows/mainwindow.assetbundle");
            windowAssetList.Add("prefab/windows/matchwindow.assetbundle");
            windowAssetList.Add("prefab/windows/overwindow.assetbundle");
            windowAssetList.Add("prefab/windows/selectrolewindow.assetbundle");
            windowAssetList.Add("prefab/windows/updatewindow.assetbundle");
            windowAssetList.Add("prefab/windows/userloginwindow.assetbundle");
            windowAssetList.Add("prefab/windows/window.assetbundle");
            windowAssetList.Add("shaders.assetbundle");
            windowAssetList.Add("texture/battle.assetbundle");
            windowAssetList.Add("texture/battlemap.assetbundle");
            windowAssetList.Add("texture/common.assetbundle");
            windowAssetList.Add("texture/deathview.assetbundle");
            windowAssetList.Add("texture/hud.assetbundle");
            windowAssetList.Add("texture/joystick.assetbundle");
            windowAssetList.Add("texture/loading.assetbundle");
            windowAssetList.Add("texture/over.assetbundle");
            windowAssetList.Add("texture/selectrole.assetbundle");
            windowAssetList.Add("texture/skill/trigger.assetbundle");
            mAssetsBundles.Add(ManifestType.window, windowAssetList);
        }

        /// <summary>
        /// Total bundles to load. The constructor sets it from the table, and BeginLoad resets it
        /// to the number of jobs queued.
        /// </summary>
        public int Count { get; protected set; }
        /// <summary>
        /// Compared with Count this gives progress, e.g. 55 of 110 is half done.
        /// </summary>
        public int LoadedCount { get { return mAssetsBundlesLoaded.Count; } }

        /// <summary>
        /// Rebuilds the job queue from the table and returns the number of jobs. Each closure
        /// captures its own type and bundleName locals, so every job loads its own bundle. The
        /// loaded-name list is not cleared, so names already recorded are not reported again.
        /// </summary>
        public int BeginLoad()
        {
            mLoadJobs.Clear();
            mPreloadStartTime = Time.time;

            foreach (var group in mAssetsBundles)
            {
                var type = group.Key;
                foreach (var bundleName in group.Value)
                {
                    System.Action job = () =>
                    {
                        loadAssetBundleByName(type, bundleName);
                    };
                    mLoadJobs.Enqueue(job);
                }
            }
            Count = mLoadJobs.Count;
            // Starting from zero lets Update start up to ThreadCount jobs over the following
            // calls.
            mRunningJob = 0;
            return Count;
        }

        /// <summary>
        /// Each call starts at most one job, and only while fewer than mThreadCount are in flight.
        /// With ThreadCount 2 and two async loads pending, further calls do nothing until a
        /// completion lowers mRunningJob.
        /// </summary>
        public void Update()
        {
            if (mLoadJobs.Count <= 0) return;
            if (mRunningJob < mThreadCount)
            {
                var job = mLoadJobs.Dequeue();
                job.Invoke();
                ++mRunningJob;
            }
        }

        /// <summary>
        /// Callback for AssetLoader.LoadBundleAsync. param carries the extra arguments given there:
        /// the type at index 0 and the name at index 1. LoadAllAssets loads every asset in the
        /// bundle now and its result is discarded. A null bundle is still reported, so its slot is
        /// freed.
        /// </summary>
        protected void onBundleResourceAsyncLoadedComplete(AssetBundle assetBundle, object[] param)
        {
            if (null != assetBundle)
            {
                assetBundle.LoadAllAssets();
            }
            var bundleName = param[1] as string;
            onBundleResourceLoaded((ManifestType)param[0], bundleName);
        }

        /// <summary>
        /// Records a bundle the first time its name is reported, then raises the event and frees
        /// one running slot. Later reports of the same name are ignored entirely.
        /// </summary>
        protected void onBundleResourceLoaded(ManifestType type, string bundbleName)
        {
            if (!mAssetsBundlesLoaded.Contains(bundbleName))
            {
                mAssetsBundlesLoaded.Add(bundbleName);
                if (AssetBundleLoadedEvent != null) AssetBundleLoadedEvent(this, type, bundbleName);
                --mRunningJob;
            }
        }

        /// <summary>
        /// Checks whether the bundle is held under its own manifest type or, failing that, under
        /// ManifestType.resource. This is the same lookup order loadAssetBundleByName uses.
        /// </summary>
        protected bool getAssetBundle(ManifestType type, string bundbleName)
        {
            var assetBundle = AssetLoader.FindAssetBundle(type, bundbleName);
            if (null == assetBundle)
            {
                assetBundle = AssetLoader.FindAssetBundle(ManifestType.resource, bundbleName);
            }
            return (null != assetBundle);
        }

        /// <summary>
        /// Runs one job. If AssetLoader already holds the bundle under its type or under resource,
        /// it is reported at once; otherwise an async load starts and its callback reports it
        /// later. Returns true once the work has started, not when loading ends.
        /// </summary>
        protected bool loadAssetBundleByName(ManifestType type, string bundbleName)
        {

            try
            {
                var assetBundle = AssetLoader.FindAssetBundle(type, bundbleName);
                if (null == assetBundle)
                {
                    assetBundle = AssetLoader.FindAssetBundle(ManifestType.resource, bundbleName);
                }
                if (null == assetBundle)
                {
                    // The type and name passed after the callback come back as param[0] and
                    // param[1] in onBundleResourceAsyncLoadedComplete.
                    AssetLoader.LoadBundleAsync(type, bundbleName, onBundleResourceAsyncLoadedComplete, type, bundbleName);
                }
                else
                {
                    onBundleResourceLoaded(type, bundbleName);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A thrown load is logged and returns false; the bundle is still reported as
                // finished so its slot in mRunningJob is released.
                Debugger.LogException(ex);
                onBundleResourceLoaded(type, bundbleName);
            }
            return false;
        }
    }
}
