/*
 * Steps a player through a line-by-line dialog inside a trigger volume. While the Player stays
 * inside, OnTriggerStay shows the current line of message or messageeng, chosen by
 * langue_setting.langue, and sets trigger. Update then advances numberDialog on each Return press.
 * Once the index passes the last line the panel closes and, if remove_dialog is set, the object is
 * deactivated. A dron dialog is first counted toward mission_complete.drons and saved.
 */
using UnityEngine;
using EvolveGames;
using TMPro;

public class dialog_system : MonoBehaviour
{
    /// <summary>
    /// Index of the line shown. With three lines, indices 0 to 2 are shown, and the third Return
    /// makes it 3, which closes the dialog.
    /// </summary>
    public int numberDialog;
    public string[] message;
    public string[] messageeng;
    public TMP_Text text_dialog;
    public GameObject text;
    /// <summary>
    /// True only while the Player is inside the volume, so Return presses elsewhere do not advance
    /// this dialog.
    /// </summary>
    private bool trigger;
    /// <summary>
    /// Marks a dialog that adds one drone to mission_complete when finished; it is cleared after
    /// counting, so the drone is counted once.
    /// </summary>
    public bool dron;
    public bool remove_dialog = true;
    void Start()
    {
    }
    void Update()
    {
        // While the static flag holds, each frame sends this dialog back to its first line.
        if (dialog_restart.restart == true)
        {
            numberDialog = 0;
        }
        if (trigger == true && Input.GetKeyDown(KeyCode.Return))
        {
            numberDialog++;
            if (langue_setting.langue == 0)
            {
                if (numberDialog < message.Length)
                {
                    text_dialog.text = message[numberDialog];
                }
            }
            else
            {
                if (numberDialog < messageeng.Length)
                {
                    text_dialog.text = messageeng[numberDialog];
                }
            }
            // Checked after the display so the press past the last line is the one that closes it.
            // A drone dialog stays active until the next stay frame counts the drone and removes it.
            if (langue_setting.langue == 0)
            {
                if (numberDialog >= message.Length)
                {
                    text.SetActive(false);
                    if (remove_dialog && !dron)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (numberDialog >= messageeng.Length)
                {
                    text.SetActive(false);
                    if (remove_dialog && !dron)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            text.SetActive(true);
        }
    }
    /// <summary>
    /// Leaving does not reset numberDialog, so re-entering resumes at the same line.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            text.SetActive(false);
            trigger = false;
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (langue_setting.langue == 0)
            {
                if (numberDialog >= message.Length)
                {
                    if (dron == true)
                    {
                        // Looks up a mission_complete in the scene each time a drone is counted.
                        mission_complete check_mission = FindObjectOfType<mission_complete>();
                        check_mission.drons++;
                        check_mission.drons_text = true;
                        // Stores the new total under the Drons key in PlayerPrefs.
                        PlayerPrefs.SetInt("Drons", check_mission.drons);
                        PlayerPrefs.Save();
                        dron = false;
                    }
                    text.SetActive(false);
                    // With remove_dialog false, the finished dialog keeps its object; later stay
                    // frames hide the panel again and count nothing more.
                    if (remove_dialog)
                    {
                        gameObject.SetActive(false);
                    }
                }
                if (numberDialog < message.Length)
                {
                    text_dialog.text = message[numberDialog];
                }
                trigger = true;
            }
            else
            {
                if (numberDialog >= messageeng.Length)
                {
                    if (dron == true)
                    {
                        mission_complete check_mission = FindObjectOfType<mission_complete>();
                        check_mission.drons++;
                        check_mission.drons_text = true;
                        PlayerPrefs.SetInt("Drons", check_mission.drons);
                        PlayerPrefs.Save();
                        dron = false;
                    }
                    text.SetActive(false);
                    if (remove_dialog)
                    {
                        gameObject.SetActive(false);
                    }
                }
                if (numberDialog < messageeng.Length)
                {
                    text_dialog.text = messageeng[numberDialog];
                }
                trigger = true;
            }
        }
    }
}
