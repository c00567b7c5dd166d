/*
 * Creates enemyAmount Enemy instances once and gives each a start tile and patrol route.
 * SpawnEnemys places them, unless Recover has just loaded saved positions and routes, then
 * StartUnits starts their routines half a second apart. Save and Recover store positions and
 * patrol points in PlayerPrefs as Vector3 strings. Update raises an alert once the player is seen
 * and inSight hasn't refreshed lastSeenTime for waitTime; ResetUnits then clears the sighting,
 * halts every unit and restarts them.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
    public Enemy enemy;
    Enemy[] enemys;

    public int enemyAmount;

    public float locationRange;
    public float enemyRange;

    public MapMaker map;

    Main main;
    public bool alerted;
    float lastSeenTime;
    public float waitTime;

    bool recover;

    void Start()
    {
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        // Enemies are created once here, so Save, Recover and SpawnEnemys need Start to have run.
        enemys = new Enemy[enemyAmount];

        for (int i = 0; i < enemyAmount; i++)
        {
            enemys[i] = Instantiate(enemy, new Vector3(0, 1, 0), Quaternion.identity);
            enemys[i].transform.parent = transform;
            enemys[i].spawner = this;
        }
    }

    public void SpawnEnemys()
    {
        for (int i = 0; i < enemyAmount; i++)
        {
            SpawnEnemy(i);
        }
        StartCoroutine(StartUnits());
        // recover is cleared after placement, so it only skips the random placement once, right
        // after Recover.
        recover = false;
    }

    public void Save()
    {
            for (int i = 0; i < enemys.Length; i++) {
                PlayerPrefs.SetString ("enemyLocation" + i, enemys [i].transform.position.ToString());
                PlayerPrefs.SetInt ("targetIndex" + i, enemys [i].GetComponent<Unit> ().targetLocationIndex);
                PlayerPrefs.SetInt ("enemyTargetLocAmount" + i, enemys[i].GetComponent<Unit>().targetLocations.Length);               
                for (int j = 0; j < enemys[i].GetComponent<Unit>().targetLocations.Length; j++)
                    PlayerPrefs.SetString("enemyTargetLoc" + i + j , enemys [i].GetComponent<Unit> ().targetLocations [j].ToString());
            }
    }

    public void Recover()
    {
        if (PlayerPrefs.HasKey ("save")) {
            if (PlayerPrefs.GetInt ("save") == 1) {
                recover = true;
                Debug.Log ("recover");

                    for (int i = 0; i < enemys.Length; i++) {
                        enemys[i].transform.position = Utility.StringToVector3(PlayerPrefs.GetString("enemyLocation" + i));
                        // Falls back to the unit's current index when no value was saved.
                        enemys[i].GetComponent<Unit>().targetLocationIndex = PlayerPrefs.GetInt("targetIndex" + i, enemys[i].GetComponent<Unit>().targetLocationIndex);
                        enemys[i].GetComponent<Unit>().targetLocations = new Vector3[PlayerPrefs.GetInt ("enemyTargetLocAmount" + i)];
                        
                        for (int j = 0; j < PlayerPrefs.GetInt ("enemyTargetLocAmount" + i); j++)
                            enemys [i].GetComponent<Unit> ().targetLocations [j] = Utility.StringToVector3(PlayerPrefs.GetString("enemyTargetLoc" + i + j));
                    }
            }
        } 
    }

    IEnumerator ResetUnits()
    {
        main.playerSeen = false;
        int i = 0;
        while (i < enemys.Length) {

            // Halts all units one per frame before restarting any; stopping by name only affects
            // coroutines that were started by name.
            enemys[i].GetComponent<Unit>().StopCoroutine("FollowPath");

            enemys[i].GetComponent<Unit>().speed = 0;

            i++;
            yield return null;
        }
        i = 0;
        while (i < enemys.Length)
        {
            enemys[i].GetComponent<Unit>().StartCoroutine("StartRoutine");
            i++;
            // Restarts are staggered 0.5 s apart; alerted stays true until the last one, so no new
            // alert starts meanwhile.
            yield return new WaitForSeconds(0.5f);
        }
        alerted = false;

    }

    public void inSight()
    {
        lastSeenTime = Time.time;

    }

    void Update()
    {
        // inSight pushes lastSeenTime forward, so the alert fires only after waitTime without a
        // refresh while playerSeen is still true.
        if (Time.time > lastSeenTime + waitTime && main.playerSeen && !alerted)
        {
            Debug.Log ("Alert");
            main.playerAlert = true;
            StartCoroutine("ResetUnits");
            alerted = true;
        }
        
    }




    void SpawnEnemy(int index)
    {
        if (!recover)
        {
            Vector3 startTile = map.GetRandomOpenTile(Vector3.zero, locationRange, enemyRange);
            enemys[index].transform.position = startTile + Vector3.up;
            Debug.Log("newPos");
            Vector3 destinationTile = startTile;

            // The integer overload excludes the upper bound, so each route has 3 or 4 points.
            int locationAmount = Random.Range(3, 5);
            enemys[index].GetComponent<Unit>().targetLocations = new Vector3[locationAmount];
            enemys[index].GetComponent<Unit>().targetLocationIndex = 0;
            for (int i = 0; i < locationAmount; i++)
            {
                // Each patrol point is picked around the previous one, starting from the spawn
                // tile, so routes chain across the map.
                Vector3 nextLocation = map.GetRandomOpenTile(destinationTile, locationRange, enemyRange);
                enemys[index].GetComponent<Unit>().targetLocations[i] = nextLocation;
                destinationTile = nextLocation;
            }
        }



        // Runs whether or not placement was skipped.
        enemys[index].Reset();
    }

    IEnumerator StartUnits()
    {
        // Switches specials[0] off for 0.2 s, then back on.
        if (main.playerAbilities.specials [0].enabled) {
            main.playerAbilities.specials [0].enabled = false;
            yield return new WaitForSeconds (0.2f);
            main.playerAbilities.specials [0].enabled = true;
        } 

        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < enemys.Length; i++)
        {
            // These routines run on the Spawner, while ResetUnits restarts them on each Unit by
            // name.
            StartCoroutine(enemys[i].GetComponent<Unit>().StartRoutine());
            yield return new WaitForSeconds(0.5f);
        }
    }

}
