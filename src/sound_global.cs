using UnityEngine;

/// <summary>
/// Shared volume from 0 to 1, kept between scenes; 1 until the menu loads the saved value.
/// </summary>
public class sound_global : MonoBehaviour
{
    public static float volume_sounds = 1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
