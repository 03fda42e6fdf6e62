using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// J20: the connect-device screen as the home scene joins it (Scenes.DeviceScreen), opened from a bottom-bar
    /// button, against the trainer of StreamingAssets/Trainer.json; then a scan with no trainer in range.
    /// </summary>
    public class ConnectDeviceJobTests
    {
        const string Row = "Canvas/connectDevicePopup/deviceScroll/content/DeviceItem/btnClick";

        static void Home()
        {
            UIPopupManager._isShowPopup = false;
            Scenes.Build.Object<UIPopupManager>("PopupManager");
            var canvas = Scenes.Build.Canvas();
            var screen = Scenes.Build.Object("connectDevicePopup", canvas, false);
            Scenes.DeviceScreen.Join(screen);
            Scenes.Build.Object<Button>("btnDeviceSetting", canvas).onClick.AddListener(() => screen.SetActive(true));
        }

        [Fact]
        public void ScanConnectReadDisconnectAndDemoRide()
        {
            Player.FreshData();
            Environment.SetEnvironmentVariable("TRAINER_SETTINGS", null);
            float speed = 0, cadence = 0;
            float? watt = null;
            var output = UiScene.Run(() =>
            {
                Home();
                IEnumerator Ride()
                {
                    // The readings of the ride with the trainer; the scene made again after the demo ride is not it.
                    if (watt != null) yield break;
                    // As a ride started with a connected trainer does, then PlayerStats reads the trainer.
                    yield return new WaitUntil(() => BLEManager.Instance.GetWatt() != null);
                    BLEManager.Instance.IsDemo = false;
                    var stats = new PlayerStats();
                    speed = stats.Speed;
                    cadence = stats.Cadence;
                    watt = BLEManager.Instance.GetWatt();
                }
                Scenes.Build.Object<Probe>("Probe").Begin = probe => probe.StartCoroutine(Ride());
            },
                "click Canvas/btnDeviceSetting", "wait 1.5", "show Canvas/connectDevicePopup/deviceScroll",
                "click " + Row, "wait 2", "show Canvas/connectDevicePopup/deviceScroll", "wait 11",
                "click " + Row, "wait 2", "click Canvas/connectDevicePopup/btnDemo", "wait 0.2");

            Assert.Contains("text  \"AFB6119\"", output);
            Assert.Contains("textAddress  \"D4:36:39:6A:1B:2C\"", output);
            Assert.Contains("txtConnectionStatus  \"接続済\"", output);
            Assert.Contains(Math.Round(speed, 2), new[] { 28.5, 30, 26.4 });
            Assert.Contains(Math.Round(cadence, 2), new[] { 85.0, 90, 80 });
            Assert.True(watt > 0);
            Assert.Contains("[BLE] AFB6119 disconnected", output);
            // The demo button opens the ride scene (its older name).
            Assert.DoesNotContain("Scene 'Game' couldn't be loaded", output);

            Player.FreshData();
            Environment.SetEnvironmentVariable("TRAINER_SETTINGS", "NoTrainer.json");
            try
            {
                output = UiScene.Run(Home, "click Canvas/btnDeviceSetting", "wait 31", "show PopupManager");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TRAINER_SETTINGS", null);
            }
            Assert.Contains("message  \"デバイスは検出されませんでした。\"", output);
            Assert.DoesNotContain("AFB6119", output);
        }
    }
}
