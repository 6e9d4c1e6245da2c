// Mole rolls (Direction)Random.Range(0, 4) for a real direction, so None is last.
public enum Direction
{
    Up,
    Down,
    Left,
    Right,
    None
}
