/*
 * Shows challenge effects by instantiating prefabs under a VFX parent and tracking them in
 * cur_model. Each show call first hides every tracked effect and then adds its own. Completion
 * calls start a coroutine that destroys all tracked effects after five seconds, and it also
 * destroys this view when def is still true. Either start method sets def to false, so a view that
 * showed a start effect survives completion. Bind serves views driven by a view model, while the
 * overloads taking a VFX object serve direct callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using System.Linq;
using LucidSightTools;
using System;
using TMPro;

public class ChallengeView : MonoBehaviour
{
    [SerializeField] public Text _challengeName;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _succeedView;
    [SerializeField] private GameObject _failedView;
    [SerializeField] private GameObject Header;

    [SerializeField] private GameObject[] ChallengeVFXs;
    
    [SerializeField] private GameObject[] ChallengeVFXsNotAVG;

    [SerializeField] private List<GameObject> cur_model = new List<GameObject>();
    public bool def = true;
    private GameObject VFXParent;

    private ChallengeViewModel _viewModel;

    public void Bind(ChallengeViewModel viewModel, GameObject vfxParent)
    {
        _viewModel = viewModel;
        VFXParent = vfxParent;

        ShowStartChallenge();

        _viewModel.Completed
            .Subscribe(_ => ShowCompleted(_viewModel.IsSuccess))
            .AddTo(this);
    }

    private void ShowStartChallenge()
    {
        foreach (var item in cur_model)
        {
            item.SetActive(false);
        }
        // Bound views always use ChallengeVFXs[3]; indexes 0 and 1 hold the success and failure
        // effects.
        var _item = Instantiate(ChallengeVFXs[3], VFXParent.transform);
        _item.transform.localPosition = new Vector3(0, 30, 0);
        var _canvasItem = _item.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();
        // Centres the effect's canvas with a width of 250, turns it 180 degrees about Y and resets
        // its scale.
        _canvasItem.pivot = new Vector2(0.5f, 0.5f);
        _canvasItem.sizeDelta = new Vector2(250, 0);
        _canvasItem.localEulerAngles = new Vector3(0, 180f, 0);
        _canvasItem.localScale = Vector3.one;
        cur_model.Add(_item);

        def = false;
    }

    public void ShowStartChallenge(int index, GameObject VFX, bool avg = true)
    {
        foreach (var item in cur_model)
        {
            item.SetActive(false);
        }
        GameObject _item;
        if (avg)
        {
            // ChallengeStart passes 2 to 6 here, so ChallengeVFXs needs at least 7 entries; this
            // branch is not clamped.
            _item = Instantiate(ChallengeVFXs[index], VFX.transform);
        }
        else
        {
            // Clamped to the last entry. For example, index 6 with 4 entries picks index 3.
            _item = Instantiate(ChallengeVFXsNotAVG[Mathf.Min(index, ChallengeVFXsNotAVG.Length - 1)], VFX.transform);
        }
        _item.transform.localPosition = new Vector3(0, 30, 0);
        var _canvasItem = _item.GetComponentInChildren<Canvas>().gameObject.GetComponent<RectTransform>();
        _canvasItem.pivot = new Vector2(0.5f, 0.5f);
        _canvasItem.sizeDelta = new Vector2(250, 0);
        _canvasItem.localEulerAngles = new Vector3(0, 180f, 0);
        _canvasItem.localScale = Vector3.one;
        cur_model.Add(_item);

        def = false;
    }

    public void ShowCompleted(bool isSuccess)
    {
        foreach (var item in cur_model)
        {
            item.SetActive(false);
        }
        GameObject _item;
        if (isSuccess)
        {
            _item = Instantiate(ChallengeVFXs[0], VFXParent.transform);
        }
        else
        {
            _item = Instantiate(ChallengeVFXs[1], VFXParent.transform);
        }

        _item.transform.localPosition = new Vector3(0, 0, -200);
        if (!isSuccess)
        {
            _item.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
        }
        cur_model.Add(_item);

        StartCoroutine(ClearObject());
    }

    public void ShowCompleted(bool isSuccess, GameObject VFX)
    {
        foreach (var item in cur_model)
        {
            item.SetActive(false);
        }
        GameObject _item;
        if (isSuccess)
        {
            _item = Instantiate(ChallengeVFXs[0], VFX.transform);
        }
        else
        {
            _item = Instantiate(ChallengeVFXs[1], VFX.transform);
        }

        // This overload places the effect 100 higher than the bound one and lifts the failure
        // effect's first child to 450.
        _item.transform.localPosition = new Vector3(0, 100, -200);
        if (!isSuccess)
        {
            _item.transform.GetChild(0).localPosition = new Vector3(0, 450, 0);
        }
        cur_model.Add(_item);

        StartCoroutine(ClearObject());
    }

    public void OnOffHeader(bool st)
    {
        Header.SetActive(st);
    }

    IEnumerator ClearObject()
    {
        yield return new WaitForSeconds(5);

        // Every tracked object is destroyed, including start effects that were only hidden.
        foreach (var item in cur_model)
        {
            Destroy(item);
        }
        cur_model.Clear();

        if (def)
        {
            // Self-destruction waits until the end of the frame after the effects are destroyed.
            yield return new WaitForEndOfFrame();
            Destroy(gameObject);
        }
    }
}
