using UnityEngine;
using TMPro;

/// <summary>
/// Replaces the text with text_eng only in English; the Russian text is what the component starts
/// with.
/// </summary>
public class lang_dialog : MonoBehaviour
{
    public TMP_Text text;
    [TextArea(3,10)]
    public string text_eng;
    // Start is called before the first frame update
    void Start()
    {
        // Overrides the Inspector field, so the TextMeshProUGUI must sit on this same object.
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        if(langue_setting.langue == 1){
            text.text = text_eng;
        }
    }
}
