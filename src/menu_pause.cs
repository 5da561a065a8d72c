/*
 * Pauses the game with Escape: opening the menu sets Time.timeScale to 0 and pauses audio, and
 * closing restores both. Each frame the cursor is freed while the menu shows, and locked and
 * hidden otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class menu_pause : MonoBehaviour
{
    public GameObject menu;
    public GameObject control;
    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        // Both start hidden, so the game begins unpaused.
        control.SetActive(false);
        menu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape)){
            if(menu.activeSelf == false){
                menu.SetActive(true);
                Time.timeScale = 0;
                AudioListener.pause = true;
            }else{
                // Closing also hides the control page so it is not left open at the next pause.
                control.SetActive(false);
                menu.SetActive(false);
                Time.timeScale = 1;
                AudioListener.pause = false;
            }
        }
        if(menu.activeSelf == true){
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }else{
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }
    public void onClickControl(){
        if(control.activeSelf == false){
            control.SetActive(true);
        }else{
            control.SetActive(false);
        }
    }
    public void onClickContinue(){
        control.SetActive(false);
        menu.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;
    }
    public void onClickExitMenu(){
        // Time scale and audio pause are global and outlast the scene load, so they are restored
        // before leaving.
        Time.timeScale = 1;
        AudioListener.pause = false;
        SceneManager.LoadScene("menu");
    }
    public void onClickExitGame(){
        Application.Quit();
    }
}
