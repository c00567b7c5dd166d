using UnityEngine;

/// <summary>
/// On an enemy, sees the player within viewRadius and viewAngle around the heading angleOffset when
/// no obstacle stands between. On the player it only carries his view heading.
/// </summary>
public class FieldOfView : MonoBehaviour
{
    public float angleOffset;
    public float viewRadius;
    [Range(0, 360)]
    public float viewAngle;
    public LayerMask obstacleMask;
    Enemy enemy;
    GameObject player;

    void Start()
    {
        enemy = GetComponent<Enemy>();
        player = GameObject.FindWithTag("Player");
    }

    void Update()
    {
        if (enemy == null || !player.activeInHierarchy)
            return;
        Vector3 toPlayer = player.transform.position - transform.position;
        Vector3 heading = Quaternion.Euler(0f, angleOffset, 0f) * Vector3.forward;
        RaycastHit hit;
        if (toPlayer.magnitude <= viewRadius && Vector3.Angle(heading, new Vector3(toPlayer.x, 0f, toPlayer.z)) <= viewAngle / 2f
            && !Physics.Raycast(new Ray(transform.position, toPlayer), out hit, toPlayer.magnitude, obstacleMask))
        {
            enemy.PlayerSeen(player.transform.position);
        }
    }
}
