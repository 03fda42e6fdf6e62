/*
 * Runs several sequence steps one after another and is itself a step. Initialize initializes every
 * step and wires each step's OnFinish to the next step's Execute. Execute starts the first step,
 * and the last step's finish raises the runner's own OnFinish. Initialize must be called once
 * before Execute.
 */
using System;
using UnityEngine;

public class SequenceRunner : ISequence
{
    private ISequence[] _sequences;
    private ISequence _root;
    
    
    public SequenceRunner(ISequence[] sequences)
    {
        _sequences = sequences;
    }
    
    public event Action OnFinish;
    
    public void Initialize()
    {
        if (_sequences.Length > 0)
        {
            _root = _sequences[0];

            // Initialize every sequence
            for (int i = 0; i < _sequences.Length; i++)
            {
                _sequences[i].Initialize();
            }

            // If _sequences.Length == 1 -> set OnFinish for _root
            if (_sequences.Length == 1) {
                _root.OnFinish += Finish;
            }
            // If _sequences.Length > 1
            else
            {
                // Start the next sequence when the current one finishes
                for (int i = 0; i < _sequences.Length-1; i++)
                {
                    // With steps A, B and C, this wires A to B and B to C, and C is wired to
                    // Finish below.
                    _sequences[i].OnFinish += _sequences[i + 1].Execute;
                }

                _sequences[_sequences.Length - 1].OnFinish += Finish;
            }

        }
    }

    public void Execute()
    {
        _root.Execute();
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}
