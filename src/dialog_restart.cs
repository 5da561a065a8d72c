/*
 * Holds one static flag; dialog_system resets its line index to 0 every frame while the flag is
 * true.
 */
using UnityEngine;

public class dialog_restart : MonoBehaviour
{
    public static bool restart;
    void Start()
    {
    }

    void Update()
    {
    }
}
