/*
 * Runs the connect-device screen end to end from scripted commands. One test goes from the home
 * scene through scan, connect, live readings, disconnect and the demo ride against the configured
 * trainer. The other builds a bare home with Scenes.Build and scans with a trainer file that finds
 * nothing. TRAINER_SETTINGS picks the trainer file and is process-wide, so each test sets it
 * before running, and the second clears it again in finally.
 */
using System;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// J20 from the start: the home scene's connect-device screen against the trainer of StreamingAssets/Trainer.json;
    /// then, on the screen as Scenes.DeviceScreen joins it, a scan with no trainer in range.
    /// </summary>
    public class ConnectDeviceJobTests
    {
        static void Home()
        {
            // The popup flag is static and would otherwise carry over from an earlier test in the
            // same process.
            UIPopupManager._isShowPopup = false;
            Scenes.Build.Object<UIPopupManager>("PopupManager");
            var canvas = Scenes.Build.Canvas();
            // The popup is built inactive, and only the button below shows it.
            var screen = Scenes.Build.Object("connectDevicePopup", canvas, false);
            Scenes.DeviceScreen.Join(screen);
            Scenes.Build.Object<Button>("btnDeviceSetting", canvas).onClick.AddListener(() => screen.SetActive(true));
        }

        [Fact]
        public void J20_ScanConnectReadDisconnectAndDemoRideFromTheHome()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            Environment.SetEnvironmentVariable("TRAINER_SETTINGS", null);
            const string screen = "Canvas/ConnectDevicePopup";
            const string row = screen + "/deviceScroll/content/DeviceItem/btnClick";
            // The device row is clicked twice with an 11-second wait between. The first click
            // connects and readings arrive. The second click is expected to disconnect, which the
            // disconnected log line checks.
            var output = Player.Run(TopSceneJobTests.Steps(HomeJobTests.Home(), "click BottomHomeManager/btnDeviceSetting", "wait 1.5",
                "show " + screen + "/deviceScroll", "click " + row, "wait 2", "show " + screen + "/deviceScroll", "wait 11",
                "click " + row, "wait 2", "click " + screen + "/btnDemo", "wait 1", "scene"));

            Assert.Contains("text  \"AFB6119\"", output);
            Assert.Contains("textAddress  \"D4:36:39:6A:1B:2C\"", output);
            Assert.Contains("txtConnectionStatus  \"接続済\"", output);
            // The trainer's readings, as Trainer.json gives them.
            Assert.Contains("InstantaneousSpeed: 26.4", output);
            Assert.Contains("InstantaneousCadence: 80", output);
            Assert.Contains("[BLE] AFB6119 disconnected", output);
            // The demo button opens the ride scene (its older name).
            Assert.Contains("scene: Game", output);
        }

        [Fact]
        public void AScanWithNoTrainerInRangeSaysNoneWasFound()
        {
            Player.FreshData();
            Environment.SetEnvironmentVariable("TRAINER_SETTINGS", "NoTrainer.json");
            string output;
            try
            {
                // The 31-second wait lets the scan run out before PopupManager is dumped.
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
