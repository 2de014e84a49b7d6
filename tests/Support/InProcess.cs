using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Tests.Support
{
    /// <summary>One reset for every test that runs the game's code in this process: as if the process were new.</summary>
    public static class InProcess
    {
        static readonly Type[] singletons = typeof(global::Game).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray();

        /// <summary>The engine remembers the repository from the working directory at its first use, whichever test that is.</summary>
        [ModuleInitializer]
        internal static void AtLoad() { Directory.SetCurrentDirectory(GamePlayer.RepositoryRoot()); }

        /// <summary>Working directory at the repository (the engine finds data/ from it), the project's singletons, application, windows, modules and maps gone, a fresh world.</summary>
        public static StandInPlayer World(TextWriter output = null)
        {
            Directory.SetCurrentDirectory(GamePlayer.RepositoryRoot());
            foreach (Type t in singletons)
                typeof(CyneTra.Singleton<>).MakeGenericType(t).GetField("m_Singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // a game a failed test left running is no longer the application; its windows, modules and maps go with it
            typeof(CyneTra.AppBase).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (Type t in new[] { typeof(UT_UI.UIWindow), typeof(CyneTra.Module), typeof(CyneTra.Map) })
                foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.Name is "m_WindowMap" or "m_moduleList" or "m_mapList"))
                    ((System.Collections.IDictionary)f.GetValue(null)).Clear();
            return new StandInPlayer(output ?? TextWriter.Null);
        }
    }
}
