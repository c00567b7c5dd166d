using UnityEngine;

public class SpecialItem : MonoBehaviour {

    /// <summary>
    /// On trigger entry, starts a special draw on the entering collider's PlayerAbilities, then
    /// removes this item.
    /// </summary>
    void OnTriggerEnter (Collider c) {
        Debug.Log("collided");
        c.GetComponent<PlayerAbilities>().StartSpecial();
        Destroy(gameObject);
	}
}
