using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Credits scroll: moves up 0.4 units per frame at 60 fps, that is 24 per second whatever the frame
/// rate; Escape goes back to the menu.
/// </summary>
public class authors : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition = gameObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(0f, 0.4f * Time.deltaTime * 60f);
        if(Input.GetKeyDown(KeyCode.Escape)){
            SceneManager.LoadScene("menu");
        }
    }
}
