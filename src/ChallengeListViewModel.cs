/*
 * Drives a single ChallengeView from game room events and keeps a reactive collection of challenge
 * view models. Start subscribes to the room's start and complete events. In the two multiplayer
 * drive modes it also creates one unbound view, shows the container and requests the challenge
 * list. Start events pick an effect by target value, and complete events show success or failure.
 * The nested ChallengeService turns room DTO events into Challenge objects and result tuples, and
 * OnDestroy unsubscribes from both event sources.
 */
using jp.co.galvivio.Application.RoomManagement;
using LucidSightTools;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class ChallengeListViewModel : MonoBehaviour
{
    public interface IChallengeService
    {
        event Action<Challenge> ChallengeStarted;
        event Action<(ChallengeId challengeId, bool isSuccess)> ChallengeCompleted;
    }

    public class ChallengeService : IChallengeService, IDisposable
    {
        /// <summary>
        /// The constructor subscribes to the room; Dispose removes those handlers.
        /// </summary>
        public readonly GameRoom _gameRoom;
        public event Action<Challenge> ChallengeStarted;
        public event Action<(ChallengeId challengeId, bool isSuccess)> ChallengeCompleted;

        public ChallengeService(GameRoom gameRoom)
        {
            _gameRoom = gameRoom;

            _gameRoom.ChallengeStartEventReceived += HandleChallengeStartEventReceived;
            _gameRoom.ChallengeFinishEventReceived += HandleChallengeFinishEventReceived;
        }

        private void HandleChallengeStartEventReceived(ChallengeDto dto)
        {
            ChallengeStarted?.Invoke(new Challenge
            {
                Id = (ChallengeId)dto.id,
                Name = RuntimeData.challenges.data[0].name,
                EndTime = dto.endTime,
                Current = dto.current,
            });
        }

        private void HandleChallengeFinishEventReceived(ChallengeDto dto)
        {
            ChallengeCompleted?.Invoke(((ChallengeId)dto.id, dto.success));
        }

        public void Dispose()
        {
            if(_gameRoom != null)
            {
                _gameRoom.ChallengeStartEventReceived -= HandleChallengeStartEventReceived;
                _gameRoom.ChallengeFinishEventReceived -= HandleChallengeFinishEventReceived;
            }
        }
    }

    private const string Speed = "speed";
    private const string Time = "time";

    private List<int> listSPChallenge;
    private IChallengeService _challengeService;

    private VideoTimeService videoTime;


    private ChallengeView challengeView;

    private ChallengeView prefabChallenge;
    
    private ChallengeListView challengeListView;

    public IReadOnlyReactiveCollection<ChallengeViewModel> ChallengeViewModels => _challengeViewModels;
    public IReadOnlyReactiveProperty<bool> Activated => _activated;

    private IReactiveCollection<ChallengeViewModel> _challengeViewModels = new ReactiveCollection<ChallengeViewModel>();

    private IReactiveProperty<bool> _activated = new ReactiveProperty<bool>();

    

    private async void Start()
    {
        // Targets 20 to 60 in steps of 10, the same values ChallengeStart handles.
        var defaultSPChallenge = new int[] { 20, 30, 40, 50, 60 };
        listSPChallenge = new List<int>(defaultSPChallenge);

        videoTime = FindObjectOfType<VideoTimeService>();

        challengeListView = GetComponent<ChallengeListView>();

        RoomManager.Instance.GameRoom.OnChalengeStart += ChallengeStart;
        RoomManager.Instance.GameRoom.OnChallengeComplete += ChallengeComplete;

        // Only these two modes create the challengeView that ChallengeStart and ChallengeComplete
        // draw into.
        if(RoomManager.mode == GameConstants.GameMode.DRIVE_WITH_MULTIPLAY_OBA || RoomManager.mode == GameConstants.GameMode.DRIVE_WITH_MULTIPLAY)
        {
            challengeView = challengeListView.InstantiateChallenge();
            challengeListView.OnOffChallenge(true);
            // Start is async void, so this await only delays the end of Start; the result is not
            // used here.
            await Networking.Api.Challenge.GetChallengeList();
        }
    }

    private void OnDestroy()
    {
        if (_challengeService != null)
        {
            _challengeService.ChallengeStarted -= OnChallengeStarted;
            _challengeService.ChallengeCompleted -= OnChallengeCompleted;
        }

        // Unity's bool conversion of Instance is false once the manager is destroyed, which guards
        // teardown order.
        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
        {
            RoomManager.Instance.GameRoom.OnChalengeStart -= ChallengeStart;
            RoomManager.Instance.GameRoom.OnChallengeComplete -= ChallengeComplete;
        }

        _challengeViewModels?.Clear();
    }

   
    public void ChallengeStart(ChallengeStartData res)
    {
        // Each listed target maps to effect index target/10; for example, 40 gives index 4. The
        // flag is true only when calculatorMethod exactly equals "AVARAGE", which selects
        // ChallengeVFXs over ChallengeVFXsNotAVG. Any other target shows the header with the
        // challenge name and no effect.
        switch (res.target)
        {
            case 20:
                challengeView.ShowStartChallenge(2, challengeListView.VFXParent, res.calculatorMethod == "AVARAGE");
                break;
            case 30:
                challengeView.ShowStartChallenge(3, challengeListView.VFXParent, res.calculatorMethod == "AVARAGE");
                break;
            case 40:
                challengeView.ShowStartChallenge(4, challengeListView.VFXParent, res.calculatorMethod == "AVARAGE");
                break;
            case 50:
                challengeView.ShowStartChallenge(5, challengeListView.VFXParent, res.calculatorMethod == "AVARAGE");
                break;
            case 60:
                challengeView.ShowStartChallenge(6, challengeListView.VFXParent, res.calculatorMethod == "AVARAGE");
                break;
            default:
                challengeView.OnOffHeader(true);
                challengeView._challengeName.text = res.name;
                break;
        }
    }

    public void ChallengeComplete(ChallengeCompleteData res)
    {
        // The header is hidden before the result effect, which ChallengeView removes after five
        // seconds.
        challengeView.OnOffHeader(false);
        challengeView.ShowCompleted(res.isSuccess, challengeListView.VFXParent);
    }

    private void OnChallengeStarted(Challenge challenge)
    {
        _challengeViewModels.Add(new ChallengeViewModel(challenge));
    }

    private void OnChallengeCompleted((ChallengeId challengeId, bool isSuccess) payload)
    {
        // An id with no matching model gives null, so its completion is ignored.
        var viewModel = _challengeViewModels.FirstOrDefault(x => x.Id == payload.challengeId);
        viewModel?.MarkCompleted(payload.isSuccess);
    }
}
