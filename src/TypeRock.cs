/// <summary>
/// Kinds of rock: Normal is 0, the default value, and Explosive is 1.
/// </summary>
public enum TypeRock
{
    Normal,
    Explosive
}
