using System.Collections.Generic;
using Networking;
using UniRx.Async;
using UnityEngine;
using WELVOVEX;
using Zenject;

/// <summary>
/// The signed-in player's rank from the server, and the rank icons and ranking-position medals that
/// master data names.
/// </summary>
public class UserRankLevelResolver
{
    [Inject] readonly ConfigDataManager m_configDataManager;

    readonly ReactiveProperty<Sprite> m_rankReactiveProperty = new ReactiveProperty<Sprite>();
    readonly Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// The icon of the player's rank; null while the player has none.
    /// </summary>
    public IReadOnlyReactiveProperty<Sprite> RankReactiveProperty => m_rankReactiveProperty;

    /// <summary>
    /// Null until Load has had an answer.
    /// </summary>
    public PlayerRankLevel PlayerRankLevel { get; private set; }

    public async UniTask Load()
    {
        PlayerRankLevel = await Api.RankLevel.GetPlayerRankLevel();
        m_rankReactiveProperty.Value = PlayerRankLevel == null || PlayerRankLevel.RankId == 0 ? null : GetRankSprite(PlayerRankLevel.RankId);
    }

    public Sprite GetRankSprite(int rankId)
    {
        var rank = m_configDataManager.GetMasterRank(rankId);
        return rank.IsValid ? Load(rank.IconPath) : null;
    }

    /// <summary>
    /// The medal of a ranking position (1 to 3 have one).
    /// </summary>
    public Sprite GetRankIndexSprite(int position)
    {
        var rankLevel = m_configDataManager.GetMasterRankLevel(position);
        return rankLevel.IsValid ? Load(rankLevel.IconPath) : null;
    }

    Sprite Load(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        if (!m_sprites.TryGetValue(path, out var sprite))
        {
            sprite = m_sprites[path] = Resources.Load<Sprite>(path);
        }
        return sprite;
    }
}
