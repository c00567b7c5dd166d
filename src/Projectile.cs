/*
 * Moves a pooled projectile forward each frame, casting a ray ahead by that frame's travel
 * distance before moving so it can't skip past a collider. A hit on a Player-tagged object calls
 * its Controller.Damage, and any hit deactivates the projectile for reuse.
 */
using UnityEngine;

public class Projectile : PoolObject {

	public LayerMask collisionMask;
    TrailRenderer trail;
    float trailTime;
    float speed = 10;
	void Awake () {
        trail = GetComponent<TrailRenderer>();
        trailTime = trail.time;
	}

    public override void OnObjectReuse(float newSpeed)
    {
        speed = newSpeed;
        // Trail time is held at -1 for 0.1 s before ResetTrail restores the value captured in
        // Awake, so Awake must run before reuse.
        trail.time = -1;
        Invoke("ResetTrail", 0.1f);
    }

    void ResetTrail()
    {
        trail.time = trailTime;
    }
	
	// Update is called once per frame
	void Update () {
        // Ray length equals this frame's movement, e.g. speed 10 at 0.02 s checks 0.2 units ahead.
        float moveDistance = speed * Time.deltaTime;
        CheckCollisions(moveDistance);
        
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
	}

    void CheckCollisions(float moveDistance){
        Ray ray = new Ray(transform.position, transform.forward);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, moveDistance, collisionMask))
        {
            OnHitObject(hit.collider, hit.point);
        }
    }

    void OnHitObject(Collider c, Vector3 hitPoint)
    {
        if (c.gameObject.tag == "Player")
        {
            c.gameObject.GetComponent<Controller>().Damage(hitPoint, transform.forward);
        }
        gameObject.SetActive(false);
    }

    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.tag == "Player")
        {
            c.gameObject.GetComponent<Controller>().Damage(c.contacts[0].point, transform.forward);
        }
        gameObject.SetActive(false);
    }
}
