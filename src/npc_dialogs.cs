/*
 * Shows an NPC conversation line by line in a TextMeshPro field while an object tagged "obzor_npc"
 * is inside this trigger. One of ten conversations is picked at random, each with a Russian array
 * (messageN) and an English array (messageNeng) chosen by the static langue_setting.langue.
 * OnTriggerStay keeps the current line displayed and arms Return handling, Update advances
 * numberDialog on Return and hides the panel past the array end, and OnTriggerExit hides the panel
 * and rewinds. The static dialog_restart.restart flag, raised elsewhere, forces the index back to
 * zero on every frame it is set.
 */
using UnityEngine;
using TMPro;

public class npc_dialogs : MonoBehaviour
{
    /// <summary>
    /// Index of the line being shown in the chosen array, where 0 is the first line; any value at
    /// or past the array length means the conversation is over and the panel is hidden.
    /// </summary>
    public int numberDialog = 0;
    /// <summary>
    /// Russian lines for conversation 1, and message2 to message10 hold conversations 2 to 10 the
    /// same way. An empty array hides the panel as soon as it is checked, because 0 &gt;= Length.
    /// </summary>
    public string[] message1;
    public string[] message2;
    public string[] message3;
    public string[] message4;
    public string[] message5;
    public string[] message6;
    public string[] message7;
    public string[] message8;
    public string[] message9;
    public string[] message10;

    /// <summary>
    /// English counterparts, used whenever langue_setting.langue is not 0; each is bounded by its
    /// own length, so the two languages may differ in how many Return presses a conversation takes.
    /// </summary>
    public string[] message1eng;
    public string[] message2eng;
    public string[] message3eng;
    public string[] message4eng;
    public string[] message5eng;
    public string[] message6eng;
    public string[] message7eng;
    public string[] message8eng;
    public string[] message9eng;
    public string[] message10eng;

    /// <summary>
    /// Panel shown on entry and hidden at the end of a conversation or on exit.
    /// </summary>
    public GameObject text;
    /// <summary>
    /// Receives the current line.
    /// </summary>
    public TMP_Text text_dialog;
    /// <summary>
    /// Set by OnTriggerStay once the tagged object is inside and cleared on exit; only while it is
    /// set does Return advance the dialogue.
    /// </summary>
    private bool trigger;
    /// <summary>
    /// Conversation number from 1 to 10; a value outside that range would match no branch, so
    /// nothing would be written.
    /// </summary>
    private int dialog;
    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with int arguments excludes the upper bound, so 1..11 yields 1 through 10,
        // one per array pair.
        dialog = Random.Range(1, 11);
    }

    // Update is called once per frame
    void Update()
    {
        // While the flag is up the index is rewound every frame, so any advance lasts at most one
        // frame and the conversation stays at its first line.
        if (dialog_restart.restart == true)
        {
            numberDialog = 0;
        }
        // Return is read only after at least one OnTriggerStay call with the tagged object has
        // armed trigger.
        if (trigger == true && Input.GetKeyDown(KeyCode.Return))
        {

            numberDialog++;
            // Each of the ten branches repeats the same steps for its own array pair; exactly one
            // matches the stored number.
            if (dialog == 1)
            { 
                // Language 0 selects the Russian array, and every other value falls through to the
                // English one.
                if (langue_setting.langue == 0)
                {
                    // The two checks are complementary: past the end the panel is hidden and no
                    // element is read, otherwise the line is written, so an out-of-range index
                    // never reaches the array access.
                    if (numberDialog >= message1.Length)
                    {
                        text.SetActive(false);
                    }

                    // Writing the line here makes the change visible in the same frame as the key
                    // press instead of waiting for the next stay callback.
                    if (numberDialog < message1.Length)
                    {
                        text_dialog.text = message1[numberDialog];
                    }
                }
                else
                {
                    // English path, with the same bounds handling against the English array's own
                    // length.
                    if (numberDialog >= message1eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message1eng.Length)
                    {
                        text_dialog.text = message1eng[numberDialog];
                    }
                }
            }

            if (dialog == 2)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message2.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message2.Length)
                    {
                        text_dialog.text = message2[numberDialog];
                    }
                }
                else
                {
                    // Because each language has its own bound, a switch mid-conversation can end
                    // it early or extend it; for example with 4 Russian and 2 English lines, index
                    // 3 ends the conversation on the English side.
                    if (numberDialog >= message2eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message2eng.Length)
                    {
                        text_dialog.text = message2eng[numberDialog];
                    }
                }
            }

            if (dialog == 3)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message3.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message3.Length)
                    {
                        text_dialog.text = message3[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message3eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message3eng.Length)
                    {
                        text_dialog.text = message3eng[numberDialog];
                    }
                }
            }

            if (dialog == 4)
            {
                if (langue_setting.langue == 0) {
                    if (numberDialog >= message4.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message4.Length)
                    {
                        text_dialog.text = message4[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message4eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message4eng.Length)
                    {
                        text_dialog.text = message4eng[numberDialog];
                    }
                }
            }

            if (dialog == 5)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message5.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message5.Length)
                    {
                        text_dialog.text = message5[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message5eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message5eng.Length)
                    {
                        text_dialog.text = message5eng[numberDialog];
                    }
                }
            }

            if (dialog == 6)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message6.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message6.Length)
                    {
                        text_dialog.text = message6[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message6eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message6eng.Length)
                    {
                        text_dialog.text = message6eng[numberDialog];
                    }
                }
            }

            if (dialog == 7)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message7.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message7.Length)
                    {
                        text_dialog.text = message7[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message7eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message7eng.Length)
                    {
                        text_dialog.text = message7eng[numberDialog];
                    }
                }
            }

            if (dialog == 8)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message8.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message8.Length)
                    {
                        text_dialog.text = message8[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message8eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message8eng.Length)
                    {
                        text_dialog.text = message8eng[numberDialog];
                    }
                }
            }

            if (dialog == 9)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message9.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message9.Length)
                    {
                        text_dialog.text = message9[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message9eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message9eng.Length)
                    {
                        text_dialog.text = message9eng[numberDialog];
                    }
                }
            }

            // Last branch; adding an eleventh conversation needs a new array pair, a branch here
            // and in OnTriggerStay, and the Random.Range upper bound in Start and OnTriggerEnter
            // raised to 12.
            if (dialog == 10)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message10.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message10.Length)
                    {
                        text_dialog.text = message10[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message10eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message10eng.Length)
                    {
                        text_dialog.text = message10eng[numberDialog];
                    }
                }
            }
        }
    }


    /// <summary>
    /// Entering picks a fresh dialogue, so each visit may show a different conversation;
    /// numberDialog is reset on exit or while the restart flag is up.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Other colliders entering the zone are ignored.
        if (other.gameObject.tag == "obzor_npc")
        {
            
            // Only the panel is shown here; OnTriggerStay fills in the text on the following
            // physics steps.
            text.SetActive(true);
            // Uses the same 1 to 10 range as Start, replacing the conversation picked there on
            // every entry.
            dialog = Random.Range(1, 11);
           
           

        }
        
    }

    /// <summary>
    /// Leaving the zone ends the conversation whatever its progress.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "obzor_npc")
        {
            
            text.SetActive(false);
            // Rewound so the next visit starts at the first line of whichever conversation the
            // next entry picks.
            numberDialog = 0;
            // Disarms Return so presses outside the zone do not advance a hidden conversation.
            trigger = false;

        }
    }

    /// <summary>
    /// Runs on every physics step while the tagged object stays inside. It rewrites the current
    /// line, so text appears before any key press, and then arms Return handling.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
     
        // Same tag filter as on entry and exit.
        if (other.gameObject.tag == "obzor_npc")
        {
            // Mirrors the branches in Update without the increment. Because this runs
            // continuously, a finished conversation keeps its panel hidden until the object leaves
            // and re-enters.
            if (dialog == 1)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message1.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message1.Length)
                    {
                        text_dialog.text = message1[numberDialog];
                    }
                }
                else
                {
                    // The language is read on every stay step, so changing langue_setting.langue
                    // mid-conversation swaps the displayed line to the other array at the same
                    // index.
                    if (numberDialog >= message1eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message1eng.Length)
                    {
                        text_dialog.text = message1eng[numberDialog];
                    }
                }
            }

            if (dialog == 2)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message2.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message2.Length)
                    {
                        text_dialog.text = message2[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message2eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message2eng.Length)
                    {
                        text_dialog.text = message2eng[numberDialog];
                    }
                }
            }

            if (dialog == 3)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message3.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message3.Length)
                    {
                        text_dialog.text = message3[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message3eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message3eng.Length)
                    {
                        text_dialog.text = message3eng[numberDialog];
                    }
                }
            }

            if (dialog == 4)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message4.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message4.Length)
                    {
                        text_dialog.text = message4[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message4eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message4eng.Length)
                    {
                        text_dialog.text = message4eng[numberDialog];
                    }
                }
            }

            if (dialog == 5)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message5.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message5.Length)
                    {
                        text_dialog.text = message5[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message5eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message5eng.Length)
                    {
                        text_dialog.text = message5eng[numberDialog];
                    }
                }
            }

            if (dialog == 6)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message6.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message6.Length)
                    {
                        text_dialog.text = message6[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message6eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message6eng.Length)
                    {
                        text_dialog.text = message6eng[numberDialog];
                    }
                }
            }

            if (dialog == 7)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message7.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message7.Length)
                    {
                        text_dialog.text = message7[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message7eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message7eng.Length)
                    {
                        text_dialog.text = message7eng[numberDialog];
                    }
                }
            }

            if (dialog == 8)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message8.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message8.Length)
                    {
                        text_dialog.text = message8[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message8eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message8eng.Length)
                    {
                        text_dialog.text = message8eng[numberDialog];
                    }
                }
            }

            if (dialog == 9)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message9.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message9.Length)
                    {
                        text_dialog.text = message9[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message9eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message9eng.Length)
                    {
                        text_dialog.text = message9eng[numberDialog];
                    }
                }
            }

            // Final branch of this chain; it and the matching chain in Update must be kept in step
            // when lines or conversations are added.
            if (dialog == 10)
            {
                if (langue_setting.langue == 0)
                {
                    if (numberDialog >= message10.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message10.Length)
                    {
                        text_dialog.text = message10[numberDialog];
                    }
                }
                else
                {
                    if (numberDialog >= message10eng.Length)
                    {
                        text.SetActive(false);
                    }

                    if (numberDialog < message10eng.Length)
                    {
                        text_dialog.text = message10eng[numberDialog];
                    }
                }
            }
            // Set after the text is written, so Return is honored only after a stay callback has
            // displayed the current line.
            trigger = true;
        }
        
    }

    
}
