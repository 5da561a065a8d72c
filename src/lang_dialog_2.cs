using UnityEngine;
using TMPro;

/// <summary>
/// Same as lang_dialog, but text comes from the Inspector and may be on another object.
/// </summary>
public class lang_dialog_2 : MonoBehaviour
{
    public TMP_Text text;
    [TextArea(3,10)]
    public string text_eng;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(langue_setting.langue == 1){
            text.text = text_eng;
        }
    }
}
