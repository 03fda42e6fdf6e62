/*
 * Registers three resolvers as container-wide singletons under their own type and interfaces; only
 * ErrorResolver is created eagerly.
 */
using Zenject;

public class CommonInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ErrorResolver>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<UserRankLevelResolver>().AsSingle();
        Container.BindInterfacesAndSelfTo<ResourceResolver>().AsSingle();
    }
}
