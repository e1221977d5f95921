/// <summary>
/// An Actor subclass with no members, adding nothing to Actor.
/// </summary>
public class AExteriorCamera : Actor
{
}
