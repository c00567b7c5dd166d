/*
 * Guard behaviour built on a Unit pathfinder and a GunController. Each frame the enemy copies its
 * facing to the field-of-view offset, and makes the Unit run to the player once the shared flag
 * main.playerSeen is set. It stops and turns toward the player when the player walks within
 * hearing range while unseen. A stop lasts waitTime seconds, after which the Unit walks again at
 * speed 2 unless the enemy is in the Action state. PlayerSeen fires the gun and sets
 * main.playerSeen, which every enemy reads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Unit))]
[RequireComponent(typeof(GunController))]

public class Enemy : MonoBehaviour
{
    public enum State { Walking, Idle, Action }
    /// <summary>
    /// Once Action is set, Update's resume step skips this enemy until Reset or RotateToPoint
    /// changes the state.
    /// </summary>
    State currentState;
    private Unit pathfinder;
    public float waitTime;
    private GameObject player;
    private Main main;
    private float currentTime;
    private bool pathfinderHasStopped;
    private GunController gunController;
    public Animator anim;
    public Spawner spawner;
    // Use this for initialization
    void Start()
    {
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        gunController = GetComponent<GunController>();
        player = GameObject.FindWithTag("Player");
        pathfinder = GetComponent<Unit>();
        currentState = State.Walking;
        StartCoroutine("GetSpeed");
    }

    /// <summary>
    /// Sets speed to 0 without marking a stop, so Update's wait-and-resume step restarts it only if
    /// pathfinderHasStopped was already true.
    /// </summary>
    public void Reset()
    {
        currentState = State.Walking;
        pathfinder.speed = 0f;
        gunController.Reset();
        pathfinder.arrow.GetComponent<TrailRenderer>().time = -1f;
        pathfinder.targetLocationIndex = 0;
        pathfinder.StopCoroutine("FutureArrow");
    }

    IEnumerator GetSpeed()
    {
        Vector3 prevPos = transform.position;
        while (true)
        {
            // Units moved per second over the 0.2 s window, as in the player's GetSpeed but never
            // negative.
            float speed = Mathf.Sqrt((prevPos - transform.position).sqrMagnitude) / 0.2f;
            prevPos = transform.position;

            anim.SetFloat("Speed", speed);
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void PlayerSeen(Vector3 playerPosition)
    {
        if (main.isPlaying && !main.dead)
        {
            gunController.Shoot(playerPosition);
            spawner.inSight();
            main.playerSeen = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<FieldOfView>().angleOffset = transform.eulerAngles.y;
        if (main.playerSeen && !main.dead && !spawner.alerted)
        {
            GetComponent<Unit>().RunToPlayer();
            currentState = State.Action;
        }

        if (player != null)
        {
            // Compares squared distances, so a hearRange of 6 hears the player up to 6 units away
            // (36 squared).
            if ((player.transform.position - transform.position).sqrMagnitude <= Mathf.Pow(player.GetComponent<PlayerAbilities>().hearRange, 2f) &&
                player.GetComponent<PlayerAbilities>().isWalking && !main.playerSeen)
            {
                RotateToPoint(player.transform.position);
            }
        }

        // Once waitTime has passed since the last RotateToPoint, the heard flag clears. Walking
        // resumes only if the pathfinder is enabled and the enemy is not chasing.
        if (Time.time > currentTime + waitTime && pathfinderHasStopped)
        {
            GetComponent<Unit>().heardSth = false;
            if (pathfinder.enabled && currentState != State.Action)
            {
                pathfinder.speed = 2f;
                pathfinderHasStopped = false;
                currentState = State.Walking;
            }
        }
        // The pathfinder runs only while main is playing.
        pathfinder.enabled = main.isPlaying;
    }

    public void RunToPoint(Vector3 pointToRun)
    {
        if (!main.playerSeen && !main.playerAlert)
        {
            // Unit.RunToPoint is an iterator, so it runs as a coroutine owned by this component,
            // not by the Unit.
            StartCoroutine(pathfinder.RunToPoint(pointToRun));
        }
    }

    public void RotateToPoint(Vector3 pointToRotate)
    {
        currentState = State.Idle;
        // Speed is zeroed only on the first call of a stop. Later calls while still hearing only
        // move the rotation target and restart the wait timer through currentTime.
        if (!pathfinderHasStopped)
        {
            pathfinder.speed = 0f;
            pathfinderHasStopped = true;
        }
        GetComponent<Unit>().targetObjectRotation = pointToRotate;
        GetComponent<Unit>().heardSth = true;
        currentTime = Time.time;
    }
}
