// Stand-in for BepInEx 5, the plugin loader, which no registry serves: only the members that the plugins call,
// plus what the host (stubs/ValheimHost) needs to set them up.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
            this.ProcessName = ProcessName;
        }

        public string ProcessName { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected ManualLogSource Logger { get; }
    }

    public static class Paths
    {
        public static string GameRootPath { get; private set; }

        public static string BepInExRootPath { get; private set; }

        public static string ConfigPath { get; private set; }

        public static string BepInExConfigPath { get; private set; }

        /// <summary>
        /// Lays BepInEx's folders on a game folder, as BepInEx does from the game's executable.
        /// </summary>
        /// <param name="gameRootPath">The folder that holds the game's executable.</param>
        public static void SetGameRootPath(string gameRootPath)
        {
            GameRootPath = Path.GetFullPath(gameRootPath);
            BepInExRootPath = Path.Combine(GameRootPath, "BepInEx");
            ConfigPath = Path.Combine(BepInExRootPath, "config");
            BepInExConfigPath = Path.Combine(ConfigPath, "BepInEx.cfg");
        }
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string self)
        {
            return String.IsNullOrWhiteSpace(self);
        }
    }
}
