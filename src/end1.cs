/*
 * Ending scene. Start records the sun flag in PlayerPrefs and unlocks an achievement chosen by
 * scene name. Update then reveals pictures as the dialog_wan on dialog advances.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class end1 : MonoBehaviour
{
    public GameObject image1;
    public GameObject image2;
    public GameObject image_fon;
    public GameObject titr;
    public GameObject dialog;
    float s;
    void Start()
    {
        PlayerPrefs.SetInt("sun", 1);
        PlayerPrefs.Save();
        if (SceneManager.GetActiveScene().name == "End1")
            SYMETIA.Cp67Achievements.Unlock("ACH_CASE_CLOSED");
        else
            SYMETIA.Cp67Achievements.Unlock("ACH_CASE_CLOSED_ALT");
        image1.SetActive(false);
        image2.SetActive(false);
        titr.SetActive(false);
        image_fon.SetActive(true);
    }
    void Update()
    {
        dialog_wan dialog_end = dialog.GetComponent<dialog_wan>();
        // From index 4, image1 replaces the background; from index 8, image2 shows and a timer
        // starts.
        if (dialog_end.numberDialog >= 4)
        {
            image1.SetActive(true);
            image_fon.SetActive(false);
        }
        if (dialog_end.numberDialog >= 8)
        {
            image2.SetActive(true);
            s += Time.deltaTime;
            // Titles appear after 5 s, and Return loads the menu scene only after 10 s.
            if (s > 5) { titr.SetActive(true); }
            if (s > 10 && Input.GetKeyDown(KeyCode.Return)) { SceneManager.LoadScene("menu"); }
        }
    }
}
