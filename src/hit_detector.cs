using UnityEngine;

/// <summary>
/// Turns the shared speed into two static hit flags: hit for cars (20 by default) and hit2 for NPCs
/// (10).
/// </summary>
public class hit_detector : MonoBehaviour
{
    public int speed_detector_car = 20;
    public int speed_detector_npc = 10;
    /// <summary>
    /// Static, so every instance reads and writes the same speed.
    /// </summary>
    public static float speed_active;
    public static bool hit;
    public static bool hit2;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(speed_active >= speed_detector_car){
            hit = true;
        }else{
            hit = false;
        }

        if(speed_active >= speed_detector_npc){
            hit2 = true;
        }else{
            hit2 = false;
        }
        
    }
}
