// Stand-in for Valheim's game classes (assembly_valheim.dll), which can't be had here: only the members that the
// plugins call, plus what the host (stubs/ValheimHost) needs to set up a player, an inventory and its grid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop
{
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public Vector2i m_gridPos;

        public float GetWeight()
        {
            return m_shared.m_weight * m_stack;
        }

        public class SharedData
        {
            public string m_name = String.Empty;
            public float m_weight = 1f;
        }
    }
}

public class Inventory
{
    public readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public int m_width = 8;
    public int m_height = 4;

    public ItemDrop.ItemData GetItemAt(int x, int y)
    {
        return m_inventory.FirstOrDefault(item => item.m_gridPos.x == x && item.m_gridPos.y == y);
    }

    public float GetTotalWeight()
    {
        return m_inventory.Sum(item => item.GetWeight());
    }
}

public class Player
{
    public static Player m_localPlayer;
    public float m_maxCarryWeight = 300f;

    public float GetMaxCarryWeight()
    {
        return m_maxCarryWeight;
    }

    /// <summary>
    /// Drops an amount of an item's stack, or the whole item when the amount reaches its stack.
    /// </summary>
    /// <returns>Whether anything was dropped.</returns>
    public bool DropItem(Inventory inventory, ItemDrop.ItemData item, int amount)
    {
        if (amount <= 0)
        {
            return false;
        }

        amount = Math.Min(amount, item.m_stack);
        item.m_stack -= amount;
        if (item.m_stack == 0)
        {
            inventory.m_inventory.Remove(item);
        }

        // Only printed here; the game puts the dropped items on the ground.
        Console.WriteLine($"Dropped {amount} {item.m_shared.m_name}");
        return true;
    }
}

public class UIInputHandler : MonoBehaviour
{
}

public class InventoryGrid : MonoBehaviour
{
    private Inventory m_inventory;
    private readonly List<UIInputHandler> m_elements = new List<UIInputHandler>();

    /// <summary>
    /// Shows an inventory: one button for each of its slots, row by row.
    /// </summary>
    public void UpdateInventory(Inventory inventory)
    {
        m_inventory = inventory;
        m_elements.Clear();
        for (int i = 0; i < inventory.m_width * inventory.m_height; i++)
        {
            m_elements.Add(new UIInputHandler());
        }
    }

    public UIInputHandler GetElement(int x, int y)
    {
        return m_elements[y * m_inventory.m_width + x];
    }

    public Vector2i GetButtonPos(GameObject go)
    {
        int index = m_elements.FindIndex(element => element.gameObject == go);
        return index < 0 ? new Vector2i(-1, -1) : new Vector2i(index % m_inventory.m_width, index / m_inventory.m_width);
    }

    /// <summary>
    /// Selects the item in the clicked slot.
    /// </summary>
    public void OnLeftClick(UIInputHandler clickHandler)
    {
        Vector2i pos = GetButtonPos(clickHandler.gameObject);
        ItemDrop.ItemData item = m_inventory.GetItemAt(pos.x, pos.y);
        Console.WriteLine($"Selected slot {pos.x},{pos.y}: {item?.m_shared.m_name ?? "empty"}");
    }
}
