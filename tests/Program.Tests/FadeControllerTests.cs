/*
 * Runs FadeController's fade-in, transit and two fade-outs one after another from a coroutine on a
 * probe object inside a UI scene. Each step logs the screens' name, active flag and alpha, and the
 * test then compares the whole log in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class FadeControllerTests
    {
        /// <summary>
        /// The alpha part prints empty when the object has no CanvasGroup.
        /// </summary>
        static string State(GameObject go) => $"{go.name}:{go.activeSelf}:{go.GetComponent<CanvasGroup>()?.alpha}";

        [Fact]
        public void FadesShowAndHideScreensThenCallBack()
        {
            Player.FreshData();
            var log = new List<string>();

            UiScene.Run(() =>
            {
                var a = Scenes.Build.Object("A", null, false);
                var b = Scenes.Build.Object("B", null, false);
                IEnumerator Flow()
                {
                    var fade = FadeController.Instance;
                    yield return fade.ScreenFadeIn(a, 0f, () => log.Add("in " + State(a)));
                    yield return fade.ScreenTransit(a, b, true);
                    log.Add("transit " + State(a) + " " + State(b));
                    // With false, B stays active at alpha 0; the next call, with true, also
                    // deactivates it.
                    yield return fade.ScreenFadeOut(b, false, 0f, () => log.Add("out kept " + State(b)));
                    yield return fade.ScreenFadeOut(b, true, 0f, () => log.Add("out " + State(b)));
                }
                Scenes.Build.Object<Probe>("Probe").Begin = probe => probe.StartCoroutine(Flow());
            }, "wait 2");

            Assert.Equal(new[] { "in A:True:1", "transit A:False:0 B:True:1", "out kept B:True:0", "out B:False:0" }, log);
        }
    }
}
