using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UniRx.Async;
using UnityEngine;
using WELVOVEX;

/// <summary>
/// The race items of the local rider: loads the skill of a master item and uses an item. Using one spends it on the
/// server; an item for the rider itself runs its skill at once, an item against the rivals goes to the game room
/// (the others are hit by it).
/// </summary>
public class ItemSkillController
{
    private readonly ConfigDataManager configDataManager;
    private readonly ItemSkillResolver resolver;
    private readonly Dictionary<int, IItemSkill> skills = new Dictionary<int, IItemSkill>();

    public ItemSkillController(ConfigDataManager configDataManager, ItemSkillResolver resolver)
    {
        this.configDataManager = configDataManager;
        this.resolver = resolver;
    }

    /// <summary>Loads the skill of every master item.</summary>
    public void LoadAll()
    {
        var items = configDataManager.masterItemContainer?.IdIndexer.Keys ?? Enumerable.Empty<int>();
        foreach (var id in items)
        {
            Load(id);
        }
    }

    /// <summary>The skill of that master item, loaded once; null for an item without a skill.</summary>
    public IItemSkill Load(int itemId)
    {
        if (skills.TryGetValue(itemId, out var skill))
        {
            return skill;
        }
        var item = configDataManager.GetMasterItem(itemId);
        if (!item.IsValid || item.ItemType == MasterItemType.None)
        {
            return null;
        }
        skill = new ItemSkillCreator().CreateItemSkill(item.ItemType);
        skill.Load(item, configDataManager.GetMasterItemSkill(item.ItemSkillId));
        skills[itemId] = skill;
        return skill;
    }

    public async UniTask<bool> Use(int itemId)
    {
        var item = configDataManager.GetMasterItem(itemId);
        var local = SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker;
        if (!item.IsValid || local == null)
        {
            return false;
        }

        var result = await Networking.Api.Customize.UseSpecialItem(new PutUseItemRequest.PutObject { Id = itemId });
        if (!result.Item1)
        {
            Debug.LogError("Can't use item " + itemId + ": " + result.Item2);
            return false;
        }
        var owned = RuntimeData.user.info.garage.items?.FirstOrDefault(x => x.id == itemId);
        if (owned != null && owned.quantity > 0)
        {
            owned.quantity--;
        }

        var player = local.controller.Player;
        var data = new ItemSkillData
        {
            id = itemId,
            userId = (int)player.userId,
            rank = player.rank,
            sessionId = player.sessionId,
            action = ItemAction.Use,
        };
        if (configDataManager.GetMasterItemSkill(item.ItemSkillId).Target == MasterTargetType.PlayerSelf)
        {
            Load(itemId)?.Recevie(resolver, data, null, null, new CancellationTokenSource());
        }
        else
        {
            resolver.SendItem(data);
        }
        Debug.Log("Use item " + itemId);
        return true;
    }
}
