/*
 * Runs a dialog with no trigger. Start shows the line at numberDialog and each Return advances it.
 * Once the index passes the end of the chosen language's array, the object deactivates itself.
 * While it runs, it hides dialogs_ost and dialogs_ost2 every frame, and end1 reads numberDialog to
 * time its pictures.
 */
using UnityEngine;
using TMPro;

public class dialog_wan : MonoBehaviour
{
    public int numberDialog;
    public string[] message;
    public string[] messageeng;
    public TMP_Text text_dialog;
    public GameObject dialogs_ost;
    public GameObject dialogs_ost2;
    void Start()
    {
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
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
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
        }
        // Checked every frame, not only on a press, so an index already past the end, or an empty
        // array, closes the dialog on its first Update.
        if (langue_setting.langue == 0)
        {
            if (numberDialog >= message.Length)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (numberDialog >= messageeng.Length)
            {
                gameObject.SetActive(false);
            }
        }
        dialogs_ost.SetActive(false);
        dialogs_ost2.SetActive(false);
    }
}
