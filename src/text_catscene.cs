/*
 * Shows image1 for 7 s, then image2, and closes after 12 s or on the first Return press.
 */
using UnityEngine;

public class text_catscene : MonoBehaviour {
    public GameObject image1;
    public GameObject image2;

    private float s;
	void Start () {
        image1.SetActive(true);
        image2.SetActive(false);
    }
	
	void Update () {
        s += Time.deltaTime;
        if (s > 7) { image1.SetActive(false); image2.SetActive(true); }
        if (s > 12) { gameObject.SetActive(false); }
        if (Input.GetKeyDown(KeyCode.Return)) { gameObject.SetActive(false); }
    }
}
