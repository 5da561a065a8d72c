/*
 * Shows the distance from this object to the target marker on a panel, in Russian or English by
 * langue_setting.langue, while active_rasst is set. The display flag is coordinated with the rasst
 * and block_rasst flags of a target_menu found each frame. The display switches off when the
 * active player is within 2 units of the target, or when block_rasst is set.
 */
using UnityEngine;
using TMPro;

public class target_mission : MonoBehaviour
{
    public bool active_rasst = true;
    public GameObject target;
    public GameObject panel;
    public TMP_Text text;
    private float dist;
    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        target_menu menu = FindObjectOfType<target_menu>();
        
        
        
        if(active_rasst == true)
        {
            target.SetActive(true);
            Vector3 pos = target.transform.position;
            dist = Vector3.Distance(pos, transform.position);
            if(langue_setting.langue == 0)
            {
                // The "0" format rounds to whole units, so 12.6 shows as 13.
                text.text = "Расстояние до цели: " + dist.ToString("0") + "м";
            }
            else
            {
                text.text = "Target distance: " + dist.ToString("0") + "m";
            }
            
            panel.SetActive(true);
            
            // With the player object inactive, active_rasst follows menu.rasst in both directions.
            if (menu.rasst == false && player.activeSelf == false)
            {
                active_rasst = false;
            }
        }
        else
        {
            target.SetActive(false);
            text.text = "";
            panel.SetActive(false);
            
            if (menu.rasst == true && player.activeSelf == false)
            {
                active_rasst = true;
            }
        }
        // dist is updated only while the display is on, so this check uses the last distance
        // measured.
        if(dist < 2.0f && player.activeSelf == true)
        {
            menu.rasst = false;
            active_rasst = false;
            target.SetActive(false);
            panel.SetActive(false);

        }
        if (menu.block_rasst == true)
        {
            active_rasst = false;
        }
    }
}
