public enum StateSnake
{
    Blocked,
    Alive,
    Dead,
    // The playing state is set as Alive but read as Running, Walking and NORMAL by the callers,
    // so those names are the same value.
    Running = Alive,
    Walking = Alive,
    NORMAL = Alive
}
