using UnityEngine;

public class langue_setting : MonoBehaviour
{
    /// <summary>
    /// 0 is Russian and any other value is English; the default 1 holds until the menu loads the
    /// saved value.
    /// </summary>
    public static int langue = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
