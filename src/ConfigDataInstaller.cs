/*
 * Registers ConfigDataManager as one eagerly created instance, injectable by its type or its
 * interfaces.
 */
using Zenject;

public class ConfigDataInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ConfigDataManager>().AsSingle().NonLazy();
    }
}
