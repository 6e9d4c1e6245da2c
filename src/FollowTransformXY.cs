/*
 * Each physics step copies the followed transform's x and y onto this object, keeping its own z.
 */
using UnityEngine;

public class FollowTransformXY : MonoBehaviour
{
    [SerializeField]
    private Transform transformToFollow;

    private void FixedUpdate()
    {
        if (transformToFollow != null)
        {
            this.transform.position = new Vector3(transformToFollow.position.x, transformToFollow.position.y, this.transform.position.z);
        }
    }
}
