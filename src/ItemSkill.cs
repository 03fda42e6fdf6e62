using System;
using System.Threading;
using UniRx.Async;
using WELVOVEX;

/// <summary>
/// A skill of a master item. When it hits the local rider it plays its effect, tells the room, is
/// active for the skill's duration while the seconds count down, then ends and tells the room. A
/// new hit while it runs starts it again.
/// </summary>
public abstract class ItemSkill : IItemSkill
{
    protected MasterItem Item { get; private set; }
    protected MasterItemSkill Skill { get; private set; }
    protected ItemSkillResolver Resolver { get; private set; }
    protected ItemSkillData Data { get; private set; }

    public bool IsRunning { get; private set; }

    CancellationTokenSource m_running;

    public void Load(MasterItem item, MasterItemSkill skill)
    {
        Item = item;
        Skill = skill;
    }

    public void Recevie(ItemSkillResolver resolver, ItemSkillData data, Action<int> onUpdateTimeCount, Action onFinish, CancellationTokenSource cancellationTokenSource)
    {
        Resolver = resolver;
        Data = data;
        m_running?.Cancel();
        m_running = cancellationTokenSource;
        Run(onUpdateTimeCount, onFinish, cancellationTokenSource.Token).Forget();
    }

    public abstract void Active();

    public abstract void Deactive();

    async UniTask Run(Action<int> onUpdateTimeCount, Action onFinish, CancellationToken token)
    {
        await Resolver.PlayEffect(Skill.EffectPath);
        if (token.IsCancellationRequested)
        {
            return;
        }

        IsRunning = true;
        Active();
        Send(ItemAction.Hit);
        try
        {
            for (var remaining = Skill.Duration; remaining > 0; remaining--)
            {
                onUpdateTimeCount?.Invoke(remaining);
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: token);
            }
        }
        catch (OperationCanceledException)
        {
            // A newer hit runs the skill now.
            return;
        }

        IsRunning = false;
        Deactive();
        Send(ItemAction.Finish);
        onUpdateTimeCount?.Invoke(0);
        onFinish?.Invoke();
    }

    protected void Send(ItemAction action)
    {
        Resolver?.SendItem(new ItemSkillData
        {
            id = Data.id,
            userId = Data.userId,
            rank = Data.rank,
            sessionId = Data.sessionId,
            action = action,
        });
    }
}
