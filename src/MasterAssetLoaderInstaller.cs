/*
 * Binds the generic MasterAssetLoader family so any closed version can be injected, with one
 * instance per closed type. The one-parameter form resolves to MasterAddressableAssetLoader; the
 * two- to seven-parameter forms resolve to themselves. A factory builds MasterAssetUnloader from
 * an UnloadPolicy.
 */
using UnityEngine;
using Zenject;

public class MasterAssetLoaderInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind(typeof(MasterAssetLoader<>)).To(typeof(MasterAddressableAssetLoader<>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,,>)).AsSingle();
        Container.Bind(typeof(MasterAssetLoader<,,,,,,>)).AsSingle();
        Container.BindInterfacesAndSelfTo<WELVOVEX.MasterLoaderInjector>().AsSingle();

        Container.BindFactory<MasterAssetUnloader.UnloadPolicy, MasterAssetUnloader, MasterAssetUnloader.Factory>()
            .AsSingle();
    }
}
