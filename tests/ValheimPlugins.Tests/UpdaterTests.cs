/*
 * Runs the updater plugin under the host in a Linux dedicated-server game folder that LinuxServer
 * prepares, along with the plugin's .cfg, before any start. The first test serves the package from
 * ThunderstoreServer on a free local port. It starts the host four times on the same folder, and
 * each run sees what the previous one left. The other tests check the disabled setting and broken
 * environments, and they judge only exit codes, output text and files left behind.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Thunderstore;
using Xunit;

namespace ValheimPlugins.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// Names the build-output key, the plugin's folder under plugins and, with ".dll", its
        /// assembly file.
        /// </summary>
        private const string Plugin = "ValheimBepInExFullUpdater";

        /// <summary>
        /// A Linux dedicated-server game folder whose doorstop overrides the corlib from BepInEx/core_lib.
        /// </summary>
        private static Game LinuxServer(string config)
        {
            var game = new Game(Plugin);
            // AWrongEnvironmentIsACriticalError deletes this file to get the Linux components
            // error, so only its presence is set up here.
            File.WriteAllText(Path.Combine(game.Root, "valheim_server.x86_64"), "");
            File.WriteAllText(Path.Combine(game.Root, "doorstop_config.ini"), "");
            // Replaces Game's null with the core_lib folder that the package fills; one fault case
            // points it at the plugin's own DLL instead.
            game.Environment["DOORSTOP_CORLIB_OVERRIDE_PATH"] = Path.Combine(game.Root, "BepInEx", "core_lib");
            Directory.CreateDirectory(Path.Combine(game.Root, "BepInEx", "config"));
            // Written before the host starts, so the values here override the plugin's bound
            // defaults; an empty string leaves every default.
            File.WriteAllText(Path.Combine(game.Root, "BepInEx", "config", "bepinex-valheim-full-updater.cfg"), config);
            return game;
        }

        [Fact]
        public void InstallsThePackageThenFindsItUpToDate()
        {
            // Port 0 makes the system pick a free loopback port; stopping the listener releases it
            // for the HttpListener that Serve opens on the same number.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            var port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            // Disposing the server at the end of the test closes the listener, and the serving
            // thread then returns on the exception it catches.
            using var server = ThunderstoreServer.Serve(port);
            var url = $"http://127.0.0.1:{port}{ThunderstoreServer.DownloadPath}";
            // pause_time_seconds = 1 is what produces the "1s left..." line asserted below.
            var game = LinuxServer($"[General]\ndownload_url = {url}\n[Pause]\npause_time_seconds = 1\n");
            var coreLib = Path.Combine(game.Root, "BepInEx", "core_lib");

            var (exitCode, output) = game.Start();

            Assert.Equal(0, exitCode);
            Assert.Contains("1s left...", output);
            Assert.Contains("Downloading LANMEZA-BepInEx_Valheim_Full-1.0.2.zip...", output);
            Assert.Contains("Done!", output);
            // Matches the 369 made-up DLLs that ThunderstoreServer puts under core_lib.
            Assert.Equal(369, Directory.GetFiles(coreLib).Length);
            // The package's own BepInEx.cfg has Enabled = true, yet after the run the game's copy
            // must read false.
            Assert.Contains("Enabled = false", File.ReadAllText(Path.Combine(game.Root, "BepInEx", "config", "BepInEx.cfg")));
            // TMPDIR is this game's own temp folder from Game.Environment, so no
            // BepInEx_Valheim_Full folder may remain there after the run.
            Assert.False(Directory.Exists(Path.Combine(game.Environment["TMPDIR"], "BepInEx_Valheim_Full")));

            (exitCode, output) = game.Start();
            Assert.Equal(0, exitCode);
            // The second run on the unchanged folder must report the install as current and
            // download nothing.
            Assert.Contains("BepInEx Valheim Full is installed and up-to-date.", output);
            Assert.DoesNotContain("Downloading", output);

            // One changed core_lib DLL brings the package back.
            File.AppendAllText(Directory.GetFiles(coreLib)[0], "changed");
            (exitCode, output) = game.Start();
            Assert.Equal(0, exitCode);
            // The appended text changes that file's SHA-256, so it no longer matches
            // checksums.sha256 and the package is installed again.
            Assert.Contains("DLL mismatch", output);
            Assert.Contains("Done!", output);

            // A full core_lib without the checksums file is a critical error.
            File.Delete(Path.Combine(game.Root, "BepInEx", "plugins", Plugin, "checksums.sha256"));
            (exitCode, output) = game.Start();
            // The checksums file sits in the plugin's folder, and core_lib is still full from the
            // earlier runs, so this run ends with exit code 1.
            Assert.Equal(1, exitCode);
            Assert.Contains("Critical Error: You've correctly installed the updater, but the", output);
        }

        [Fact]
        public void DisabledInItsSettingsItDoesNothingElse()
        {
            // Only enable_plugin is set, so every other setting keeps its default.
            var game = LinuxServer("[General]\nenable_plugin = false\n");

            var (exitCode, output) = game.Start();

            Assert.Equal(0, exitCode);
            // EndsWith checks that the disabled message is the last output, so nothing runs after
            // it.
            Assert.EndsWith("[Info   :BepInEx Valheim Full Updater] BepInEx Valheim Full Updater is disabled\n", output);
            // The host's Bind rewrites this file, and the value that was read must survive that
            // rewrite.
            Assert.Contains("enable_plugin = false", File.ReadAllText(Path.Combine(game.Root, "BepInEx", "config", "bepinex-valheim-full-updater.cfg")));
        }

        /// <summary>
        /// Each case breaks one part of an otherwise valid Linux server folder.
        /// </summary>
        [Theory]
        [InlineData("valheim_server.x86_64", "Critical Error: Detected Linux as active OS but couldn't find the required components")]
        [InlineData("DOORSTOP_CORLIB_OVERRIDE_PATH", "Critical Error: Your DOORSTOP_CORLIB_OVERRIDE_PATH environment variable points to something")]
        public void AWrongEnvironmentIsACriticalError(string fault, string error)
        {
            var game = LinuxServer("");
            if (fault == "valheim_server.x86_64")
            {
                File.Delete(Path.Combine(game.Root, fault));
            }
            else
            {
                // Points the override at a single DLL file rather than a core_lib folder.
                game.Environment[fault] = Path.Combine(game.Root, "BepInEx", "plugins", Plugin, Plugin + ".dll");
            }

            var (exitCode, output) = game.Start();

            Assert.Equal(1, exitCode);
            Assert.Contains(error, output);
            // Both faults must end through the countdown with exit code 1, before any update
            // starts.
            Assert.Contains("Ending the application automatically in 10 seconds...", output);
            Assert.DoesNotContain("Updating...", output);
        }
    }
}
