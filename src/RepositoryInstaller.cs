/*
 * Binds each of three status repositories as one shared instance, reachable through its read-only
 * interface and its concrete type, so readers and writers see the same object.
 */
using Zenject;

public class RepositoryInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<IReadOnlyStoreStatusRepository , StoreNewStatusRepository >().To<StoreNewStatusRepository>().AsSingle();
        Container.Bind<IReadOnlyGarageStatusRepository, GarageNewStatusRepository>().To<GarageNewStatusRepository>()
            .AsSingle();
        Container.Bind<IReadOnlyMissionStatusRepository, MissionNewStatusRepository>().To<MissionNewStatusRepository>()
            .AsSingle();
    }
}
