/*
 * Sets a button's interactable flag as one step of a sequence and raises OnFinish at once, so a
 * chained next step starts inside the same Execute call.
 */
using System;
using UnityEngine.UI;

public class ChangeButtonStatus : ISequence
{
    public event Action OnFinish;
    private Button _button;
    private bool interactable;

    public ChangeButtonStatus(Button button, bool interactable)
    {
        _button = button;
        this.interactable = interactable;
    }

    public void Initialize()
    {
        
    }
    
    public void Execute()
    {
        _button.interactable = interactable;
        Finish();
    }

    public void Finish()
    {
        OnFinish?.Invoke();
    }
}
