using UnityEngine;

/// <summary>
/// Moves this blocker between pos and its starting place every period seconds.
/// </summary>
public class perekrestok_stop : MonoBehaviour
{
    public float period = 5f;

    public Vector3 pos;
    /// <summary>
    /// Start position captured in Start, so pos must be set in the Inspector as the alternate
    /// place.
    /// </summary>
    Vector3 startPos;

    public float nextActionTime;

    bool atAlternate;
    

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
        // A positive preset value acts as a first switch time, letting blockers be staggered; 0 or
        // less means one period from start.
        if(nextActionTime <= 0)
            nextActionTime = Time.time + period;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > nextActionTime)
        {
            // Adds the period instead of resetting from Time.time, so switches keep a fixed
            // rhythm; after a long stall it catches up one switch per frame.
            nextActionTime += period;
            atAlternate = !atAlternate;
            transform.position = (atAlternate ? pos : startPos);
        }
    }
}
