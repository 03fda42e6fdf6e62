using System;
using jp.co.galvivio.Application.RoomManagement;
using UniRx.Async;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// What the item skills of a race share: the shield state, their effects and their room messages.
/// </summary>
public class ItemSkillResolver
{
    const float EffectSeconds = 1.5f;

    /// <summary>
    /// True while a shield protects the local rider.
    /// </summary>
    public bool IsShied { get; set; }

    /// <summary>
    /// Shows the effect prefab at that Resources path in front of the camera, then removes it.
    /// </summary>
    public async UniTask PlayEffect(string effectPath)
    {
        if (string.IsNullOrEmpty(effectPath))
        {
            return;
        }

        var prefab = Resources.Load<GameObject>(effectPath);
        if (prefab == null)
        {
            Debug.LogWarning("No item effect at " + effectPath);
            return;
        }

        var effect = Camera.main != null ? Object.Instantiate(prefab, Camera.main.transform) : Object.Instantiate(prefab);
        await UniTask.Delay(TimeSpan.FromSeconds(EffectSeconds));
        if (effect != null)
        {
            Object.Destroy(effect);
        }
    }

    public void SendItem(ItemSkillData data)
    {
        RoomManager.Instance.GameRoom.Send("item", JsonUtility.ToJson(data),
            () => Debug.Log("Send item " + data.action), Debug.LogError);
    }
}
