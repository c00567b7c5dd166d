/*
 * Drives the Animator's inverse kinematics on each IK pass. The head looks toward lookObj, scaled
 * by lookWeight, and the right hand is pulled onto aimPos. Each part is skipped while its target
 * is null.
 */
using UnityEngine;

public class AimIK : MonoBehaviour
{
    private Animator anim;
    public Transform aimPos;
    public Transform lookObj;
    public float lookWeight;
    public float aimLerp;
    
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
    }

    void OnAnimatorIK()
    {
        if (lookObj != null)
        {
            anim.SetLookAtWeight(lookWeight);
            anim.SetLookAtPosition(lookObj.position);
        }
        if (aimPos != null)
        {
            // aimLerp weights both position and rotation; at 0 the animated hand pose is kept.
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, aimLerp);
            anim.SetIKRotationWeight(AvatarIKGoal.RightHand, aimLerp);
            anim.SetIKPosition(AvatarIKGoal.RightHand, aimPos.position);
            anim.SetIKRotation(AvatarIKGoal.RightHand, aimPos.rotation);
        }
    }
}
