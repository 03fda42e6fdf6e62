/*
 * Installer with no bindings; installing it adds nothing to the container.
 */
using Zenject;

public class UserRankInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
    }
}
