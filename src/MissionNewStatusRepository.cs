/*
 * Records which daily missions have been seen, keeping the data in PlayerPrefs and exposing a
 * reactive "new mission" indicator. Set stores the seen mission ids as the current container and
 * as this user's entry in a per-user dictionary. Load copies that entry back when no current
 * container exists. CheckStatus raises the stored flag when a daily mission is missing from the
 * container, and HasNewMission ORs that flag with an in-memory completion flag before pushing the
 * result to observers.
 */
using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using UnityEngine;

public class MissionNewStatusRepository: PlayerPrefsRepository, IReadOnlyMissionStatusRepository, System.IDisposable, IRestorable
{
    const string HasNewMissionItemKey = "HasNewMissionItemKey";
    const string MissionDictionaryKey = "MissionContainerList";
    const string MissionContainerKey = "MissionContainer";
    
    string m_MissionDataBackupString;

    /// <summary>
    /// In-memory only and not persisted; Set and SetStatus assign it.
    /// </summary>
    bool hasMissionComplete;

    Dictionary<int, int[]> MissionDictionary => ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(MissionDictionaryKey, "{}");

    int[] MissionContainer 
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(MissionContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set(MissionContainerKey, value);
    }

    readonly ReactiveProperty<bool> m_missionReactiveProperty = new ReactiveProperty<bool>();
    
    public IReadOnlyReactiveProperty<bool> MissionItemReactiveProperty => m_missionReactiveProperty;

    public bool HasNewMissionItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasNewMissionItemKey, false);

    /// <summary>
    /// Reading this getter also pushes the combined value to observers.
    /// </summary>
    public bool HasNewMission
    {
        get
        {
            m_missionReactiveProperty.Value = HasNewMissionItem || hasMissionComplete;
            return m_missionReactiveProperty.Value;
        }
    }

    public void Load(int userId)
    {
        if (!PlayerPrefs.HasKey(MissionContainerKey)
            && MissionDictionary.TryGetValue(userId, out var savedMissionContainer))
        {
            MissionContainer = savedMissionContainer;
       }
    }

    /// <summary>
    /// Stops at the first daily mission missing from the container. The flag is written false when
    /// all are present or the list is empty.
    /// </summary>
    public void CheckStatus()
    {
        var hasMissionItem = false;
        foreach (var playerMission in RuntimeData.dailyPlayerMissions)
        {
            if (!Get(playerMission.missionId))
            {
                hasMissionItem = true;
                break;
            }
        }

        ((IPlayerPrefsRepository)this).SetBool(HasNewMissionItemKey, hasMissionItem);
        var _ = HasNewMission;
    }

    public void Backup()
    {
        m_MissionDataBackupString = PlayerPrefs.GetString(MissionDictionaryKey, "{}");
    }

    public void Dispose()
    {
        m_missionReactiveProperty.Dispose();
    }

    public bool Get(int missionId)
    {
        return MissionContainer.Contains(missionId);
    }

    /// <summary>
    /// Order: replace the container, lower the stored flag, refresh the reactive value, then save
    /// under the current user's id.
    /// </summary>
    public void Set(int[] missionIds, bool hasNewComplete = false)
    {
        MissionContainer = missionIds;
        ((IPlayerPrefsRepository)this).SetBool(HasNewMissionItemKey, false);
        hasMissionComplete = hasNewComplete;
        var _ = HasNewMission;

        Save(RuntimeData.user.info.userId, missionIds);
    }

    /// <summary>
    /// Pushes status alone, not ORed with the stored flag, until HasNewMission is read again.
    /// </summary>
    public void SetStatus(bool status)
    {
        hasMissionComplete = status;
        m_missionReactiveProperty.Value = status;
    }
    
    public void Restore()
    {
        PlayerPrefs.SetString(MissionDictionaryKey, m_MissionDataBackupString);
    }

    /// <summary>
    /// The dictionary is kept, so Load can later restore this user's container.
    /// </summary>
    public void DeleteData()
    {
        PlayerPrefs.DeleteKey(MissionContainerKey);
        PlayerPrefs.DeleteKey(HasNewMissionItemKey);
    }

    /// <summary>
    /// Replaces only this user's entry; the ?? covers a null result from Get.
    /// </summary>
    public void Save(int userId, int[] missionIds)
    {
        var missionContainerList = MissionDictionary ?? new Dictionary<int, int[]>();
        missionContainerList[userId] = missionIds;
        ((IPlayerPrefsRepository)this).Set(MissionDictionaryKey, missionContainerList);
    }
}
