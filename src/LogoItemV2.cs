/// <summary>
/// The team logo of the registration's team picker: the logo is black until its team is chosen.
/// </summary>
public class LogoItemV2 : LogoItem
{
    public override void Select()
    {
        base.Select();
        imgLogo.sprite = Asset.Logo;
    }

    public override void UnSelect()
    {
        base.UnSelect();
        imgLogo.sprite = Asset.LogoBlack;
    }
}
