/*
 * Steps through three task panels. task1 shows first, E switches to task2 and unlocks every
 * target, Return moves from task2 to task3, and a further Return closes the object.
 */
using UnityEngine;
public class tasks : MonoBehaviour {
    public GameObject task1;
    public GameObject task2;
    public GameObject task3;
    public GameObject camera_start;
    public GameObject text_target;
    public GameObject music;
    public GameObject[] targets;
    public GameObject dialog;
    // Use this for initialization
    void Start () {
        task1.SetActive(true);
        task2.SetActive(false);
        task3.SetActive(false);
        dialog.SetActive(false);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            task1.SetActive(false);
            task2.SetActive(true);
            // The mission distance flag and the music switch are set inside this loop along with
            // each target_menu, so an empty targets array leaves them unchanged.
            foreach (GameObject obj in targets)
            {
                target_menu target = obj.GetComponent<target_menu>();
                target.block_rasst = false;
                target.block_car = false;
                target.rasst = true;
                target_mission mission_target = camera_start.GetComponent<target_mission>();
                mission_target.active_rasst = true;
                AudioSource music_ticok = music.GetComponent<AudioSource>();
                music_ticok.enabled = false;
            }
            text_target.SetActive(true);
            dialog.SetActive(true);
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Checked before task2, so the press that reveals task3 does not also close the
            // object.
            if (task3.activeSelf)
            {
                gameObject.SetActive(false);
            }
            if (task2.activeSelf)
            {
                task3.SetActive(true);
                task2.SetActive(false);
            }
        }
    }
}
