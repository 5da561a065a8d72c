using UnityEngine;

/// <summary>
/// F toggles the lights object on and off.
/// </summary>
public class light_player : MonoBehaviour
{
    public GameObject lights;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F)){
            if(lights.activeSelf){
                lights.SetActive(false);
            }else{
                lights.SetActive(true);
            }
        }
    }
}
