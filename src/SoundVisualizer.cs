/*
 * Shows footsteps as expanding, fading rings using four circle instances reused round-robin.
 * Footstep starts a SoundLerp coroutine on the next circle, stopping any still running on it;
 * setting the footstep flag triggers one with the inspector sizes. While mapMaker is generating,
 * rings are rebuilt every frame and no new ones start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundVisualizer : MonoBehaviour {
 
    public Transform circlePrefab;
    Transform[] circles;
    Coroutine[] lerps;
    int circleIndex;
    public int size;
    public float barSize;
    public float barSpeed;
    public bool footstep;
    Queue<RectTransform> shuffledBars;
    public MapMaker mapMaker;

	void Start () 
    {  
        Reset();
	}

    public void Reset()
    {
        // Every child is destroyed, old circles included, before four fresh ones are created.
        foreach (Transform t in this.transform)
            Destroy(t.gameObject);
        // The count of 4 must match the wrap in Footstep.
        circles = new Transform[4];
        lerps = new Coroutine[4];
        for (int i = 0; i < 4; i++)
        {
            // Rotated 90 degrees on x so the ring lies flat.
            circles[i] = Instantiate(circlePrefab, transform.position, Quaternion.Euler(90, 0, 0));
            circles[i].localScale = Vector3.zero;
            circles[i].parent = transform;
        }

    }

    void Update()
    {
        if (mapMaker.Generating)
            Reset();
        if (footstep)
        {
            Footstep(barSize, barSpeed, false);
            footstep = false;
        }

        
    }

    public void Footstep(float _barSize, float _barSpeed, bool destroy)
    {
        if (!mapMaker.Generating)
        {
            circles[circleIndex].GetComponent<Renderer>().material.color = Color.white;
            // Stopping the previous lerp on this slot keeps two coroutines from driving one
            // circle.
            if (lerps[circleIndex] != null)
                StopCoroutine(lerps[circleIndex]);
            lerps[circleIndex] = StartCoroutine(SoundLerp(circleIndex, _barSpeed, _barSize, destroy));
            circleIndex += 1;
            if (circleIndex == 4)
                circleIndex = 0;
        }
    }


    IEnumerator SoundLerp(int i, float _barSpeed, float _barSize, bool destroy)
    {
        float lerpPercent = 0;
        Material circleMat = circles[i].GetComponent<Renderer>().material;
        Color initialColor = circleMat.color;
        while (true)
        {
            // Each frame closes a barSpeed*deltaTime fraction of the remaining gap: speed 5 at
            // 0.02 s gives 0.1, then 0.19, ending at 0.95. A product of 1 or more finishes in one
            // frame, since Mathf.Lerp clamps t.
            lerpPercent = Mathf.Lerp(lerpPercent, 1, _barSpeed * Time.deltaTime);
            circles[i].localScale =  Vector3.one * _barSize * lerpPercent;
            circleMat.color = Color.Lerp(initialColor, Color.clear, lerpPercent);
            if (lerpPercent >= .95f || mapMaker.Generating)
                break;
            yield return null;
        }
        // This removes the whole visualizer at frame end, so the next line still runs.
        if (destroy)
            Destroy(gameObject);
        circles[i].localScale = Vector3.zero;
    }
}
