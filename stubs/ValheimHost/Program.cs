// Stand-in for Valheim's executable with BepInEx's loader: the way a user starts the plugins here.
//   ValheimHost GAME [--carry-limit KG] [--item NAME:WEIGHT:STACK]... [--hold KEY]... [--click X,Y]
// It lays BepInEx's paths on the game folder GAME, loads each plugin found under GAME/BepInEx/plugins, calls its
// Awake, then runs one frame (Update, then OnGUI). It plays the game's part for DropJustEnough too: the local
// player, with that carry limit, has the items in the slots of an 8x4 inventory in order, holds the keys down
// (LeftAlt, RightAlt) and left-clicks the slot X,Y; then it prints each item's stack and the total weight.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace ValheimHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: ValheimHost GAME [--carry-limit KG] [--item NAME:WEIGHT:STACK]... [--hold KEY]... [--click X,Y]");
                return 2;
            }

            var player = Player.m_localPlayer = new Player();
            var inventory = new Inventory();
            string click = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--carry-limit":
                        player.m_maxCarryWeight = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
                        break;
                    case "--item":
                        var parts = args[i + 1].Split(':');
                        var item = new ItemDrop.ItemData { m_stack = int.Parse(parts[2]) };
                        item.m_shared.m_name = parts[0];
                        item.m_shared.m_weight = float.Parse(parts[1], CultureInfo.InvariantCulture);
                        int slot = inventory.m_inventory.Count;
                        item.m_gridPos = new Vector2i(slot % inventory.m_width, slot / inventory.m_width);
                        inventory.m_inventory.Add(item);
                        break;
                    case "--hold":
                        Input.KeysHeld.Add(Enum.Parse<KeyCode>(args[i + 1]));
                        break;
                    case "--click":
                        click = args[i + 1];
                        break;
                    default:
                        throw new ArgumentException("Unknown option: " + args[i]);
                }
            }

            Paths.SetGameRootPath(args[0]);
            var logger = new ManualLogSource("BepInEx");
            var plugins = new List<BaseUnityPlugin>();
            var pluginFiles = Directory.GetFiles(Path.Combine(Paths.BepInExRootPath, "plugins"), "*.dll", SearchOption.AllDirectories);
            foreach (var pluginFile in pluginFiles)
            {
                // The game's own assemblies (BepInEx, Unity, the game, Harmony, DotNetZip) are loaded from the game.
                if (File.Exists(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(pluginFile))))
                {
                    continue;
                }

                foreach (var type in Assembly.LoadFrom(pluginFile).GetTypes())
                {
                    var metadata = type.GetCustomAttribute<BepInPlugin>();
                    if (metadata == null || !type.IsSubclassOf(typeof(BaseUnityPlugin)))
                    {
                        continue;
                    }

                    logger.LogInfo($"Loading [{metadata.Name} {metadata.Version}]");
                    // BepInEx adds each plugin to a GameObject with AddComponent, as Unity
                    // requires; here the constructor is called directly.
                    var plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
                    plugins.Add(plugin);
                    // Awake runs in file order here; BepInEx first sorts plugins by their
                    // BepInDependency attributes.
                    Call(plugin, "Awake");
                }
            }

            plugins.ForEach(plugin => Call(plugin, "Update"));
            // Called once here; Unity calls OnGUI several times a frame, once for each GUI event.
            plugins.ForEach(plugin => Call(plugin, "OnGUI"));

            if (click != null)
            {
                var grid = new InventoryGrid();
                grid.UpdateInventory(inventory);
                var xy = click.Split(',');
                grid.OnLeftClick(grid.GetElement(int.Parse(xy[0]), int.Parse(xy[1])));
                foreach (var item in inventory.m_inventory)
                {
                    Console.WriteLine($"{item.m_shared.m_name}: {item.m_stack}");
                }

                Console.WriteLine(FormattableString.Invariant($"Total weight: {inventory.GetTotalWeight()} / {player.GetMaxCarryWeight()}"));
            }

            return 0;
        }

        /// <summary>
        /// Calls a plugin's Unity message (Awake, Update, OnGUI), public or private, where the plugin has it.
        /// </summary>
        private static void Call(BaseUnityPlugin plugin, string message)
        {
            plugin.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(plugin, null);
        }
    }
}
