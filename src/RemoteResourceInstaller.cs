/*
 * Registers RemoteResourceResolver as one instance, created eagerly when the container starts.
 */
using Zenject;

public class RemoteResourceInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<RemoteResourceResolver>().AsSingle().NonLazy();
    }
}
