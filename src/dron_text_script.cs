/*
 * Each frame rebuilds drone-count labels from the mission_complete found in the scene, in the
 * language set by langue_setting.langue.
 */
using UnityEngine;
using TMPro;

public class dron_text_script : MonoBehaviour
{
    public TMP_Text text;
    public TMP_Text text_mis1;
    public TMP_Text text_mis2;
    public bool text1;
    public bool text2;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Looked up every frame rather than cached.
        mission_complete mission = FindObjectOfType<mission_complete>();
        // With neither flag set, this object is the pickup popup: the goal is drons_mis1 while
        // mis_complete2 is at most 1, and drons_mis2 after. For example, drons 3 and drons_mis1 5
        // give "Drone assembled! Total collected 3/5".
        if(text1 == false && text2 == false){
            if(mission.mis_complete2 <= 1){
                if(langue_setting.langue == 0){
                    text.text = "Дрон собран! Всего собрано " + mission.drons.ToString() + "/" + mission.drons_mis1.ToString();
                }else{
                    text.text = "Drone assembled! Total collected " + mission.drons.ToString() + "/" + mission.drons_mis1.ToString();
                }
            }
            // mis_complete2 reaches 2 once drons meets drons_mis2.
            if(mission.mis_complete2 > 1){
                if(langue_setting.langue == 0){
                    text.text = "Дрон собран! Всего собрано " + mission.drons.ToString() + "/" + mission.drons_mis2.ToString();
                }else{
                   text.text = "Drone assembled! Total collected " + mission.drons.ToString() + "/" + mission.drons_mis2.ToString(); 
                }
            }
        }

        // text1 and text2 fill separate mission labels against the first and second goal; both may
        // be set at once.
        if(text1 == true){
            if(langue_setting.langue == 0){
                text_mis1.text = "Собрано дронов: " + mission.drons.ToString() + "/" + mission.drons_mis1.ToString();
            }else{
                text_mis1.text = "Drones collected: " + mission.drons.ToString() + "/" + mission.drons_mis1.ToString();
            }
        }
        if(text2 == true){
            if(langue_setting.langue == 0){
                text_mis2.text = "Собрано дронов: " + mission.drons.ToString() + "/" + mission.drons_mis2.ToString();
            }else{
                text_mis2.text = "Drones collected: " + mission.drons.ToString() + "/" + mission.drons_mis2.ToString();
            }
        }
    }
}
