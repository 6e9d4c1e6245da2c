using System.Collections;
using UnityEngine;

// The train's shield, on the head: built from collected ore, spent by the next hit.
public class Shield : MonoBehaviour
{
    public delegate void ShieldChanged(bool value);
    public static event ShieldChanged OnShieldChange;
    public static event ShieldChanged OnShieldFinishing;

    [Header("Shield")]
    [SerializeField] private int oreToShield = 10;
    [SerializeField] private float shieldTime = 2f;

    private int ore;

    public bool ShieldActive { get; private set; }
    public bool InUseShieldCoroutine { get; private set; }

    public void CollectOre(int value)
    {
        // Ore only counts toward the next shield while none is up.
        if (ShieldActive) return;

        ore += value;
        if (ore >= oreToShield)
        {
            ore = 0;
            ShieldActive = true;
            OnShieldChange?.Invoke(true);
        }
    }

    public void UseShield()
    {
        // One hit spends the shield; hits during its grace time are absorbed too.
        if (!ShieldActive || InUseShieldCoroutine) return;
        StartCoroutine(UsingShield());
    }

    private IEnumerator UsingShield()
    {
        // The shield stays up while the cars blink, so callers reading ShieldActive right after
        // SnakeDied know the train was saved.
        InUseShieldCoroutine = true;
        OnShieldFinishing?.Invoke(true);
        yield return new WaitForSeconds(shieldTime);
        ShieldActive = false;
        InUseShieldCoroutine = false;
        OnShieldChange?.Invoke(false);
        OnShieldFinishing?.Invoke(false);
    }
}
