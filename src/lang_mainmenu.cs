using UnityEngine;
using TMPro;

/// <summary>
/// Sets the text for both languages every frame, so switching language in the menu takes effect at
/// once.
/// </summary>
public class lang_mainmenu : MonoBehaviour
{
    public TMP_Text text;
    [TextArea(3,10)]
    public string text_eng;
    [TextArea(3,10)]
    public string text_rus;
    // Start is called before the first frame update
    void Start()
    {
        // The TextMeshProUGUI must be on this same object; the field value is replaced.
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if(langue_setting.langue == 1){
            text.text = text_eng;
        }
        if(langue_setting.langue == 0){
            text.text = text_rus;
        }
    }
}
