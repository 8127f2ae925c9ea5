using BepInEx;
using BepInEx.Configuration;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

// BepInEx setup
namespace BepInEx_Valheim_Full_Updater
{
    [BepInPlugin(ModId, ModName, ModVersion)]

    [HarmonyPatch]
    public class BepInExValheimFullUpdater : BaseUnityPlugin
    {
        // Mod constants
        private const string ModId = "com.github.U-LANMEZA.bepinex_valheim_full_updater";
        private const string ModName = "BepInEx Valheim Full Updater";
        private const string ModVersion = "1.0.0";
        private bool showPopup = false;
        private Rect windowRect = new Rect((Screen.width - popupWidth) / 2, (Screen.height - popupHeight) / 2, popupWidth, popupHeight);

        // On Screen PopUp
        void OnGUI()
        {
            if (showPopup)
            {
                // GUI.Window returns the dragged rectangle, but Update re-centres it every frame.
                windowRect = GUI.Window(0, windowRect, DialogWindow, "BepInEx Valheim Full");
            }
        }

        // Positions the PopUp
        void Update()
        {
            if (showPopup)
            {
                // Recentring each frame keeps the popup centred after a resolution change.
                windowRect.x = (Screen.width - popupWidth) / 2;
                windowRect.y = (Screen.height - popupHeight) / 2;
            }
        }

        void DialogWindow(int windowID)
        {
            GUI.Label(new Rect(5, 20, windowRect.width, 20), "BepInEx Valheim Full needs to be updated. Your");
            GUI.Label(new Rect(5, 36, windowRect.width, 20), "console will contain the full details.");
            GUI.Label(new Rect(5, 66, windowRect.width, 20), "This will overwrite existing BepInEx files.");
            GUI.Label(new Rect(5, 96, windowRect.width, 20), "When finished, Valheim will close automatically.");

            if (GUI.Button(new Rect(6, 121, windowRect.width - 10, 20), "Install"))
            {
                // The flag is cleared before Install so the window is not drawn again during the
                // blocking install.
                showPopup = false;
                this.Logger.LogInfo("User clicked install.");
                string valheimVanilla = Path.Combine(Paths.GameRootPath, "valheim_server.x86_64");
                var onLinuxDedicatedServer = File.Exists(valheimVanilla);
                // Install runs inside OnGUI, so the download and copy freeze the game until
                // Application.Quit.
                Install(relativeInstallDir, onLinuxDedicatedServer);
            }
            if (GUI.Button(new Rect(6, 145, windowRect.width - 10, 20), "Cancel"))
            {
                showPopup = false;
            }
        }

        // Mod's main configuration
        // --------------
        private static readonly ConfigFile configFile = new ConfigFile(Path.Combine(Paths.ConfigPath, "bepinex-valheim-full-updater.cfg"), true);

        private static readonly ConfigEntry<bool> enablePlugin = configFile.Bind("General",
            "enable_plugin",
            true,
            "Enable (true) or disable (false) the entire plugin.");

        private static readonly ConfigEntry<string> downloadUrl = configFile.Bind("General",
            "download_url",
            "https://valheim.thunderstore.io/package/download/LANMEZA/BepInEx_Valheim_Full/1.0.2/",
            "The URL that the BepInEx Valheim Full package is downloaded from.");

        private static readonly ConfigEntry<bool> skipUpdatePause = configFile.Bind("Pause",
            "dont_pause",
            false,
            "When enabled (true), the pause before auto-install - which lets you evaluate the environment settings - will be skipped. Not recommended.");

        private static readonly ConfigEntry<int> pauseSeconds = configFile.Bind("Pause",
            "pause_time_seconds",
            30,
            "The number of seconds to pause to manually validate environment settings in the console before the auto-installation starts.");

        private static Assembly currentAssembly = typeof(BepInExValheimFullUpdater).Assembly;
        private static string currentAssemblyPath = Path.GetFullPath(currentAssembly.Location).TrimEnd(Path.DirectorySeparatorChar);
        private static string currentAssemblyDir = Path.GetDirectoryName(currentAssemblyPath);
        /// <summary>
        /// The checksums file sits beside this plugin DLL; "." is used when the directory cannot be
        /// determined.
        /// </summary>
        private static string localChecksumsPath = Path.Combine(currentAssemblyDir ?? ".", "checksums.sha256");

        // Finds BepInEx path from the current plugin path
        private static readonly string bepinexPathFromPlugin = GetBepInExPathFromPluginPath(currentAssemblyPath);
        /// <summary>
        /// The parent of the BepInEx folder, normally the game folder, is where the package's
        /// BepInEx folder gets copied. It is empty when no BepInEx/plugins pair was found, and
        /// Awake stops before Install in that case.
        /// </summary>
        private static readonly string relativeInstallDir = bepinexPathFromPlugin.IsNullOrWhiteSpace()
            ? String.Empty
            : Directory.GetParent(bepinexPathFromPlugin)?.ToString() ?? String.Empty;

        // PopUp Config
        private static int popupWidth = 300;
        private static int popupHeight = 170;

        /// <summary>
        /// Kills the game to prevent incorrect BepInEx initialization, because we just replaced BepInEx with an updated
        /// version that will only apply the next time the game is launched.
        /// </summary>
        /// <param name="messages">Zero or more messages to display as error lines.</param>
        private void Fail(IEnumerable<string> messages)
        {
            // Blank lines frame the messages in the log. Sleep blocks the calling thread, which is
            // Unity's main thread from Awake, for 10 s before asking for exit code 1. Callers
            // return right after Fail, so no further step runs.
            this.Logger.LogFatal("");
            foreach (var message in messages)
            {
                this.Logger.LogFatal(message);
            }

            this.Logger.LogFatal("");
            this.Logger.LogFatal("Ending the application automatically in 10 seconds...");
            Thread.Sleep(10000);
            Application.Quit(1);
        }

        private void Fail(string message)
        {
            Fail(new[] { message });
        }

        /// <summary>
        /// Returns whether a file contains the specified text in any of its lines.
        /// </summary>
        /// <param name="path">Path to the file to analyze. The file will be read line-by-line</param>
        /// <param name="text">Text to search inside the file. A match will be found on any line that contains the text,
        /// even if the search text is just a portion of the line's text.</param>
        /// <returns>True when there's a match, false otherwise.</returns>
        private static bool IsTextInFile(string path, string text)
        {
            // Matches a substring on any line and stops reading at the first hit.
            return File.ReadLines(path).Any(line => line.Contains(text));
        }

        /// <summary>
        /// Searches up the specified path for the first instance of the BepInEx folder. This method breaks with
        /// multiple nested plugins directories.
        /// </summary>
        /// <param name="assemblyPath">Absolute path to an assembly. The assembly should be in a location where the
        /// BepInEx folder is still in the path.</param>
        /// <returns>The relative path to the BepInEx folder up until but excluding plugins (because the assembly is
        /// usually located in "/plugins/BepInEx/my-plugin-name.dll").</returns>
        private static string GetBepInExPathFromPluginPath(string assemblyPath)
        {
            // Splitting drops the root separator, so it is added back to the first element. That
            // lets Path.Combine rebuild a rooted path: "C:" becomes "C:\", and the empty first
            // element of "/home/..." becomes "/".
            var pathDirs = assemblyPath.Split(Path.DirectorySeparatorChar);
            pathDirs[0] += Path.DirectorySeparatorChar;
            // A Stack built from an array pops the last element first, so the walk goes from the
            // file name upward.
            var fileStack = new Stack<string>(pathDirs);
            while (fileStack.Count > 0)
            {
                var last = fileStack.Pop();

                // We hope this is where the plugin's DLL is
                if (last.ToLower() != "plugins") continue;
                if (fileStack.Peek().ToLower() != "bepinex") continue;

                return Path.Combine(fileStack.Reverse().ToArray());

            }

            return String.Empty;
        }

        private void Download(string downloadUrl, string outPath)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(downloadUrl, outPath);
            }
        }

        /// <summary>
        /// Counts .dll files under core_lib and its subfolders.
        /// </summary>
        private static int CountCoreDlls(string coreLibPath)
        {
            // We don't count files in other folders
            return Directory.GetFiles(coreLibPath, "*.dll", SearchOption.AllDirectories).Length;
        }

        /// <summary>
        /// True only when every core_lib .dll entry in the checksums file has a local file with the
        /// same SHA-256. A checksums file with no such entries returns true.
        /// </summary>
        private bool ChecksumsMatch(string libPath, string checksumsPath)
        {
            if (!Directory.Exists(libPath))
            {
                // Path to core_lib doesn't exist, which means we have outdated or malfunctioning BepInEx installs.
                // Counting files at that path will raise an ArgumentException, so we return false to trigger
                // the install logic.
                return false;
            }
            if (!File.Exists(checksumsPath))
            {
                // Checksums file doesn't exist, which means BepInEx Valheim Full wasn't installed correctly or
                // some files have been deleted at any point in time.
                Fail($"Critical Error: You've correctly installed the updater, but the {checksumsPath} file is missing.");
                // Reached only after Fail has slept and requested quit; false keeps the caller on
                // the non-matching path.
                return false;
            }
            using (var sha = SHA256.Create())
            {
                var lines = File.ReadLines(checksumsPath);
                foreach (var line in lines)
                {
                    if (!(line.Contains("core_lib") && line.EndsWith(".dll"))) continue;

                    // The hash is the first space-delimited field and the path is the second. For
                    // "abc123 ./BepInEx/core_lib/x.dll" the path becomes "core_lib/x.dll" and
                    // then, on Windows, "core_lib\x.dll".
                    var lineArr = line.Split(' ');
                    var assemblyChecksum = lineArr[0];
                    // Replace removes every occurrence, not only a leading one, so the path ends
                    // up relative to Paths.BepInExRootPath.
                    var assemblyRelativePath = lineArr[1]
                        .Replace("./", "")
                        .Replace("BepInEx/", "");

                    assemblyRelativePath = String.Join("" + Path.DirectorySeparatorChar,
                        assemblyRelativePath.Split('/'));

                    var localAssemblyPath = Path.Combine(Paths.BepInExRootPath, assemblyRelativePath);

                    if (!File.Exists(localAssemblyPath))
                    {
                        // Missing file causing immediate mismatch
                        Logger.LogDebug($"Missing DLL file: {localAssemblyPath}");
                        return false;
                    }

                    using (var assemblyFile = File.OpenRead(localAssemblyPath))
                    {
                        var assemblyHashBytes = sha.ComputeHash(assemblyFile);
                        // BitConverter gives "AB-CD-..."; dropping the dashes and lowercasing
                        // yields plain hex. The comparison below is case-sensitive, so the
                        // checksums file must hold lowercase hex.
                        var assemblyHash = BitConverter.ToString(assemblyHashBytes).Replace("-", String.Empty)
                            .ToLower();

                        Logger.LogDebug($"Comparing DLL: {assemblyRelativePath}: {assemblyChecksum} vs {assemblyHash}");

                        if (assemblyChecksum == assemblyHash) continue;

                        Logger.LogDebug($"DLL mismatch: {assemblyRelativePath}: {assemblyChecksum} != {assemblyHash}");

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Provides some additional error resistance in case a file is already in use when copying.
        /// </summary>
        /// <param name="source">Source directory.</param>
        /// <param name="destination">Destination directory.</param>
        private void InternalRecursiveCopy(string source, string destination)
        {
            // Create missing folders to prevent FileNotFound exceptions. Skip existing folders.
            foreach (string dirPath in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                // Substring(source.Length + 1) strips the source prefix and one separator to get
                // the relative path. This requires that source has no trailing separator. Only
                // subfolders are created, so destination itself must already exist.
                Directory.CreateDirectory(Path.Combine(destination, dirPath.Substring(source.Length + 1)));
            }

            // Copy every file, log errors for those that fail.
            foreach (string newPath in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                try
                {
                    // Existing files are overwritten. Only IOException, such as a file held open
                    // by the running game, is logged and skipped; any other exception ends the
                    // copy and propagates out of Install.
                    File.Copy(newPath, Path.Combine(destination, newPath.Substring(source.Length + 1)), true);
                }
                catch (IOException ex)
                {
                    Logger.LogDebug($"Skipping file, IOException: {newPath}");
                    Logger.LogDebug(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads a file, removes a line by searching its contents and replacing it with something else.
        /// </summary>
        /// <param name="source">Source file path.</param>
        /// <param name="search">Line to search for inside the file.</param>
        /// <param name="replace">Line to replace search line with inside the file.</param>
        private static void PatchFileContents(string source, string search, string replace)
        {
            // Every occurrence of search is replaced; if there is none, the file is rewritten
            // unchanged. The text is written back as UTF-8.
            string text = File.ReadAllText(source);
            text = text.Replace(search, replace);
            File.WriteAllText(source, text, System.Text.Encoding.UTF8);
        }

        public void Install(string installDir, bool isLinuxServer)
        {
            Logger.LogInfo("Starting installation...");

            string tempfile = Path.Combine(Path.GetTempPath(), "LANMEZA-BepInEx_Valheim_Full-1.0.2.zip");
            Logger.LogInfo("Downloading LANMEZA-BepInEx_Valheim_Full-1.0.2.zip...");
            // The download is synchronous and nothing in Install catches its exceptions.
            Download(downloadUrl.Value, tempfile);

            Logger.LogInfo("Extracting LANMEZA-BepInEx_Valheim_Full-1.0.2.zip...");
            string tempDir = Path.Combine(Path.GetTempPath(), "BepInEx_Valheim_Full");
            // The archive is expected to hold a top-level BepInEx_Valheim_Full folder whose layout
            // mirrors the game folder.
            string updaterSrcDir = Path.Combine(tempDir, "BepInEx_Valheim_Full");
            Logger.LogDebug($"Install dir: {installDir}");

            Logger.LogInfo($"Temporary unzip dir: {tempDir}");

            // Removing a previous extraction keeps stale files from an earlier package out of the
            // copy.
            if (Directory.Exists(tempDir))
            {
                Logger.LogDebug($"Unzip dir already exists, deleting for fresh start...");
                Directory.Delete(tempDir, true);
                Directory.CreateDirectory(tempDir);
            }

            using (ZipFile zip = ZipFile.Read(tempfile))
            {
                zip.ExtractAll(tempDir, ExtractExistingFileAction.OverwriteSilently);
            }

            Logger.LogInfo("Copying files...");
            InternalRecursiveCopy(updaterSrcDir, installDir);

            if (isLinuxServer)
            {
                Logger.LogDebug("Detected Linux server, disabling BepInEx console in cfg");
                // The match must be exact, including CRLF line endings and "Enabled = true". If
                // the config differs, Replace changes nothing and the console stays enabled.
                var matchConsoleEnabled = "[Logging.Console]\r\n" +
                                          "\r\n" +
                                          "## Enables showing a console for log output.\r\n" +
                                          "# Setting type: Boolean\r\n" +
                                          "# Default value: false\r\n" +
                                          "Enabled = true";
                var replaceConsoleDisabled = "[Logging.Console]\r\n" +
                                             "\r\n" +
                                             "## Enables showing a console for log output.\r\n" +
                                             "# Setting type: Boolean\r\n" +
                                             "# Default value: false\r\n" +
                                             "Enabled = false";
                // Bootstrap.cs calls this later 
                // https://github.com/BepInEx/BepInEx/blob/95b165ed456135b05f51fac70d30d6f07c4855ba/BepInEx.Bootstrap/Bootstrap.cs#L800
                PatchFileContents(Paths.BepInExConfigPath,
                    matchConsoleEnabled,
                    replaceConsoleDisabled);
            }

            Logger.LogInfo("Cleaning up...");
            Directory.Delete(tempDir, true);

            Logger.LogInfo("Done!");
            // Exits with code 0 so the updated BepInEx is loaded on the next launch rather than in
            // this session.
            Application.Quit(0);
        }

        public void Awake()
        {
            // When the plugin is disabled, no environment check, hashing or install happens.
            if (!enablePlugin.Value)
            {
                Logger.LogInfo("BepInEx Valheim Full Updater is disabled");
                return;
            }

            // -----------
            // Detect environment
            // -----------
            var valheimExe = Path.Combine(Paths.GameRootPath, "valheim.exe");
            var valheimVanilla = Path.Combine(Paths.GameRootPath, "valheim_server.x86_64");
            var valheimServer = Path.Combine(Paths.GameRootPath, "valheim_server.exe");
            var doorstopConfig = Path.Combine(Paths.GameRootPath, "doorstop_config.ini");
            var coreLibPath = Path.Combine(Paths.BepInExRootPath, "core_lib");


            // Any one of the three executables counts as a Valheim folder.
            bool hasGame = File.Exists(valheimExe) || File.Exists(valheimVanilla) || File.Exists(valheimServer);
            bool hasDoorstopConfig = File.Exists(doorstopConfig);
            bool hasCoreLib = Directory.Exists(coreLibPath);

            var dllPathOverride = Environment.GetEnvironmentVariable("DOORSTOP_CORLIB_OVERRIDE_PATH");
            var doorstopDir = Environment.GetEnvironmentVariable("DOORSTOP_DIR");
            
            // An override counts only if the file it names exists.
            bool hasDllOverride = !dllPathOverride.IsNullOrWhiteSpace() && File.Exists(dllPathOverride);
            bool hasDoorstopDir = !doorstopDir.IsNullOrWhiteSpace() && Directory.Exists(doorstopDir);
            
            if (hasDllOverride) dllPathOverride = Path.GetFullPath(dllPathOverride);
            if (hasDoorstopDir) doorstopDir = Path.GetFullPath(doorstopDir);

            // This is a substring check against core_lib. The override path is made absolute only
            // when the file exists; a missing variable gives false.
            bool isOverrideCurrentCorlibDir = dllPathOverride?.Contains(coreLibPath) ?? false;

            // Only Valheim Dedicated Server's launch script uses this
            bool isLinuxOverrideViaLaunchScript = File.Exists(valheimVanilla) && !dllPathOverride.IsNullOrWhiteSpace();

            bool isUnixOS = Environment.OSVersion.Platform == PlatformID.Unix;
            // The launch-script override marks Linux even when the reported platform is not Unix.
            bool isOnLinux = isUnixOS || isLinuxOverrideViaLaunchScript;
            bool isServerDll = File.Exists(valheimServer);

            // Only Vanilla uses this but Valheim Plus does not. Valheim Plus moves its doorstop_config.ini into the BepInEx folder
            // and uses a custom shortcut the players use instead of the normal valheim.exe
            bool hasDoorstopSetup = hasDoorstopConfig || hasDllOverride;


            /* BEGIN INSTALL REQUIREMENT CHECKS  */

            // For Linux, the launch script will set this up when you launch the game using the Steam shortcut
            if (isUnixOS && !isLinuxOverrideViaLaunchScript)
            {
                var msg = new List<string>
                {
                    "Critical Error: Detected Linux as active OS but couldn't find the required components to run BepInEx Valheim",
                    "on Linux. We expected to find the valheim_server.x86_64 file and the DOORSTOP_CORLIB_OVERRIDE_PATH environment",
                    "variable.",
                    $"Found valheim_server.x86_64?: {File.Exists(valheimVanilla)}",
                    $"Found DOORSTOP_CORLIB_OVERRIDE_PATH?: {!dllPathOverride.IsNullOrWhiteSpace()}"
                };

                if (!doorstopDir.IsNullOrWhiteSpace())
                {
                    msg.Add("DOORSTOP_DIR: " + doorstopDir);
                }

                if (!dllPathOverride.IsNullOrWhiteSpace())
                {
                    msg.Add("DOORSTOP_CORLIB_OVERRIDE_PATH: " + dllPathOverride);
                }

                Fail(msg);
                return;
            }

            // Check if the plugin is present relatively to itself, in case custom DOORSTOP_DIR was set.
            if (bepinexPathFromPlugin.IsNullOrWhiteSpace())
            {
                var msg = new List<string>()
                {
                    "Critical Error: Couldn't find a folder named BepInEx (case insensitive) relative to the active plugin.",
                    "This may happen on non-standard installations like some game server hosts. To avoid breaking your setup,",
                    "we don't install automatically. To add support, contact ModMaintainer#0000 on Discord with the following info:",
                    "BepInEx Path: " + Paths.BepInExRootPath,
                    "Plugin Path: " + currentAssemblyPath
                };

                if (!doorstopDir.IsNullOrWhiteSpace())
                {
                    msg.Add("DOORSTOP_DIR: " + doorstopDir);
                }

                if (!dllPathOverride.IsNullOrWhiteSpace())
                {
                    msg.Add("DOORSTOP_CORLIB_OVERRIDE_PATH: " + dllPathOverride);
                }

                Fail(msg);
                return;
            }

            // Valheim executable not found, so we're not in a Valheim game folder
            if (!hasGame)
            {
                Fail("Critical Error: Couldn't find valheim.exe, valheim_server.exe or valheim_server.x86_64.");
                return;
            }

            if (!hasDoorstopSetup)
            {
                Fail("Critical Error: Couldn't find doorstop core lib DLL path.");
                return;
            }

            // On linux this will happen with Vanilla if you use Valheim's server launch script to start the game,
            // without modifying the script to use our modded one. Modded launch script will check when
            // copying core_lib DLL's, so we should never get in this state because the launch script will terminate
            // before starting the game.
            if (hasDllOverride && !isOverrideCurrentCorlibDir)
            {
                var msg = new[]
                {
                    "Critical Error: Your DOORSTOP_CORLIB_OVERRIDE_PATH environment variable points to something",
                    "different from what is needed. For the new BepInEx Valheim Full installation to work, please",
                    "update your launch script.",
                    $"Your current DLL path is: {dllPathOverride}",
                    $"Required DLL path: {coreLibPath}"
                };

                Fail(msg);
                return;
            }

            /* END INSTALL REQUIREMENT CHECKS  */
            // ------------
            // Evaluate lib contents
            // ------------

            var libDllsCount = hasCoreLib ? CountCoreDlls(coreLibPath) : 0;

            // Without core_lib the count is 0 and the flow falls through to the update.
            if (!hasCoreLib)
            {
                Logger.LogWarning($"Skipped counting core lib DLLs. Core lib isn't at: {coreLibPath}.");
                Logger.LogWarning(
                    "If this is your first time installing BepInEx Valheim Full, this is perfectly normal.");
            }
            else
            {
                Logger.LogInfo("Comparing DLL checksums...");
                // Fewer than 369 DLLs under core_lib counts as outdated without hashing anything.
                // Because of short-circuit evaluation, ChecksumsMatch runs only once the count is
                // reached, so a missing checksums file can end the game only on that branch.
                if (libDllsCount >= 369 && ChecksumsMatch(coreLibPath, localChecksumsPath))
                {
                    Logger.LogInfo("BepInEx Valheim Full is installed and up-to-date.");
                    return;
                }
            }

            Logger.LogInfo("BepInEx Valheim Full is not up to date. Updating...");
            Logger.LogInfo("");
            Logger.LogInfo("Detected the following environment:");
            Logger.LogInfo("\tOS (windows/linux): " + (isOnLinux ? "linux" : "windows"));
            Logger.LogInfo("\tGame Path: " + Paths.GameRootPath);
            Logger.LogInfo("\tBepInEx Path: " + Paths.BepInExRootPath);
            Logger.LogInfo("\tPlugin Path: " + currentAssemblyPath);
            Logger.LogInfo("\tInstallation Path: " + relativeInstallDir);
            if (!doorstopDir.IsNullOrWhiteSpace())
            {
                Logger.LogInfo("\tDOORSTOP_DIR: " + doorstopDir);
            }

            if (!dllPathOverride.IsNullOrWhiteSpace())
            {
                Logger.LogInfo("\tDOORSTOP_CORLIB_OVERRIDE_PATH: " + dllPathOverride);
            }

            // Neither Linux nor a dedicated server
            if (!isOnLinux && !isServerDll)
            {
                // Countdown timer won't display here, we pop an UI instead and close Valheim when done
                showPopup = true;
                // On a Windows client the install waits for the Install button in OnGUI instead of
                // running from Awake.
                return;
            }

            if (!skipUpdatePause.Value)
            {
                Logger.LogInfo("");
                Logger.LogError($"If these are not correct, you have {pauseSeconds.Value} seconds to close the application.");
                Logger.LogInfo("Letting the auto-installer continue will overwrite any existing BepInEx files.");

                // The countdown logs at 10 s steps. With 30 it sleeps 10, logs "20s left", sleeps
                // 10, logs "10s left", then sleeps 10. With 25 it logs "15s left" and "5s left",
                // and the last sleep is 5 s. Zero or a negative value skips the wait.
                int i = pauseSeconds.Value;

                while (i > 0)
                {
                    if (i >= 10)
                    {
                        // The starting value was already printed in the error line above, so it is
                        // not repeated.
                        if (i != pauseSeconds.Value)
                        {
                            Logger.LogInfo($"{i}s left...");
                        }

                        Thread.Sleep(10000);
                        i -= 10;
                    }
                    else
                    {
                        Logger.LogInfo($"{i}s left...");
                        Thread.Sleep(i * 1000);
                        i = 0;
                    }
                }
            }

            // Same rule as the popup path: valheim_server.x86_64 in the game root switches on the
            // console patch.
            Install(relativeInstallDir, File.Exists(valheimVanilla));
        }
    }
}
