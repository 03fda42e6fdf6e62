/// <summary>
/// While active, items aimed at the rider have no effect.
/// </summary>
public class ShieldItemSkill : ItemSkill
{
    public override void Active()
    {
        Resolver.IsShied = true;
    }

    public override void Deactive()
    {
        Resolver.IsShied = false;
    }
}
