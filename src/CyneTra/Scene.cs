/*
 * A game scene handled as an Agent. Its config entry, found by id, gives the asset path, the agent
 * name and a grid id. CreateAsync reuses a scene already registered under the config name, and
 * otherwise loads it asynchronously. When loading finishes, the grid's map is made current before
 * the base completion runs. Destroying the scene destroys that map too.
 */
using System;
using UT_Data;

namespace CyneTra
{
    public sealed class Scene : Agent
    {
        private DScene m_meta;

        public int id
        {
            get
            {
                // Reports 0 until LoadScene has found a config entry.
                if (m_meta != null)
                {
                    return m_meta.id;
                }
                return 0;
            }
        }


        /// <summary>
        /// If the scene already exists the callback runs immediately. Otherwise it runs only after
        /// the load, and never if the id has no config.
        /// </summary>
        public static void CreateAsync(int id, Action<Scene, object[]> call = null, params object[] args)
        {
            Scene scene = Find(id);
            if (scene == null)
            {
                scene = new Scene();
                scene.LoadScene(id, call, args);
            }
            else if (call != null)
            {
                call(scene, args);
            }
        }

        private void LoadScene(int id, Action<Scene, object[]> call = null, params object[] args)
        {
            m_meta = UT_Config.Data.Find<DScene>(id);
            if (m_meta != null)
            {
                // Where Role passes the asset's cache capacity and delay time, a scene passes the
                // fixed values 2 and 3. The agent name is the config name, which Find looks up.
                LoadAgentAsync<Scene>(ManifestType.scene, m_meta.path, m_meta.name, scenes.gameObject, true, 2, 3, call, args);
            }
        }

        public static Scene Find(int id)
        {
            var meta = UT_Config.Data.Find<DScene>(id);
            if (meta == null)
            {
                return null;
            }
            // Returns null when there is no config entry or no agent under its name.
            return Agent.FindAgent(meta.name) as Scene;
        }

        public static void Destroy(int id)
        {
            Scene scene = Find(id);
            if (scene != null)
            {
                scene.Destroy();
            }
        }

        protected override void OnLoadComplete<T>(Action<T, object[]> call, params object[] args)
        {
            // Switching the map before base completion means the grid is current by the time
            // completion handling and callbacks run.
            Map.Switch(m_meta.grid);
            base.OnLoadComplete(call, args);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Maps are keyed by the grid id that OnLoadComplete switched to, not the scene id.
            Map.Destroy(m_meta.grid);
        }
    }
}
