/// <summary>
/// A famous place as a view shows it.
/// </summary>
public class FamousPlaceViewModel
{
    public FamousPlaceViewModel(FamousPlace place)
    {
        Place = place;
    }

    public FamousPlace Place { get; }
}
