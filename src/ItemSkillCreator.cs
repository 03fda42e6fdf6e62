/*
 * Builds a new skill object for a master item type: boost and both slow-down types share the speed
 * skill, shield gets its own, and any other type throws.
 */
using System;
using WELVOVEX;

public class ItemSkillCreator
{
    public IItemSkill CreateItemSkill(MasterItemType itemType)
    {
        switch (itemType)
        {
            case MasterItemType.Boost:
            case MasterItemType.SlowDown:
            case MasterItemType.SlowDown1st:
                return new SpeedItemSkill();
            case MasterItemType.Shield:
                return new ShieldItemSkill();
            default:
                throw new ArgumentOutOfRangeException(nameof(itemType), itemType, "No skill for this item type.");
        }
    }
}
