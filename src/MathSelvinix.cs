/// <summary>
/// Small helpers: Approximately tests whether a lies within range of b, bounds included, so a =
/// 4.1, b = 4, range 0.2 gives true; BoolToInt and IntToBool map false to 0 and 0 to false,
/// anything else to 1 or true.
/// </summary>
public static class MathSelvinix
{
    public static bool Approximately(float a, float b, float range)
    {
        if (a >= b - range && a <= b + range)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public static int BoolToInt(bool value)
    {
        if (value == false)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
    public static bool IntToBool(int value)
    {
        if (value == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

}
