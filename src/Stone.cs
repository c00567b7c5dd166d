using UnityEngine;

/// <summary>
/// A thrown stone flies along its forward until an obstacle or its range, then lands: every enemy
/// within its noise range runs to it.
/// </summary>
public class Stone : MonoBehaviour
{
    public float speed = 12f;
    public float range = 10f;
    public float noiseRange = 6f;
    public LayerMask obstacleMask;
    float travelled;

    void Update()
    {
        float moveDistance = Mathf.Clamp(speed * Time.deltaTime, 0f, range - travelled);
        RaycastHit hit;
        if (moveDistance <= 0f || Physics.Raycast(new Ray(transform.position, transform.forward), out hit, moveDistance, obstacleMask))
        {
            Land();
            return;
        }
        transform.Translate(Vector3.forward * moveDistance);
        travelled += moveDistance;
    }

    void Land()
    {
        Main main = GameObject.FindWithTag("Main").GetComponent<Main>();
        foreach (Transform enemy in main.spawner.transform)
        {
            if ((enemy.position - transform.position).magnitude <= noiseRange)
                enemy.GetComponent<Enemy>().RunToPoint(transform.position);
        }
        Destroy(gameObject);
    }
}
