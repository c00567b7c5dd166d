using UnityEngine;
using System.Collections;

/// <summary>
/// The enemy's pathfinder. FollowPath walks the current path and, at its end, moves on to the next
/// patrol point; a run to the player or to a point ends in patrolling again.
/// </summary>
public class Unit : MonoBehaviour
{
    public float speed;
    public float runSpeed = 4f;
    public float arrowSpeed = 8f;
    public Transform arrow;
    public int targetLocationIndex;
    public Vector3[] targetLocations;
    public bool heardSth;
    public Vector3 targetObjectRotation;
    Main main;
    Transform player;
    Vector3[] path = new Vector3[0];
    int pathIndex;
    bool patrolling;
    bool chasing;
    MapMaker.Coord playerTile;
    float trailTime;

    void Start()
    {
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        player = GameObject.FindWithTag("Player").transform;
        trailTime = arrow.GetComponent<TrailRenderer>().time;
    }

    public IEnumerator StartRoutine()
    {
        speed = 2f;
        patrolling = true;
        chasing = false;
        FindPath(targetLocations[targetLocationIndex]);
        StopCoroutine("FutureArrow");
        StartCoroutine("FutureArrow");
        yield break;
    }

    /// <summary>
    /// Called every frame while the player is seen; a new path is found only when he reaches another
    /// tile. The unit stops a tile short of him, where its shots can reach him, and waits.
    /// </summary>
    public void RunToPlayer()
    {
        MapMaker.Coord tile = main.mapMaker.PositionToCoord(player.position);
        if (!chasing || !tile.Equals(playerTile))
        {
            speed = runSpeed;
            patrolling = false;
            chasing = true;
            playerTile = tile;
            FindPath(player.position);
            System.Array.Resize(ref path, System.Math.Max(path.Length - 1, 0));
        }
    }

    public IEnumerator RunToPoint(Vector3 pointToRun)
    {
        speed = runSpeed;
        patrolling = false;
        chasing = false;
        FindPath(pointToRun);
        yield break;
    }

    void FindPath(Vector3 target)
    {
        path = main.grid.FindPath(transform.position, target);
        pathIndex = 0;
        StopCoroutine("FollowPath");
        StartCoroutine("FollowPath");
    }

    IEnumerator FollowPath()
    {
        while (true)
        {
            if (enabled && heardSth)
            {
                Face(targetObjectRotation);
            }
            else if (enabled && speed > 0f && pathIndex < path.Length)
            {
                Vector3 point = new Vector3(path[pathIndex].x, transform.position.y, path[pathIndex].z);
                Face(point);
                transform.position = Vector3.MoveTowards(transform.position, point, speed * Time.deltaTime);
                if (transform.position == point)
                    pathIndex++;
            }
            else if (enabled && speed > 0f && !chasing)
            {
                if (patrolling)
                    targetLocationIndex = (targetLocationIndex + 1) % targetLocations.Length;
                speed = 2f;
                patrolling = true;
                path = main.grid.FindPath(transform.position, targetLocations[targetLocationIndex]);
                pathIndex = 0;
            }
            yield return null;
        }
    }

    void Face(Vector3 point)
    {
        Vector3 direction = new Vector3(point.x - transform.position.x, 0f, point.z - transform.position.z);
        if (direction != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(direction);
    }

    /// <summary>
    /// While future sight is on, the arrow runs ahead of the unit along its path and its trail shows
    /// the way; otherwise it waits at the unit with its trail cleared.
    /// </summary>
    IEnumerator FutureArrow()
    {
        TrailRenderer trail = arrow.GetComponent<TrailRenderer>();
        Vector3[] arrowPath = path;
        int arrowIndex = pathIndex;
        while (true)
        {
            if (main.playerAbilities.specials[0].enabled && arrowPath == path && arrowIndex < path.Length)
            {
                trail.time = trailTime;
                Vector3 point = new Vector3(path[arrowIndex].x, transform.position.y, path[arrowIndex].z);
                arrow.position = Vector3.MoveTowards(arrow.position, point, arrowSpeed * Time.deltaTime);
                if (arrow.position == point)
                    arrowIndex++;
            }
            else
            {
                trail.time = -1f;
                arrow.position = transform.position;
                arrowPath = path;
                arrowIndex = pathIndex;
            }
            yield return null;
        }
    }
}
