/*
 * Intercepts left clicks on an inventory grid. While either Alt key is held and the player is over
 * their carry limit, it drops just enough of the clicked stack to get back under the limit. The
 * game's own click handling is skipped only when that drop succeeds.
 */
using HarmonyLib;
using System;
using UnityEngine;

namespace DropJustEnough.GameClasses
{
    [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.OnLeftClick))]
    public static class InventoryGrid_Patch_OnLeftClick_DropJustEnoughItems
    {
        static bool Prefix(ref InventoryGrid __instance, ref Inventory ___m_inventory, UIInputHandler clickHandler)
        {
            Vector2i buttonPos = __instance.GetButtonPos(clickHandler.gameObject);
            ItemDrop.ItemData clickedItem = ___m_inventory.GetItemAt(buttonPos.x, buttonPos.y);
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                // A Harmony prefix returning false skips the original OnLeftClick, so normal
                // clicking resumes when nothing was dropped.
                return !DropJustEnoughItems(___m_inventory, clickedItem);
            }
            return true;
        }

        private static bool DropJustEnoughItems(Inventory inventory, ItemDrop.ItemData item)
        {
            if (item == null)
            {
                return false;
            }
            float totalWeight = inventory.GetTotalWeight();
            float itemWeight = item.GetWeight();
            float perItemWeight = itemWeight / item.m_stack;
            float maxCarryWeight = Player.m_localPlayer.GetMaxCarryWeight();
            float overWeightAmount = totalWeight - maxCarryWeight;
            if (totalWeight < maxCarryWeight)
            {
                return false; // If the player isn't over the allowed carry weight then we don't want to drop anything.
            }
            if (overWeightAmount < itemWeight)
            {
                // Rounds up so enough items go to clear the excess, e.g. 5 over with a 2-weight
                // item gives ceil(2.5) = 3 items dropped.
                int allowableAmount = (int)Math.Ceiling(overWeightAmount / perItemWeight);
                return Player.m_localPlayer.DropItem(inventory, item, allowableAmount);
            }
            else
            {
                // If the excess is at least the stack's whole weight, the full stack is dropped.
                return Player.m_localPlayer.DropItem(inventory, item, item.m_stack);
            }
        }
    }
}
