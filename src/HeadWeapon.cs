/// <summary>
/// The head's weapons; Options and --weapon choose one.
/// </summary>
public enum HeadWeapon
{
    Drill,
    Gun
}
