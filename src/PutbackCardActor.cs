/// <summary>
/// A DrawCardActor that calls SetInverted(true, false) after the base setup when it wakes.
/// </summary>
public class PutbackCardActor : DrawCardActor
{
    // Life cycle methods

    private void Awake()
    {
        base.Awake();
        SetInverted(true, false);
    }
}
