using System;

/// <summary>
/// One step of a SequenceRunner: prepared by Initialize, started by Execute, and reporting its end
/// through OnFinish.
/// </summary>
public interface ISequence
{
    event Action OnFinish;

    void Initialize();

    void Execute();
}
