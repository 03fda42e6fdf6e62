/*
 * Exposes a reactive flag, its current value, and a flag per mission id.
 */
using WELVOVEX;

public interface IReadOnlyMissionStatusRepository
{
    IReadOnlyReactiveProperty<bool> MissionItemReactiveProperty { get; }

    bool HasNewMission { get; }

    bool Get(int missionId);
}
