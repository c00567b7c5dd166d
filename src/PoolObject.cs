/*
 * Base for pooled objects: overridable reuse hook, and Destroy only deactivates.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour {

    public virtual void OnObjectReuse(float newSpeed){
    
    }
	
	protected void Destroy () {
        gameObject.SetActive(false);
	}
}
