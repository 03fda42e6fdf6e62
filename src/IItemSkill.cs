using System;
using System.Threading;
using WELVOVEX;

public interface IItemSkill
{
    void Load(MasterItem item, MasterItemSkill skill);

    /// <summary>
    /// Runs the loaded skill on the local rider, who has been hit by it. onUpdateTimeCount gets
    /// the seconds left, onFinish is called when it ends.
    /// </summary>
    void Recevie(ItemSkillResolver resolver, ItemSkillData data, Action<int> onUpdateTimeCount, Action onFinish, CancellationTokenSource cancellationTokenSource);
}
