using UnityEngine;

/// <summary>
/// Applies the shared volume to the listener every frame in this scene.
/// </summary>
public class sounds_setting : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        AudioListener.volume = sound_global.volume_sounds;
    }
}
