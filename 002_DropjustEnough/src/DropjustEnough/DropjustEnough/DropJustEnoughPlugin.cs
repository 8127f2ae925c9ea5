/*
 * Registers a BepInEx plugin that loads only in the valheim.exe process and, on Awake, applies the
 * assembly's Harmony patches, including the Alt-click inventory drop.
 */
using BepInEx;
using DropJustEnough.GameClasses;
using HarmonyLib;

namespace DropJustEnough
{
    [BepInPlugin(PluginID, PluginName, PluginVersion)]
    [BepInProcess(ValheimProcess)]
    public class DropJustEnoughPlugin : BaseUnityPlugin
    {
        private const string PluginID = "io.example.plugins.dropjustenough";
        private const string PluginName = "DropJustEnough";
        private const string PluginVersion = "1.0.1.0";
        private const string ValheimProcess = "valheim.exe";

        private void Awake()
        {
            Harmony harmony = new Harmony(PluginID);
            // PatchAll finds the attributed patch classes in this assembly, so no patch needs
            // registering here.
            harmony.PatchAll();
        }
    }
}
