/*
 * Builds a Zenject container from three installers and loads ConfigDataManager's master data
 * before each check. The checks cover id lookups on master rows and how StoreNewStatusRepository
 * sets and clears the store's new-item badge. They also cover keeping seen items per user id
 * across a program restart.
 */
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using WELVOVEX;
using Xunit;
using Zenject;

namespace Program.Tests
{
    public class MasterDataTests
    {
        /// <summary>A container with the project's master and repository bindings, as the project context installs them.</summary>
        static DiContainer Installed()
        {
            // Each call makes a new container, so repositories resolved from separate calls share
            // nothing in memory.
            var container = new DiContainer();
            var go = new GameObject("Installers");
            foreach (MonoInstaller installer in new MonoInstaller[]
                { go.AddComponent<ConfigDataInstaller>(), go.AddComponent<MasterAssetLoaderInstaller>(), go.AddComponent<RepositoryInstaller>() })
            {
                // Injection comes before InstallBindings, so each installer's injected fields are
                // set when it binds.
                container.Inject(installer);
                installer.InstallBindings();
            }
            // Blocks on Load so the container comes back ready; every lookup below depends on
            // this.
            container.Resolve<ConfigDataManager>().Load().GetAwaiter().GetResult();
            return container;
        }

        /// <summary>Sets one of RuntimeData's store lists to items with these ids.</summary>
        static void SetStoreList(string name, params int[] ids)
        {
            // Ids become objects with one id member, for example 1, 2 become [{"id":1},{"id":2}],
            // which Json.NET then reads into the member's own list type.
            var json = JsonConvert.SerializeObject(System.Array.ConvertAll(ids, id => new { id }));
            var field = typeof(RuntimeData).GetField(name, BindingFlags.Public | BindingFlags.Static);
            // The RuntimeData member may be a field or a property; the field is tried first.
            if (field != null) field.SetValue(null, JsonConvert.DeserializeObject(json, field.FieldType));
            else
            {
                var property = typeof(RuntimeData).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
                property.SetValue(null, JsonConvert.DeserializeObject(json, property.PropertyType));
            }
        }

        [Fact]
        public void MasterRowsAreFoundByIdOnceTheShippedDataIsLoaded()
        {
            var config = Installed().Resolve<ConfigDataManager>();

            Assert.True(config.isLoaded);
            var bicycle = config.GetMasterBicycleStore(2);
            Assert.True(bicycle.IsValid);
            Assert.Equal(2, bicycle.Id);
            Assert.False(bicycle.IsHide);
            // Id 4 exists but is hidden, while 99 comes back as an invalid row rather than null.
            Assert.True(config.GetMasterBicycleStore(4).IsHide);
            Assert.False(config.GetMasterBicycleStore(99).IsValid);

            var item = config.GetMasterItem(2);
            Assert.Equal(MasterItemType.SlowDown, item.ItemType);
            Assert.Equal(MasterTargetType.RivalSide, config.GetMasterItemSkill(item.ItemSkillId).Target);
            Assert.Equal(500, config.GetMasterStorePoint(2).Point);
            Assert.Equal(MissionRewardType.POINT, config.GetMasterReward(1).Type);
        }

        [Fact]
        public void AStoreBadgeIsSetThenClearedWhenSeenAndTheSeenItemsAreKeptPerUserAcrossARestart()
        {
            Player.FreshData();
            Player.Run("quit");
            SetStoreList("bicycleStores", 1, 2, 3, 4);
            // Empty lists for the other two kinds, so only bicycles can raise the badge.
            SetStoreList("avatarStores");
            SetStoreList("helmetStores");
            var store = Installed().Resolve<StoreNewStatusRepository>();
            var badge = false;
            store.NewStoreItemReactiveProperty.Subscribe(x => badge = x);

            store.CheckStatus();
            Assert.True(badge);
            Assert.True(store.Get(StoreItemType.Bicycle, 2));
            Assert.False(store.Get(StoreItemType.Bicycle, 4));

            // The user looks at each bicycle, then leaves the tab.
            foreach (var id in new[] { 1, 2, 3 }) store.Set(StoreItemType.Bicycle, id, false);
            // Id 4 already read as not new, so with 1 to 3 marked seen the badge goes off.
            store.ResetIfNeeded(StoreItemType.Bicycle, new[] { 1, 2, 3, 4 });
            store.CheckStatus();
            Assert.False(store.HasBicycleNewStoreItem);
            Assert.False(badge);

            // User 7 quits; another account logs in on the same machine; the program starts again.
            store.Save(7, StoreItemType.Bicycle, new[] { 1, 2, 3, 4 });
            store.DeleteData();
            Player.Run("quit");
            var again = Installed().Resolve<StoreNewStatusRepository>();

            // User 8 has no saved record, so the bicycles read as new again; user 7's saved record
            // turns the badge off.
            again.Load(8);
            again.CheckStatus();
            Assert.True(again.HasBicycleNewStoreItem);

            // Data is cleared before loading user 7, so the result comes from the saved record
            // alone.
            again.DeleteData();
            again.Load(7);
            again.CheckStatus();
            Assert.False(again.HasBicycleNewStoreItem);
        }
    }
}
