/*
 * Plays a timed splash sequence and then loads the menu. Start enables logging only in debug
 * builds, sets a software cursor with its hotspot at the top-left, and shows the first image with
 * its first overlay. Update swaps overlays as elapsed time passes set points.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class scene_start : MonoBehaviour
{
    public GameObject image1;
    public GameObject image2;
    public GameObject image_black1_1;
    public GameObject image_black1_2;

    public GameObject image_black2_1;
    public GameObject image_black2_2;
    
    float s;

     [SerializeField]
    Texture2D cursor;

    // Start is called before the first frame update
    void Start()
    {
        
        Debug.unityLogger.logEnabled = Debug.isDebugBuild;
        Cursor.SetCursor(cursor, Vector3.zero, CursorMode.ForceSoftware);
        image1.SetActive(true);
        image2.SetActive(false);
        image_black1_1.SetActive(true);
        image_black1_2.SetActive(false);
        image_black2_1.SetActive(false);
        image_black2_2.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        s += Time.deltaTime;
        // Every stage is rechecked each frame. After 12 s the 7 s stage reshows image_black1_2 and
        // the next stage hides it again in the same frame, so the later stage wins.
        if(s > 7){
            image_black1_1.SetActive(false);
            image_black1_2.SetActive(true);
        }
        // The second splash shows from 12 seconds; the menu loads after 24.
        if(s > 12){
            image2.SetActive(true);
            image_black1_2.SetActive(false);
            image_black2_1.SetActive(true);
        }
        if(s > 19){
            image_black2_1.SetActive(false);
            image_black2_2.SetActive(true);
        }
        if(s > 24){
            SceneManager.LoadScene("menu");
        }
    }
}
