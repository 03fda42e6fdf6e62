using System.Collections;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class UIPopupManagerTests
    {
        [Fact]
        public void OnlyOneOkPopupIsShownAtATime()
        {
            Player.FreshData();
            UIPopupBase first = null, second = null, third = null;
            var okClicked = false;

            var output = UiScene.Run(() =>
            {
                // The flag is static and would otherwise carry an open popup over from an earlier
                // test.
                UIPopupManager._isShowPopup = false;
                Scenes.Build.Object<UIPopupManager>("PopupManager");
                IEnumerator Flow()
                {
                    first = UIPopupManager.CreatePopup<UIPopupBase>("first", () => okClicked = true);
                    // Asked for while the first popup is still open, so CreatePopup returns null.
                    second = UIPopupManager.CreatePopup<UIPopupBase>("second");
                    yield return new WaitUntil(() => okClicked);
                    // Gives the first popup time to close before the third is asked for.
                    yield return new WaitForSeconds(0.5f);
                    third = UIPopupManager.CreatePopup<UIPopupBase>("third");
                }
                Scenes.Build.Object<Probe>("Probe").Begin = probe => probe.StartCoroutine(Flow());
            }, "wait 0.1", "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes", "wait 1", "show PopupManager");

            Assert.NotNull(first);
            Assert.Null(second);
            Assert.True(okClicked);
            Assert.NotNull(third);
            Assert.Contains("\"third\"", output);
            Assert.DoesNotContain("\"first\"", output);
            Assert.Contains("\"OK\"", output);
        }
    }
}
