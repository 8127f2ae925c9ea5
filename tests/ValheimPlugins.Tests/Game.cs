/*
 * Builds a game folder under a new temp folder for each instance and runs the ValheimHost build on
 * it with dotnet. The constructor copies one plugin project's build output into
 * Root/BepInEx/plugins/<plugin>. Start then passes the host that folder, any further arguments and
 * the Environment entries, and returns the exit code with the combined output. Build paths come
 * from the test assembly's metadata, keyed by project name. Each Start is a new host process on
 * the same Root, so files that one run leaves are what the next run sees.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ValheimPlugins.Tests
{
    /// <summary>
    /// A game folder in a temp folder with one plugin's build output under BepInEx/plugins, started by the host.
    /// </summary>
    internal sealed class Game
    {
        /// <summary>
        /// The plugin name is both the folder under plugins and the key that Built looks up.
        /// GetFiles copies only the top level of the build output, without subfolders.
        /// </summary>
        public Game(string plugin)
        {
            var pluginDir = Directory.CreateDirectory(Path.Combine(Root, "BepInEx", "plugins", plugin)).FullName;
            foreach (var file in Directory.GetFiles(Built(plugin)))
            {
                File.Copy(file, Path.Combine(pluginDir, Path.GetFileName(file)));
            }
        }

        /// <summary>
        /// This initializer runs before the constructor body, so Root already exists when the
        /// constructor creates pluginDir under it.
        /// </summary>
        public string Root { get; } = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// The environment of the host's process: a variable set to null is removed.
        /// </summary>
        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>
        {
            ["TMPDIR"] = Directory.CreateTempSubdirectory().FullName,
            ["DOORSTOP_CORLIB_OVERRIDE_PATH"] = null
        };

        /// <summary>
        /// The arguments start with the host's build path and then Root, so Root becomes the host's
        /// args[0], GAME, and the caller's args follow it as options.
        /// </summary>
        public (int ExitCode, string Output) Start(params string[] args)
        {
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { Built("ValheimHost"), Root }.Concat(args))
            {
                startInfo.ArgumentList.Add(arg);
            }

            foreach (var variable in Environment)
            {
                startInfo.Environment[variable.Key] = variable.Value;
            }

            using (var process = Process.Start(startInfo))
            {
                // All of standard error comes after all of standard output in the result; the two
                // streams are not interleaved by time.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static string Built(string project)
        {
            // Single throws when no AssemblyMetadata entry, or more than one, has this project as
            // its Key.
            return typeof(Game).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == project).Value;
        }
    }
}
