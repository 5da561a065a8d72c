using UnityEngine;

/// <summary>
/// Put on traffic objects: they switch themselves off while traffic is 0 and stay off if it goes
/// back to 1.
/// </summary>
public class traffic_option : MonoBehaviour
{
    public static int traffic = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(traffic == 0){
            gameObject.SetActive(false);
        }
    }
}
