/*
 * Three tests of asset loading and step ordering. The first builds a tree of synchronizing steps
 * and logs when each one runs, to show that a parent waits for every child. The second builds an
 * image view inside a running scene and sets a sprite path on it. The third loads a character list
 * whose only avatar path cannot be loaded.
 */
using System.Collections.Generic;
using AsyncOperationLoader;
using FlatBuffers;
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class AssetLoaderTests
    {
        [Fact]
        public void AStepRunsOnlyOnceAllItsChildrenHaveCompleted()
        {
            var log = new List<string>();
            // The pending child stores its step here, so the test can complete it after Start
            // returns.
            SynchronizingObject later = null;
            var root = new SynchronizingObject(step => { log.Add("root"); step.Complete(); });
            root.Add(new SynchronizingObject(step => { log.Add("at once"); step.Complete(); }));
            root.Add(new SynchronizingObject(step => { log.Add("later"); later = step; }));

            root.Start();
            // This marker separates what ran during Start from what ran after the late completion.
            log.Add("|");
            later.Complete();

            // Children run in the order they were added. The root runs only once "later"
            // completes.
            Assert.Equal(new[] { "at once", "later", "|", "root" }, log);
            Assert.True(root.IsCompleted);
        }

        [Fact]
        public void AnImageLoadedByPathIsShownWhenItArrives()
        {
            Player.FreshData();
            string shown = null;
            var enabled = false;

            UiScene.Run(() =>
            {
                var view = Scenes.Build.Object<UILoadAssetImage>("Thumb");
                var image = view.gameObject.AddComponent<Image>();
                view.image = image;
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                {
                    view.Set("Store/Bicycle/bike_01");
                    // The sprite is read right after Set, so it must already be assigned when Set
                    // returns.
                    shown = image.sprite != null ? image.sprite.name : null;
                    enabled = image.enabled;
                };
            });

            Assert.Equal("bike_01", shown);
            Assert.True(enabled);
        }

        [Fact]
        public void AnAvatarThatFailsToLoadLeavesItsAssetEmptyAndTheRestLoads()
        {
            var builder = new FlatBufferBuilder(64);
            // The buffer is finished before it is read, and holds a single character with id 999.
            builder.Finish(MasterCharacter.CreateMasterCharacter(builder, 999, builder.CreateString("Character/Avatars/missing")).Value);
            var missing = MasterCharacter.GetRootAsMasterCharacter(new ByteBuffer(builder.SizedByteArray()));

            Player.FreshData();
            Scenes.GameMain.Register();
            AssetModels.Instance.LoadAsset(new[] { missing }, new MasterUserIcon[0]);

            Assert.True(AssetModels.Instance.IsLoaded);
            Assert.NotNull(AssetModels.Instance.BlankPlayerModel);
            Assert.Null(AssetModels.Instance.GetCharacterAvatarAsset(999));
        }
    }
}
