using System;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using Networking.v1_0.StoreInfo;
using static Networking.Api;

/// <summary>
/// The subscription: buying a plan, a gift code and cancelling. A plan is paid on the payment page
/// in the web view, as the point packs are: the server registers the purchase and names the
/// transaction, and the payment counts only once the page reaches the success address. After each
/// step the server's subscription check is asked and the profile reloaded, so RuntimeData.isPremium
/// shows what the server has recorded, never what the client hoped for.
/// </summary>
public class IAPManager : SingletonMonoBehaviour<IAPManager>
{
    [SerializeField] private GameObject paymentPanel;
    [SerializeField] private CanvasWebViewPrefab paymentWebView;
    [SerializeField] private Button btnClosePayment;

    private bool paymentClosed;

    private void Start()
    {
        paymentPanel.SetActive(false);
        btnClosePayment.onClick.AddListener(() => paymentClosed = true);
    }

    /// <summary>
    /// onSubscribed gets the id of the user's subscription, and is called only when the check says
    /// the user is a member after the payment page has closed.
    /// </summary>
    public void BuySubscription(Plan plan, Action<int> onSubscribed)
    {
        BuySubscriptionAsync(plan, onSubscribed).Forget();
    }

    private async UniTask BuySubscriptionAsync(Plan plan, Action<int> onSubscribed)
    {
        if (plan == null)
        {
            ShowPopup("現在購入できるプランがありません。");
            return;
        }
        var payment = await Store.RegisterSubscription(new PostSubscriptionRegisterRequest.PostObject { PlanId = plan.id });
        if (payment == null)
        {
            ShowPopup("購入を開始できませんでした。");
            return;
        }

        Debug.Log($"Subscription {plan.name}: payment {payment.code}");
        await OpenPayment(payment.code);

        if (await CheckSubscription())
        {
            ShowPopup("サブスクリプションの購入が完了しました。");
            onSubscribed?.Invoke(RuntimeData.user.info.subscription != null ? RuntimeData.user.info.subscription.id : plan.id);
        }
        else
        {
            ShowPopup("お支払いを確認できませんでした。");
        }
    }

    /// <summary>
    /// Shows the payment page until it reaches the success address or the player closes it.
    /// </summary>
    private async UniTask OpenPayment(string code)
    {
        paymentClosed = false;
        paymentPanel.SetActive(true);
        await paymentWebView.WaitUntilInitialized();
        paymentWebView.WebView.LoadUrl(Config.Domain + "api/transaction/payment?access_token=" + RuntimeData.user.AccessToken + "&code=" + code);
        await UniTask.WaitUntil(() => paymentClosed || paymentWebView.WebView.Url.Contains(Config.Domain + "api/transaction/success"));
        paymentPanel.SetActive(false);
    }

    /// <summary>
    /// Returns the server's Success flag. A code that works makes the check and the profile reload
    /// run before the caller reads RuntimeData.isPremium.
    /// </summary>
    public async UniTask<bool> SubscriptionByGiftCode(PostSubscriptionGiftCode.PostObject post)
    {
        var success = await Store.SubscriptionByGiftCode(post);
        if (success)
        {
            await CheckSubscription();
        }
        return success;
    }

    /// <summary>
    /// Asks before cancelling. Only an active subscription can be cancelled; the server refuses
    /// otherwise.
    /// </summary>
    public void CancelSubscription()
    {
        UIPopupYesNo.Open("サブスクリプションを解約しますか？", () => Cancel().Forget()).SetTitle("サブスクリプション");
    }

    private async UniTask Cancel()
    {
        var platform = RuntimeData.RuntimePlatform == Platforms.iOS ? PatchSubscriptionCancelRequest.PlatformType.IOS
            : RuntimeData.RuntimePlatform == Platforms.Android ? PatchSubscriptionCancelRequest.PlatformType.ANDROID
            : PatchSubscriptionCancelRequest.PlatformType.WEB;
        var cancelled = await Store.CancelSubscription(platform);
        await CheckSubscription();
        ShowPopup(cancelled ? "サブスクリプションを解約しました。" : "有効なサブスクリプションがありません。");
    }

    /// <summary>
    /// The server's subscription check, then the profile, whose subscription status the check
    /// stands on and RuntimeData.isPremium reads.
    /// </summary>
    public async UniTask<bool> CheckSubscription()
    {
        var isMember = await Store.CheckSubscriptionStaus();
        await User.GetUserInfo();
        Debug.Log($"Subscription check: member {isMember}, premium {RuntimeData.isPremium}");
        return isMember;
    }

    private static void ShowPopup(string message)
    {
        // By name, so the answer shows even while the confirmation popup is still flagged as shown.
        UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", message).SetTitle("サブスクリプション");
    }
}
