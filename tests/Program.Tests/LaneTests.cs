using System.Reflection;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The lane and overtaking rules of the riders (BikePlayer.TrackingLane, as the riders' list runs it every frame
    /// over its three lanes), and the start grid (GameController's road and lane slots). The riders are the ride's
    /// own components, kept asleep, with the distances the game room gives them.
    /// </summary>
    public class LaneTests
    {
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        static ListPlayerPanel Lanes()
        {
            RuntimeData.courseInfo = new CourseInfo { RoadWidth = 10 };
            var holder = new GameObject("ListPlayerPanel");
            holder.SetActive(false);
            var panel = holder.AddComponent<ListPlayerPanel>();
            SingletonMonoBehaviour<ListPlayerPanel>.Instance = panel;
            return panel;
        }

        /// <summary>A remote rider at that distance in that lane.</summary>
        static BikePlayer Rider(ListPlayerPanel panel, string name, float distance, int lane)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var controller = go.AddComponent<PlayerController>();
            var model = go.AddComponent<ModelPlayerComponent>();
            var bike = go.AddComponent<BikePlayer>();
            Set(controller, "player", new jp.co.galvivio.Application.RoomManagement.Player { sessionId = name, name = name, distance = distance, speed = 25 });
            Set(controller, "bikePlayer", bike);
            Set(model, "biker", bike);
            bike.controller = controller;
            bike.modelPlayer = model;
            Set(bike, "indexLane", lane);
            model.ChangeRoadLane(0, lane, false);
            panel.GetPlayerInLane(lane).Add(bike);
            return bike;
        }

        static int Lane(BikePlayer bike) => (int)typeof(BikePlayer).GetField("indexLane", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bike);

        [Fact]
        public void ARiderCloseBehindAnotherInItsLaneMovesOutAndInTheLastLaneOvertakesInIt()
        {
            var panel = Lanes();
            var behind = Rider(panel, "behind", 10f, 0);
            Rider(panel, "ahead", 11.5f, 0);
            behind.TrackingLane();
            // Under 2 m behind in lane 0: out to lane 1.
            Assert.Equal(1, Lane(behind));
            Assert.True(behind.modelPlayer.IsMoveToLane);
            Assert.Equal(1, behind.modelPlayer.CurrentLane);

            var last = Rider(panel, "last", 20f, 2);
            Rider(panel, "front", 21f, 2);
            last.TrackingLane();
            // There is no lane further out: it overtakes in its lane.
            Assert.Equal(2, Lane(last));
            Assert.True(last._isOvertakingInLane);
            Assert.False(last.modelPlayer.IsMoveToLane);
        }

        [Fact]
        public void ARiderGoesBackALaneOnlyWhenTheLaneIsClear()
        {
            var panel = Lanes();
            var blocked = Rider(panel, "blocked", 50f, 1);
            Rider(panel, "alongside", 52f, 0);
            blocked.TrackingLane();
            // Someone within 3.1 m in lane 0: it stays out.
            Assert.Equal(1, Lane(blocked));
            Assert.False(blocked.modelPlayer.IsMoveToLane);

            var free = Rider(panel, "free", 100f, 1);
            free.TrackingLane();
            // Nobody near in lane 0: back in.
            Assert.Equal(0, Lane(free));
            Assert.True(free.modelPlayer.IsMoveToLane);
        }

        [Fact]
        public void TheStartGridHasThreeLanesPerRow()
        {
            var holder = new GameObject("GameController");
            holder.SetActive(false);
            var game = holder.AddComponent<GameController>();
            game.SetRoadLane(2, 1, true);
            // Row 2, lane 1 is slot 7.
            Assert.True(game.IsFullLane(2, 1));
            Assert.True(game.ArrayRoadLane[7]);
            Assert.False(game.IsFullLane(1, 2));
            Assert.Equal(3, GameController.TOTAL_ROAD_LANE);
        }
    }
}
