/// <summary>
/// One of three snake states, numbered in declared order: Blocked 0, Alive 1, Dead 2.
/// </summary>
public enum StateSnake
{
    Blocked,
    Alive,
    Dead
}
