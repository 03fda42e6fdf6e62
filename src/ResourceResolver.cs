using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Sprites named by master data, loaded once and kept.
/// </summary>
public class ResourceResolver
{
    [Inject] readonly ConfigDataManager m_configDataManager;

    readonly Dictionary<int, Sprite> m_rewardThumbs = new Dictionary<int, Sprite>();

    /// <summary>
    /// The icon of the master reward; null for a reward that master data does not have.
    /// </summary>
    public Sprite GetRewardThumb(int rewardId)
    {
        if (m_rewardThumbs.TryGetValue(rewardId, out var cached))
        {
            return cached;
        }

        var reward = m_configDataManager.GetMasterReward(rewardId);
        var sprite = reward.IsValid && !string.IsNullOrEmpty(reward.IconPath) ? Resources.Load<Sprite>(reward.IconPath) : null;
        m_rewardThumbs[rewardId] = sprite;
        return sprite;
    }
}
