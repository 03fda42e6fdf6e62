using System.Linq;
using UnityEngine;

/// <summary>
/// Changes the local rider's speed by the skill's percentage while active (Boost, SlowDown,
/// SlowDown1st).
/// </summary>
public class SpeedItemSkill : ItemSkill, IItemSyncable
{
    public override void Active()
    {
        LocalPlayer()?.SetItemPercentSpeed(Skill.PercentSpeed, Item.ItemType);
    }

    public override void Deactive()
    {
        LocalPlayer()?.ResetItemPercentSpeed(Item.ItemType);
    }

    public void SyncItem()
    {
        Send(ItemAction.Active);
    }

    static PlayerController LocalPlayer()
    {
        return Object.FindObjectsOfType<PlayerController>().FirstOrDefault(x => x.IsLocalPlayer());
    }
}
