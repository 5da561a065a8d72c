/*
 * Shows a text object while a collider tagged "car" is inside this trigger and hides it when that
 * collider leaves.
 */
using UnityEngine;

public class vehicle_mouse : MonoBehaviour
{
    public GameObject text;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "car")
        {
            text.SetActive(true);

        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "car")
        {
            text.SetActive(false);

        }
    }
}
