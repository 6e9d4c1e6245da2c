/*
 * Returns the first object named name under go, go itself included; First throws when nothing
 * matches.
 */
using System.Linq;
using UnityEngine;

public static class Helper
{
    public static GameObject FindInChildren(this GameObject go, string name)
    {
        return go.GetComponentsInChildren<Transform>().Where(x => x.gameObject.name == name).Select(x => x.gameObject).First();
    }
}
