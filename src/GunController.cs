/*
 * Fires projectiles at a target no more often than once per msBetweenShots. Each shot reuses the
 * first inactive projectile in the pool, or instantiates a new one and adds it when none is free.
 * Reset lets the next shot fire at once and hides every pooled projectile.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shoots pooled projectiles: an inactive one is reused, else a new one joins the pool.
/// </summary>
public class GunController : MonoBehaviour
{
    public Projectile projectile;
    public float msBetweenShots = 600f;
    public float projectileSpeed = 15f;
    public float muzzleDistance = 0.4f;
    List<Projectile> pool;
    float nextShotTime;

    void Start()
    {
        pool = new List<Projectile>();
    }

    public void Shoot(Vector3 target)
    {
        if (Time.time < nextShotTime)
            return;
        // The delay is in milliseconds, so the default 600 becomes 0.6 seconds after the current
        // time.
        nextShotTime = Time.time + msBetweenShots / 1000f;
        Projectile newProjectile = pool.Find(p => !p.gameObject.activeSelf);
        if (newProjectile == null)
        {
            newProjectile = Instantiate(projectile, transform.position, Quaternion.identity);
            pool.Add(newProjectile);
        }
        // The direction is flattened to the ground plane, so shots fly level whatever the target's
        // height.
        Vector3 direction = new Vector3(target.x - transform.position.x, 0f, target.z - transform.position.z).normalized;
        // The projectile starts muzzleDistance ahead of the gun along that direction and faces
        // along it.
        newProjectile.transform.position = transform.position + direction * muzzleDistance;
        newProjectile.transform.rotation = Quaternion.LookRotation(direction);
        newProjectile.gameObject.SetActive(true);
        newProjectile.OnObjectReuse(projectileSpeed);
    }

    public void Reset()
    {
        nextShotTime = 0f;
        foreach (Projectile p in pool)
            p.gameObject.SetActive(false);
    }
}
