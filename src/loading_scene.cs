using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Waits one second, then loads the game scene picked by save_and_load.game_load.
/// </summary>
public class loading_scene : MonoBehaviour
{
    float s;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        s += Time.deltaTime;
        if(s >= 1.0f){
            // New games and loaded saves share a scene; mode 2 uses the scene with the other sun.
            if(save_and_load.game_load == 0 || save_and_load.game_load == 1){
                SceneManager.LoadScene("NewController");
            }
            if(save_and_load.game_load == 2){
                SceneManager.LoadScene("NewController_sun");
            }
        }
    }
}
