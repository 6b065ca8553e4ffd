using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// The game keeps static state (singletons, buses, the engine's scenes), so every test runs in
    /// its own load context with fresh copies of the game, the stand-ins and the host, and its own
    /// persistent data folder. The test body is a lambda that captures nothing.
    /// </summary>
    public static class Isolated
    {
        static readonly string[] Fresh = { "Stubs", "Game", "Host", "Tests" };

        sealed class Context : AssemblyLoadContext
        {
            readonly string m_Folder = Path.GetDirectoryName(typeof(Isolated).Assembly.Location);

            public Context() : base("test", isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(Fresh, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(m_Folder, name.Name + ".dll")) : null;
            }
        }

        public static void Run(Action body)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
            var log = new StringWriter();
            var console = Console.Out;
            AppDomain.CurrentDomain.SetData(LogKey, log);
            Console.SetOut(log);
            var context = new Context();
            try
            {
                var assembly = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
                var method = (MethodInfo)assembly.ManifestModule.ResolveMethod(body.Method.MetadataToken);
                object target = null;
                if (!method.IsStatic)
                {
                    var closure = method.DeclaringType;
                    target = closure.GetField("<>9", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) ?? Activator.CreateInstance(closure, true);
                }
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                Console.SetOut(console);
                context.Unload();
                foreach (var name in new[] { "GAMESPARKS_UNREACHABLE", "FACEBOOK_LOGIN_CANCEL", "UNITY_PERSISTENT_DATA_PATH" })
                    Environment.SetEnvironmentVariable(name, null);
                try { Directory.Delete(data, true); } catch (IOException) { }
            }
        }

        const string LogKey = "game-test-log";

        /// <summary>Everything the game printed in this test so far (Debug.Log lines and the host's).</summary>
        public static string Log => AppDomain.CurrentDomain.GetData(LogKey).ToString();
    }
}
