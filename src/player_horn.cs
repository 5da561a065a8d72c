using UnityEngine;
using SYMETIA;

/// <summary>
/// Holds the horn object active while G is held and counts presses toward a horn achievement.
/// </summary>
public class player_horn : MonoBehaviour
{
    public GameObject horn;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            horn.SetActive(true);
            // Each press adds 1 to the stored horn count; the unlock fires on every press from the
            // 67th on.
            if (Cp67Achievements.Bump("horn", 1) >= 67)
            {
                Cp67Achievements.Unlock("ACH_HORN_67");
            }
        }
        if (Input.GetKeyUp(KeyCode.G))
        {
            horn.SetActive(false);
        }
    }
}
