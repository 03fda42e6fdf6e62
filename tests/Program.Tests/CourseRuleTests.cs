/*
 * Checks the share-ride rules through scripted runs of the program with CourseRun.Run, each
 * against its own ServerFixture. It covers the limits on a ride's start date when editing, the
 * limit of three registrations and the full-ride refusal, the register and cancel buttons and
 * counts on the detail screen, and the order of the list. The assertions read the text dump
 * printed for each show command, and Messages collects the popup message lines in the order they
 * appeared.
 */
using System;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The rules the share rides rest on, through the program's own screens from the start: the start-date window,
    /// the participant limits, the register and cancel state, and the order of the share-ride list.
    /// </summary>
    public class CourseRuleTests
    {
        /// <summary>
        /// Each StartAt sequence closes its result popup with this OK button, so the next command
        /// can reach the form again.
        /// </summary>
        const string Popup = "PopupManager/container/PopupOnlyOK(Clone)/buttonYes";

        /// <summary>The commands that set the start of the edited ride and press the edit button.</summary>
        static string[] StartAt(DateTime start) => new[]
        {
            $"type {CourseRun.Setting}/Date/Ref_InputField {start:yyyy/MM/dd}",
            $"type {CourseRun.Setting}/Time/inputValue {start:HH:mm}",
            $"click {CourseRun.Create}", "wait 2", "show PopupManager", "click " + Popup, "wait 1",
        };

        [Fact]
        public void AShareRideStartsFiveMinutesToAMonthAheadWithinTheCoursesOpenPeriod()
        {
            using var server = new ServerFixture();
            var now = DateTime.Now;
            // Four starts are tried on the edited ride, in order: 2 minutes ahead, 40 days ahead,
            // 400 days ahead, then 3 hours ahead.
            var commands = new[]
                {
                    "click Canvas/HomeScreen/btnShareRide", "wait 4", $"click {CourseRun.List}/btnEditSR", "wait 2",
                    $"type {CourseRun.Setting}/description 海風を感じて走ります",
                }
                .Concat(StartAt(now.AddMinutes(2)))
                .Concat(new[] { $"show {CourseRun.Setting}/startTimeWarning" })
                .Concat(StartAt(now.AddDays(40)))
                .Concat(new[] { $"show {CourseRun.Setting}/startDateWarning", $"click {CourseRun.Setting}/startDateWarning/warningBox", "wait 1", "show PopupManager", "click " + Popup, "wait 1" })
                .Concat(StartAt(now.AddDays(400)))
                .Concat(StartAt(now.AddHours(3)))
                .ToArray();
            var output = CourseRun.Run(server, null, commands);

            var popups = Messages(output);
            // The five popups follow the four starts. A failure comes for 2 minutes and another
            // for 40 days. The one-month message comes from clicking the date warning box. The
            // open-period message comes for 400 days, and success comes for 3 hours.
            Assert.Equal(new[]
            {
                "シェアライドを作成に失敗しました。",
                "シェアライドを作成に失敗しました。",
                "シェアライドを作成するのは最大でも1か月前までです。",
                "開始時間はコースの公開期間内を指定してください",
                "シェアライドを編集に成功しました。",
            }, popups);
            Assert.Contains("startTimeWarning\n  warningBox  [button]", output);
            Assert.Contains("startDateWarning\n  warningBox  [button]", output);
        }

        [Fact]
        public void AUserHoldsThreeRegistrationsAndAFullRideTakesNoMore()
        {
            using var server = new ServerFixture();
            // The rider starts with two registrations. Row 1 makes the third. Row 4 is refused by
            // the limit. Cancelling row 1 goes back to two. Row 3 is then refused only because it
            // is full.
            var output = CourseRun.Run(server, null,
                "click Canvas/HomeScreen/btnShareRide", "wait 4",
                // みんなで湖畔ライド (2 of 10): the third registration.
                "click " + CourseRun.Row(1), "wait 3", $"click {CourseRun.Detail}/btnRegister", "wait 4",
                // じろうと湖畔 (2 of 2), now last in the list: refused by the limit of three.
                "click " + CourseRun.Row(4), "wait 3", $"click {CourseRun.Detail}/btnRegister", "wait 2", "show PopupManager", "click " + Popup, "wait 1",
                "click " + CourseRun.Row(1), "wait 3", $"click {CourseRun.Detail}/btnCancelRegister", "wait 4",
                // With two registrations it is refused because the ride is full. The list now has the hosted ride, the
                // registered ones by start, then the rest latest first: じろうと湖畔 is fourth.
                "click " + CourseRun.Row(3), "wait 3", $"click {CourseRun.Detail}/btnRegister", "wait 2", "show PopupManager", "click " + Popup, "wait 1",
                $"show {CourseRun.List}/txtRegistedCount");

            Assert.Equal(new[] { "予約できるシェアライドは3つまでです。", "参加上限人数に達しているため予約できません。" }, Messages(output));
            // Only the last dump before quit matters, so the output is cut there and trimmed.
            // Ending on 2/3 shows that the cancel counted and neither refusal added a
            // registration.
            Assert.EndsWith("txtRegistedCount  \"予約数 2/3\"", output.Substring(0, output.LastIndexOf("> quit", StringComparison.Ordinal)).TrimEnd());
        }

        [Fact]
        public void RegisteringShowsCancelAndTheLobbyAndCancellingShowsRegisterAgain()
        {
            using var server = new ServerFixture();
            var output = CourseRun.Run(server, null,
                "click Canvas/HomeScreen/btnShareRide", "wait 4",
                "click " + CourseRun.Row(1), "wait 3", "show " + CourseRun.Detail,
                $"click {CourseRun.Detail}/btnRegister", "wait 4", "show " + CourseRun.Detail,
                $"click {CourseRun.Detail}/btnCancelRegister", "wait 4", "show " + CourseRun.Detail);

            // Splits the output at each show of the detail screen and keeps each dump up to the
            // next command prompt. This gives one block each for before registering, after
            // registering and after cancelling.
            var shown = output.Split("> show " + CourseRun.Detail).Skip(1).Select(s => s.Substring(0, s.IndexOf("\n> ", StringComparison.Ordinal))).ToArray();
            Assert.Equal(3, shown.Length);
            Assert.Contains("btnRegister  [button]", shown[0]);
            Assert.DoesNotContain("btnCancelRegister", shown[0]);
            // The player count goes 2/10, then 3/10, then back to 2/10 across the three blocks,
            // following the rider's own register and cancel.
            Assert.Contains("numberPlayer  \"2/10\"", shown[0]);
            Assert.Contains("btnCancelRegister  [button]", shown[1]);
            Assert.Contains("btnJoinLobby  [button]", shown[1]);
            Assert.DoesNotContain("btnRegister", shown[1]);
            Assert.Contains("numberPlayer  \"3/10\"", shown[1]);
            Assert.Contains("btnRegister  [button]", shown[2]);
            Assert.Contains("numberPlayer  \"2/10\"", shown[2]);
        }

        [Fact]
        public void TheShareRideListPutsTheHostedRideFirstThenTheRestByStart()
        {
            using var server = new ServerFixture();
            var output = CourseRun.Run(server, null,
                "click Canvas/HomeScreen/btnShareRide", "wait 4", "show " + CourseRun.List);

            // These titles are listed in the order the share-ride list is expected to show them.
            var titles = new[] { "海沿いを走ろう", "みんなで湖畔ライド", "じろうと湖畔", "夜の海沿いライド", "あしたの朝練" };
            var list = output.Substring(output.LastIndexOf("> show " + CourseRun.List, StringComparison.Ordinal));
            var positions = titles.Select(t => list.IndexOf("text  \"" + t + "\"", StringComparison.Ordinal)).ToArray();
            // Each title must be found, since a missing one gives -1. The positions must already
            // be sorted, so the titles appear in exactly this order.
            Assert.All(positions, p => Assert.True(p > 0));
            Assert.Equal(positions.OrderBy(p => p), positions);
            Assert.Contains("txtHostCount  \"ホスト数 1/1\"", list);
            // These counts match the seeded state of one hosted ride and two registrations, which
            // the other tests start from.
            Assert.Contains("txtRegistedCount  \"予約数 2/3\"", list);
        }

        /// <summary>The messages of the popups shown, in order.</summary>
        static string[] Messages(string output) => output.Split('\n')
            .Where(l => l.TrimStart().StartsWith("message  \"", StringComparison.Ordinal))
            .Select(l => l.Trim().Substring("message  \"".Length).TrimEnd('"'))
            .ToArray();
    }
}
