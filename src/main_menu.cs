/*
 * Drives the main menu. Start loads saved settings from PlayerPrefs (sun, language, volume,
 * traffic) into the static fields other scenes read, then writes the labels. Button handlers
 * switch option pages, toggle settings and save each change at once. They start a game by setting
 * save_and_load.game_load before loading the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class main_menu : MonoBehaviour
{
    public GameObject control;
    public GameObject graphic;
    public GameObject gameplay;
    public GameObject options;
    public GameObject sound;
    public GameObject gamepanel;
    public GameObject active_sun;
    public GameObject noactive_sun;
    public Slider slider_obj;
    public TMP_Text text_traffic;
    public TMP_Text text_langue;
    // Start is called before the first frame update
    void Start()
    {
        // Set without notify, so listeners of the slider are not called; a saved value below
        // replaces it.
        slider_obj.SetValueWithoutNotify(sound_global.volume_sounds);
        control.SetActive(false);
        gameplay.SetActive(false);
        graphic.SetActive(false);
        options.SetActive(false);
        sound.SetActive(false);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        // Missing keys leave the statics at their defaults, for example langue 1 (English) and
        // traffic 1.
        if(PlayerPrefs.HasKey("sun")){
            save_and_load.game_sun = PlayerPrefs.GetInt("sun");
        }
        if(PlayerPrefs.HasKey("langue")){
            langue_setting.langue = PlayerPrefs.GetInt("langue");
        }
        if(PlayerPrefs.HasKey("SoundVolume")){
            slider_obj.value = PlayerPrefs.GetFloat("SoundVolume");
            AudioListener.volume  = slider_obj.value;
            sound_global.volume_sounds = slider_obj.value;
        }
        if(PlayerPrefs.HasKey("Traffic")){
            traffic_option.traffic = PlayerPrefs.GetInt("Traffic");
        }
        // Labels are written after all keys are read, so they reflect the loaded language and
        // traffic.
        if(traffic_option.traffic == 1){
            if(langue_setting.langue == 0){
                text_traffic.text = "Траффик: вкл";
            }else{
                text_traffic.text = "traffic: on";
            }
        }else{
            if(langue_setting.langue == 0){
                text_traffic.text = "Траффик: выкл";
            }else{
                text_traffic.text = "traffic: off";
            }
        }
        if(langue_setting.langue == 0){
           text_langue.text = "Русский" ; 
        }else{
            text_langue.text = "English";
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void onClickLangue(){
        // Toggles between 0 (Russian text) and 1 (English); any value other than 1 goes to 1.
        if(langue_setting.langue == 1){
            langue_setting.langue = 0;
            text_langue.text = "Русский";
            PlayerPrefs.SetInt("langue", 0);
            PlayerPrefs.Save();
            // The traffic label is rewritten in the new language without changing the setting.
            if(traffic_option.traffic == 1){
                text_traffic.text = "Траффик: вкл";
            }else{
                text_traffic.text = "Траффик: выкл";
            }
        }else{
            langue_setting.langue = 1;
            text_langue.text = "English";
            PlayerPrefs.SetInt("langue", 1);
            PlayerPrefs.Save();
            if(traffic_option.traffic == 1){
                text_traffic.text = "traffic: on";
            }else{
                text_traffic.text = "traffic: off";
            }
        }
    }
    public void onClickVolume(){
        // The slider value feeds AudioListener now and sound_global for later scenes, whose
        // sounds_setting reapplies it every frame.
        AudioListener.volume  = slider_obj.value;
        sound_global.volume_sounds = slider_obj.value;
        PlayerPrefs.SetFloat("SoundVolume", slider_obj.value);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// The four option pages are exclusive: each handler shows one and hides the other three, while
    /// options itself stays as is.
    /// </summary>
    public void onClickGraphic(){
        graphic.SetActive(true);
        control.SetActive(false);
        gameplay.SetActive(false);
        sound.SetActive(false);
    }
    public void onClickControl(){
        graphic.SetActive(false);
        control.SetActive(true);
        gameplay.SetActive(false);
        sound.SetActive(false);
    }
    public void onClickGameplay(){
        graphic.SetActive(false);
        control.SetActive(false);
        gameplay.SetActive(true);
        sound.SetActive(false);
    }
    public void onClickSound(){
        graphic.SetActive(false);
        control.SetActive(false);
        gameplay.SetActive(false);
        sound.SetActive(true);
    }
    public void onClickPlay(){
        // game_load 0 starts fresh; the loading scene reads it to choose the game scene.
        save_and_load.game_load = 0;
        SceneManager.LoadScene("loading");
    }
    public void onClickPlay1(){
        // game_load is set even when no "Mission" save exists, but the scene only loads when one
        // does.
        save_and_load.game_load = 1;
        if(PlayerPrefs.HasKey("Mission")){
            SceneManager.LoadScene("loading");
        }
    }
     public void onClickPlay2(){
        // game_load 2 is a new game with the other sun; the loading scene then opens
        // NewController_sun.
        save_and_load.game_load = 2;
        SceneManager.LoadScene("loading");
    }
    public void onClickPlayPanel(){
        // Opening the play panel closes all option pages and shows one sun button chosen by
        // game_sun; closing hides both.
        if(gamepanel.activeSelf == false){
            gamepanel.SetActive(true);
            graphic.SetActive(false);
            control.SetActive(false);
            gameplay.SetActive(false);
            options.SetActive(false);
            sound.SetActive(false);
            if(save_and_load.game_sun == 0){
                noactive_sun.SetActive(true);
            }else{
                active_sun.SetActive(true);
            }
        }else{
            gamepanel.SetActive(false);
            noactive_sun.SetActive(false);
            active_sun.SetActive(false);
        }
    }
    public void onClickExit(){
        Application.Quit();
    }
    public void onClickAuthors(){
        SceneManager.LoadScene("authors");
    }
    public void onClickOptions(){
        // Opening options starts on the graphic page and closes the play panel, just as opening
        // the play panel closes options. Closing hides every page.
        if(options.activeSelf == false){
            graphic.SetActive(true);
            options.SetActive(true);
            gamepanel.SetActive(false);
            noactive_sun.SetActive(false);
            active_sun.SetActive(false);
        }else{
            graphic.SetActive(false);
            control.SetActive(false);
            gameplay.SetActive(false);
            options.SetActive(false);
            sound.SetActive(false);
        }
        
    }
    public void onClickControlTraffic(){
        // Toggles traffic between 1 and 0 and saves it; traffic_option objects in game scenes
        // deactivate themselves while it is 0.
        if(traffic_option.traffic == 1){
            traffic_option.traffic = 0;
            if(langue_setting.langue == 0){
                text_traffic.text = "Траффик: выкл";
            }else{
                text_traffic.text = "traffic: off";
            }
            PlayerPrefs.SetInt("Traffic", 0);
            PlayerPrefs.Save();
        }else{
            traffic_option.traffic = 1;
            if(langue_setting.langue == 0){
                text_traffic.text = "Траффик: вкл";
            }else{
                text_traffic.text = "traffic: on";
            }
            PlayerPrefs.SetInt("Traffic", 1);
            PlayerPrefs.Save();
        }
    }
}
