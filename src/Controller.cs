/*
 * Moves the player from the on-screen joysticks and keeps the camera and animation in step. Update
 * turns the left stick's local offset into a velocity, which FixedUpdate applies through the
 * Rigidbody. Update also turns the body, the aim pivot lookRot and the field-of-view offset toward
 * the movement or right-stick direction, depending on playerAbilities.dualState. Two coroutines
 * run alongside: GetSpeed samples the distance moved every 0.2 s into velocityFloat and the
 * animator's Speed, and Walking emits footsteps while velocityFloat is non-zero. Damage lowers
 * health, and Die spawns the death effect, schedules main's Died and disables the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Controller : MonoBehaviour
{
    public float moveSpeed = 6f;
    public ParticleSystem deathEffect;
    public int health = 1;
    public Transform joyStick;
    private Rigidbody _rigidbody;
    private Camera viewCamera;
    public Vector3 velocity;
    public SoundVisualizer soundVisualizer;
    private PlayerAbilities playerAbilities;
    private Main main;
    private float velocityFloat;
    public Animator anim;
    public Transform leftJoystick;
    public Transform rightJoystick;
    public Transform lookRot;
    public Transform player;
    private Quaternion targetRotation;
    public AimIK aimIK;

	// Use this for initialization
	void Start()
	{
        playerAbilities = GetComponent<PlayerAbilities>();
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
		_rigidbody = GetComponent<Rigidbody>();
		viewCamera = Camera.main;
        Reset();
	}

    /// <summary>
    /// The player returns to the origin only when no save exists (save 0). Each coroutine is
    /// stopped before it is restarted, so repeated resets do not leave duplicates running.
    /// </summary>
    public void Reset()
    {
        if (PlayerPrefs.GetInt("save") == 0)
        {
            transform.position = Vector3.zero;
        }
        health = 1;
        playerAbilities.Reset();
        StopCoroutine("Walking");
        StartCoroutine("Walking");
        StopCoroutine("GetSpeed");
        StartCoroutine("GetSpeed");
    }

    public void Damage(Vector3 hitPoint, Vector3 hitDirection)
    {
        // At 2 health the extra life comes from specials[2]; losing it switches that special off
        // and refreshes the icons before health is decremented.
        if (health == 2)
        {
            playerAbilities.specials[2].enabled = false;
            playerAbilities.SetIcons();
        }
        health--;
        if (health <= 0)
        {
            Die(hitPoint, hitDirection);
        }
    }

	public void StopCos()
	{
		StopCoroutine("Walking");
		StopCoroutine("GetSpeed");
	}

	public void StartCos()
	{
		StartCoroutine("Walking");
		StartCoroutine("GetSpeed");
	}

    IEnumerator GetSpeed()
	{
		Vector3 prevPos = transform.position;
		while (true)
		{
			// Distance over the 0.2 s sample window gives units per second; moving 1.2 units
			// between samples gives 6.
			float speed = Mathf.Sqrt((prevPos - transform.position).sqrMagnitude)/0.2f;
			prevPos = transform.position;
            velocityFloat = speed;
            // While the body model is turned round (local y of 180), the speed is sent negative,
            // for example -6 instead of 6.
            if (player.localEulerAngles.y == 180)
            {
                anim.SetFloat("Speed", -speed);
            }
            else
            {
                anim.SetFloat("Speed", speed);
            }
			yield return new WaitForSeconds(0.2f);
		}
	}

	void Die(Vector3 hitPoint, Vector3 hitDirection)
    {
        if (!playerAbilities.invincable)
        {
            // The effect object is destroyed after its start lifetime, and main's Died runs
            // halfway through that time.
            Destroy(Instantiate(deathEffect.gameObject, hitPoint, Quaternion.FromToRotation(Vector3.forward, hitDirection)), deathEffect.startLifetime);
            main.Invoke("Died", deathEffect.startLifetime / 2f);
            soundVisualizer.Reset();
            gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        // Pins the height to 1 every frame, whatever physics did.
        transform.position = new Vector3(transform.position.x, 1f, transform.position.z);
        if (!main.inMenu && main.isPlaying)
        {
            // The camera moves 80% of the way to the player each frame, then 10 is added on top.
            // With the camera at x 0 and the player at x 10, the new x is 8. The height settles
            // where y = 0.2y + 0.8 + 10, which is 13.5.
            viewCamera.transform.position = Vector3.Lerp(viewCamera.transform.position, transform.position, 0.8f) + Vector3.up * 10f;
        }
    }

    IEnumerator Walking()
    {
        while (true)
        {
            if (velocityFloat != 0f && soundVisualizer.gameObject.activeInHierarchy)
            {
                // The footstep range is twice hearRange. Steps repeat every 0.75 s while moving;
                // while still, the condition is rechecked every frame.
                soundVisualizer.Footstep(playerAbilities.hearRange * 2f, 1.5f, false);
                yield return new WaitForSeconds(0.75f);
            }
            else
            {
                yield return null;
            }
        }
        
    }

    void Update()
    {
        if (main.isPlaying && !main.dead)
        {
            // Speed scales with stick deflection: the length is clamped to 100 and divided by 80.
            // A deflection of 40 gives 0.5 × 6 = 3, and 100 or more gives 1.25 × 6 = 7.5.
            velocity = new Vector3(leftJoystick.localPosition.x, 0f, leftJoystick.localPosition.y).normalized * Mathf.Clamp(Mathf.Sqrt(Mathf.Pow(leftJoystick.localPosition.x, 2f) + Mathf.Pow(leftJoystick.localPosition.y, 2f)), 0f, 100f) / 80f * moveSpeed;
            if (playerAbilities.dualState == 1 || (playerAbilities.dualState == 2 && rightJoystick.localPosition != Vector3.zero))
            {
                Vector3 lookVelocity = new Vector3(rightJoystick.localPosition.x, 0f, rightJoystick.localPosition.y).normalized;
                // A centred stick keeps the last targetRotation rather than building a look
                // rotation from a zero vector.
                if (lookVelocity != Vector3.zero)
                {
                    targetRotation = Quaternion.LookRotation(lookVelocity);
                }
                aimIK.lookWeight = 1f;
                // The aim pivot and the view cone each turn toward the target by at most 800
                // degrees per second.
                lookRot.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(lookRot.eulerAngles.y, targetRotation.eulerAngles.y, 800f * Time.deltaTime);
                GetComponent<FieldOfView>().angleOffset = Mathf.MoveTowardsAngle(GetComponent<FieldOfView>().angleOffset, targetRotation.eulerAngles.y, 800f * Time.deltaTime);
                // Aim inside the rear half, between 90 and 270 degrees relative to the body, flips
                // the model by 180 degrees.
                if (lookRot.localEulerAngles.y >= 270 || lookRot.localEulerAngles.y <= 90)
                {
                    player.localEulerAngles = Vector3.zero;
                }
				else
				{
					player.localEulerAngles = Vector3.up*180;
				}
            }

            if (velocity != Vector3.zero)
            {	
                Quaternion rotation = Quaternion.LookRotation(velocity);
				transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, rotation.eulerAngles.y, 800f * Time.deltaTime);
                // Without right-stick aiming, the pivot recentres on the body, the view cone
                // follows the walking direction and the head look weight drops to 0.
                if (playerAbilities.dualState == 0 || (playerAbilities.dualState == 2 && rightJoystick.localPosition == Vector3.zero))
                {
                    lookRot.localEulerAngles = Vector3.up * Mathf.MoveTowardsAngle(lookRot.localEulerAngles.y, 0f, 800f * Time.deltaTime);
                    GetComponent<FieldOfView>().angleOffset = Mathf.MoveTowardsAngle(GetComponent<FieldOfView>().angleOffset, transform.eulerAngles.y, 800f * Time.deltaTime);
                    player.localEulerAngles = Vector2.zero;
                    aimIK.lookWeight = 0f;
                }
                GetComponent<PlayerAbilities>().isWalking = true;
                // The hearing range grows with measured speed; adjHearRange 1 at speed 6 gives 6.
                playerAbilities.hearRange = (playerAbilities.adjHearRange) * velocityFloat;
            }
            else
            {
                // Standing still zeroes velocityFloat at once, without waiting for the next
                // GetSpeed sample, so Walking stops emitting footsteps.
                velocityFloat = 0f;
                GetComponent<PlayerAbilities>().isWalking = false;
            }
        }
        
	}

	void FixedUpdate()
	{
        if (main.isPlaying && !main.dead)
        {
            // Velocity is scaled by the fixed step; 6 units/s at 0.02 s moves 0.12 units per step.
            _rigidbody.MovePosition(_rigidbody.position + velocity * Time.fixedDeltaTime);
        }
	}
}
