using UnityEngine;

// The head's weapon: the drill is read by the rocks, the gun fires bullets from a pool.
public class HeadWeapons : MonoBehaviour
{
    public HeadWeapon weapon;

    [Header("Gun")]
    [SerializeField] private NewObjectPoolerScript poolerBullet;
    [SerializeField] private float bulletSpeed = 15f;

    private InputMaster input;

    private void Awake()
    {
        input = new InputMaster();
        input.Player.Fire.performed += ctx => Fire();
    }

    private void OnEnable()
    {
        input.Enable();
    }

    private void OnDisable()
    {
        input.Disable();
    }

    private void Fire()
    {
        if (weapon != HeadWeapon.Gun || HeadController.Instance.state != StateSnake.Alive || GameHandler.IsGamePaused()) return;

        GameObject bullet = poolerBullet.GetPooledObject();
        bullet.transform.position = transform.position;
        bullet.transform.rotation = transform.rotation;
        bullet.SetActive(true);
        // The bullet has no movement of its own; it flies the way the train last went.
        bullet.GetComponent<Rigidbody2D>().velocity = HeadController.DirectionVector(HeadController.Instance.LastDirection) * bulletSpeed;
    }
}
