/*
 * Shows a short random remark when a car is hit. Entering a hit or hit2 volume while the matching
 * static hit_detector flag is set reveals text and picks one of ten lines. Each frame of contact
 * writes that line and arms a timer, and Update keeps writing it for 3 s before hiding text. A
 * langue_setting.langue of 0 selects message1 to message10; any other value selects the eng
 * variants.
 */
using UnityEngine;
using TMPro;

public class dialog_hit_cars : MonoBehaviour
{
    /// <summary>
    /// Ten lines used when langue_setting.langue is 0; dialog maps 1 to message1 up to 10 to
    /// message10.
    /// </summary>
    public string message1;
    public string message2;
    public string message3;
    public string message4;
    public string message5;
    public string message6;
    public string message7;
    public string message8;
    public string message9;
    public string message10;
    /// <summary>
    /// Used for any langue value other than 0, matched by the same index as the fields above.
    /// </summary>
    public string message1eng;
    public string message2eng;
    public string message3eng;
    public string message4eng;
    public string message5eng;
    public string message6eng;
    public string message7eng;
    public string message8eng;
    public string message9eng;
    public string message10eng;
    /// <summary>
    /// Panel switched on by OnTriggerEnter and off after the display time; text_dialog is the label
    /// whose text is replaced.
    /// </summary>
    public GameObject text;
    public TMP_Text text_dialog;
    /// <summary>
    /// Which line to show, from 1 to 10.
    /// </summary>
    int dialog;
    /// <summary>
    /// Set by OnTriggerStay and cleared after the display time; Update only counts and writes while
    /// it is set.
    /// </summary>
    bool trigger;
    /// <summary>
    /// Seconds since trigger was set. Continued contact does not reset it, so the 3 s run from the
    /// first contact frame, not the last.
    /// </summary>
    private float s;
    void Start()
    {
        // Random.Range with ints excludes 11, so the value is 1 to 10; OnTriggerEnter picks a
        // fresh one for each hit.
        dialog = Random.Range(1, 11);
    }

    void Update()
    {
        // The label is rewritten every frame, so a change of langue_setting.langue during the 3 s
        // shows the other language at once.
        if (trigger == true)
        {
            s += Time.deltaTime;
            if (dialog == 1)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message1;
                }
                else
                {
                    text_dialog.text = message1eng;
                }
            }
            if (dialog == 2)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message2;
                }
                else
                {
                    text_dialog.text = message2eng;
                }
            }
            if (dialog == 3)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message3;
                }
                else
                {
                    text_dialog.text = message3eng;
                }
            }
            if (dialog == 4)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message4;
                }
                else
                {
                    text_dialog.text = message4eng;
                }
            }
            if (dialog == 5)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message5;
                }
                else
                {
                    text_dialog.text = message5eng;
                }
            }
            if (dialog == 6)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message6;
                }
                else
                {
                    text_dialog.text = message6eng;
                }
            }
            if (dialog == 7)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message7;
                }
                else
                {
                    text_dialog.text = message7eng;
                }
            }
            if (dialog == 8)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message8;
                }
                else
                {
                    text_dialog.text = message8eng;
                }
            }
            if (dialog == 9)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message9;
                }
                else
                {
                    text_dialog.text = message9eng;
                }
            }
            if (dialog == 10)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message10;
                }
                else
                {
                    text_dialog.text = message10eng;
                }
            }
            // After 3 s the panel is hidden and the timer restarts. If contact goes on,
            // OnTriggerStay sets trigger again, but the panel stays hidden until a new
            // OnTriggerEnter.
            if (s >= 3)
            {
                text.SetActive(false);
                trigger = false;
                s = 0;
            }
        }

    }
    void OnTriggerEnter(Collider other)
    {
        // Each tag must match its own flag: a hit volume needs hit, and a hit2 volume needs hit2.
        if ((other.gameObject.tag == "hit" && hit_detector.hit == true) || (other.gameObject.tag == "hit2" && hit_detector.hit2 == true))
        {
            text.SetActive(true);
            dialog = Random.Range(1, 11);
        }
    }
    void OnTriggerStay(Collider other)
    {
        // Same test as OnTriggerEnter; while it holds, the line is written on each contact frame
        // before Update's timer takes over.
        if ((other.gameObject.tag == "hit" && hit_detector.hit == true) || (other.gameObject.tag == "hit2" && hit_detector.hit2 == true))
        {
            if (dialog == 1)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message1;
                }
                else
                {
                    text_dialog.text = message1eng;
                }
            }
            if (dialog == 2)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message2;
                }
                else
                {
                    text_dialog.text = message2eng;
                }
            }
            if (dialog == 3)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message3;
                }
                else
                {
                    text_dialog.text = message3eng;
                }
            }
            if (dialog == 4)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message4;
                }
                else
                {
                    text_dialog.text = message4eng;
                }
            }
            if (dialog == 5)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message5;
                }
                else
                {
                    text_dialog.text = message5eng;
                }
            }
            if (dialog == 6)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message6;
                }
                else
                {
                    text_dialog.text = message6eng;
                }
            }
            if (dialog == 7)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message7;
                }
                else
                {
                    text_dialog.text = message7eng;
                }
            }
            if (dialog == 8)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message8;
                }
                else
                {
                    text_dialog.text = message8eng;
                }
            }
            if (dialog == 9)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message9;
                }
                else
                {
                    text_dialog.text = message9eng;
                }
            }
            if (dialog == 10)
            {
                if (langue_setting.langue == 0)
                {
                    text_dialog.text = message10;
                }
                else
                {
                    text_dialog.text = message10eng;
                }
            }
            // Starts or keeps the display timer; s is left as it is.
            trigger = true;
        }
    }
}
