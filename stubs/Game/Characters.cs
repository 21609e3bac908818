/*
 * Stand-in for the host game's characters: damage with its attacker, a humanoid that wears one
 * item per armour type, and the player with its inventory, saved custom data, message output and
 * minor action queue. The fields the host sets (attacking, dodging, swimming and so on) stand for
 * what the game's own systems would decide.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EffectList
{
}

public class HitData
{
    public float m_damage;
    public Character m_attacker;

    public Character GetAttacker() => m_attacker;
    public bool HaveAttacker() => m_attacker != null;
    public float GetTotalDamage() => m_damage;
}

public class Character : MonoBehaviour
{
    public Action<float, Character> m_onDamaged;

    protected Vector3 m_moveDir = Vector3.zero;
    public bool m_dead;
    public bool m_swimming;
    public bool m_onGround = true;
    public bool m_teleporting;
    public bool m_inCutscene;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        // The game sends damage through a networked call and applies it. Here the hit only reaches
        // m_onDamaged, and no health is changed.
        RPC_Damage(0L, hit);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RPC_Damage(long sender, HitData hit)
    {
        m_onDamaged?.Invoke(hit.GetTotalDamage(), hit.GetAttacker());
    }

    public void SetMoveDir(Vector3 dir) => m_moveDir = dir;
    public Vector3 GetMoveDir() => m_moveDir;
    public bool IsDead() => m_dead;
    public bool IsSwimming() => m_swimming;
    public bool IsOnGround() => m_onGround;
    public virtual bool IsTeleporting() => m_teleporting;
    public virtual bool InCutscene() => m_inCutscene;
}

public class Humanoid : Character
{
    protected Inventory m_inventory = new Inventory("Inventory", null, 8, 4);
    public EffectList m_equipStartEffects = new EffectList();
    public bool m_attacking;
    public bool m_dodging;

    public Inventory GetInventory() => m_inventory;
    public bool InAttack() => m_attacking;
    public virtual bool InDodge() => m_dodging;

    /// <summary>Wears an item from the inventory, taking off whatever of its type was worn.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        // Only worn items of the same item type are taken off, and triggerEquipEffects is ignored.
        // The game's rules for two-handed weapons, ammo and equip effects are not followed.
        if (item == null || !m_inventory.ContainsItem(item)) return false;
        foreach (ItemDrop.ItemData worn in m_inventory.GetAllItems())
        {
            if (worn != item && worn.m_equipped && worn.m_shared.m_itemType == item.m_shared.m_itemType) worn.m_equipped = false;
        }
        item.m_equipped = true;
        m_inventory.Changed();
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null || !item.m_equipped) return;
        item.m_equipped = false;
        m_inventory.Changed();
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public Dictionary<string, string> m_customData = new Dictionary<string, string>();

    private readonly List<MinorActionData> m_actionQueue = new List<MinorActionData>();

    public class MinorActionData
    {
        public enum ActionType { Equip, Unequip, Reload }

        public ActionType m_type;
        public ItemDrop.ItemData m_item;
        public string m_progressText = string.Empty;
        public float m_time;
        public float m_duration;
        public string m_animation = string.Empty;
        public EffectList m_startEffect;
    }

    /// <summary>
    /// The body is empty, unlike the game's, which sets the player up after spawning.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned(bool spawnValkyrie)
    {
    }

    private void Update()
    {
        if (this == m_localPlayer) UpdateActionQueue(Time.deltaTime);
    }

    /// <summary>Counts the first action's time; once it has run, removes it and carries it out.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateActionQueue(float dt)
    {
        if (m_actionQueue.Count == 0) return;
        MinorActionData action = m_actionQueue[0];
        action.m_time += dt;
        if (action.m_time < action.m_duration) return;
        m_actionQueue.RemoveAt(0);
        if (action.m_type == MinorActionData.ActionType.Equip) EquipItem(action.m_item);
        else if (action.m_type == MinorActionData.ActionType.Unequip) UnequipItem(action.m_item);
    }

    public void QueueEquipAction(ItemDrop.ItemData item)
    {
        m_actionQueue.Add(new MinorActionData { m_type = MinorActionData.ActionType.Equip, m_item = item, m_duration = item.m_shared.m_equipDuration });
    }

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }
}
