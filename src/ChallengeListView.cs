/*
 * Creates one ChallengeView per ChallengeViewModel under a container. It covers models already
 * present at bind time and ones added later, and passes the shared VFX parent to each. It can also
 * create an unbound view and show or hide the container.
 */
using UniRx;
using UnityEngine;

public class ChallengeListView : MonoBehaviour
{
    [SerializeField] private Transform _challengeViewContainer;
    [SerializeField] private ChallengeView _challengeViewPrefab;

    [SerializeField] public GameObject VFXParent;


    private ChallengeListViewModel _viewModel;

    private void Awake()
    {
        // Requires a ChallengeListViewModel on the same GameObject.
        Bind(GetComponent<ChallengeListViewModel>());
    }

    public void Bind(ChallengeListViewModel viewModel)
    {
        _viewModel = viewModel;

        // AddTo(this) disposes the subscription when this component is destroyed.
        _viewModel.Activated
            .Subscribe(v =>
            {
            })
            .AddTo(this);

        // ObserveAdd reports only later additions, so existing models must be handled first or
        // they would get no view.
        if(_viewModel.ChallengeViewModels.Count > 0)
            foreach (var viewModel2 in _viewModel.ChallengeViewModels)
            {
                HandleAdd(viewModel2);
            }


        _viewModel.ChallengeViewModels.ObserveAdd()
            .Subscribe(HandleAdd)
            .AddTo(this);
    }

    private void HandleAdd(CollectionAddEvent<ChallengeViewModel> addEvent)
    {
        HandleAdd(addEvent.Value);
    }

    private void HandleAdd(ChallengeViewModel viewModel)
    {
        Instantiate(_challengeViewPrefab, _challengeViewContainer)
            .Bind(viewModel, VFXParent);
    }

    public ChallengeView InstantiateChallenge()
    {
        // The view is returned without Bind, so the caller drives it through its public show
        // methods.
        return Instantiate(_challengeViewPrefab, _challengeViewContainer);
    }

    public void OnOffChallenge(bool status)
    {
        _challengeViewContainer.gameObject.SetActive(status);
    }
}
