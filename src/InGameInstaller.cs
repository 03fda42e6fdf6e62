/*
 * Registers ItemSkillResolver as one lazily created instance for the in-game container.
 */
using Zenject;

public class InGameInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ItemSkillResolver>().AsSingle();
    }
}
