/*
 * Runs the opening cutscene. Start freezes the player and hides gameplay UI, then Update shows
 * timed intro lines until Return or 67 seconds hand control back. The handover re-enables the
 * first canvas, camera_start and the PlayerController, turns off this object's Camera and shows
 * the task panel. At 72 seconds the object deactivates itself.
 */
using UnityEngine;
using TMPro;
using EvolveGames;

public class start_catscene : MonoBehaviour {
    public GameObject player;
    public GameObject camera_start;
    public GameObject canvas_deactiv1;
    public GameObject canvas_deactiv2;
    public GameObject canvas_deactiv3;
    public GameObject deactiv4;
    public GameObject task;
    public GameObject dialog;
    public TMP_Text text;
    /// <summary>
    /// Seconds since the scene started; it keeps counting after the handover until the 72 s
    /// shutdown.
    /// </summary>
    float s;
    /// <summary>
    /// True until the handover; this guard lets only one of the Return path and the timeout path
    /// run it.
    /// </summary>
    bool active = true;
    void Start () {
		PlayerController player_controll = player.GetComponent<PlayerController>();
        target_mission target = camera_start.GetComponent<target_mission>();
        player_controll.enabled = false;
        target.active_rasst = false;
        canvas_deactiv1.SetActive(false);
        canvas_deactiv2.SetActive(false);
        canvas_deactiv3.SetActive(false);
        deactiv4.SetActive(false);
        camera_start.SetActive(false);
        dialog.SetActive(false);
        task.SetActive(false);
    }
    /// <summary>
    /// langue_setting.langue 0 selects the ru line; any other value selects the en line.
    /// </summary>
    void SetLine(string ru, string en) { dialog.SetActive(true); text.text = langue_setting.langue == 0 ? ru : en; }
	void Update () {
        s += Time.deltaTime;
        PlayerController player_controll = player.GetComponent<PlayerController>();
        if (Input.GetKeyDown(KeyCode.Return)&&active)
        {
            canvas_deactiv1.SetActive(true);
            camera_start.SetActive(true);
            player_controll.enabled = true;
            gameObject.GetComponent<Camera>().enabled = false;
            dialog.SetActive(false);
            task.SetActive(true); active = false;
        }
        // Thresholds are tested from the latest down, so one line is chosen per frame; at s = 40
        // the s > 34 line is shown. Before 12 s no line is set, and the dialog stays hidden as
        // Start left it.
        if (active)
        {
            if (s > 60) SetLine("Детектив Маркус берётся за дело, от которого отказались все остальные...", "Detective Marcus takes the case everyone else refused...");
            else if (s > 52) SetLine("Но преступность стала изощрённее: кибер-убийца орудует прямо под носом у всевидящей системы.", "But crime got smarter: a cyber-killer operates right under the all-seeing system's nose.");
            else if (s > 43) SetLine("За прогрессом следят. Тысячи дронов-наблюдателей. Система «Паноптикум» видит каждого.", "Progress is watched. Thousands of surveillance drones. The Panopticon system sees everyone.");
            else if (s > 34) SetLine("City 67 — витрина нового мира: неон, небоскрёбы и вечный туман.", "City 67 is the showcase of the new world: neon, skyscrapers and eternal fog.");
            else if (s > 26) SetLine("Даже старые жигули и буханки получили вторую жизнь — кибер-тюнинг спас классику.", "Even old zhiguli and bukhanka vans got a second life — cyber-tuning saved the classics.");
            else if (s > 18) SetLine("Ядовитый смог стал нормой, солнечная погода — роскошью. Мир пересел на электричество и антиграв.", "Toxic smog became the norm, sunny weather a luxury. The world switched to electricity and anti-grav.");
            else if (s > 12) SetLine("2067 год. Экология планеты разрушена, города задыхаются.", "The year is 2067. The planet's ecology is ruined, the cities are choking.");
        }
        if (s > 67)
        {
            if (active)
            {
                canvas_deactiv1.SetActive(true);
                camera_start.SetActive(true);
                player_controll.enabled = true;
                gameObject.GetComponent<Camera>().enabled = false;
                dialog.SetActive(false);
                task.SetActive(true); active = false;
            }
        }
        else if (active)
        {
            // Until the handover, these are forced off every frame, so anything that enables them
            // early is undone.
            target_mission target = camera_start.GetComponent<target_mission>();
            target.active_rasst = false;
            canvas_deactiv1.SetActive(false);
            canvas_deactiv2.SetActive(false);
            canvas_deactiv3.SetActive(false);
            deactiv4.SetActive(false);
        }
        // Deactivating the object stops Update; if Return came earlier, only the timer was still
        // running.
        if (s > 72)
        {
            gameObject.SetActive(false);
        }
    }
}
