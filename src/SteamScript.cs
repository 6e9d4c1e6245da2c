using UnityEngine;
using Steamworks;

/// <summary>
/// Has no behaviour; attaching it only adds an empty component.
/// </summary>
public class SteamScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }
}
