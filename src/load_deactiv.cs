/*
 * Restores the scene layout for a loaded save or a new game with the other sun (game_load 1 or 2).
 * In Awake it hides four objects and the first dialog, moves six cars to stored positions, puts
 * the player at target and turns off target_mission's active_rasst.
 */
using UnityEngine;

public class load_deactiv : MonoBehaviour
{
    public GameObject deactiv1;
    public GameObject deactiv2;
    public GameObject deactiv3;
    public GameObject deactiv4;

    public GameObject camera_start;
    public GameObject dialog1;

    public GameObject car1_obj;
    public GameObject car2_obj;
    public GameObject car3_obj;
    public GameObject car4_obj;
    public GameObject car5_obj;
    public GameObject car6_obj;

    public GameObject[] targets;

    public Vector3 car1;
    public Vector3 car2;
    public Vector3 car3;
    public Vector3 car4;
    public Vector3 car5;
    public Vector3 car6;

    public GameObject target;
    public GameObject player;

    private bool startGameCheck = false;
    /// <summary>
    /// Awake runs before the Start methods of the scene's objects, so the layout is set before they
    /// begin; with game_load 0 nothing changes.
    /// </summary>
    private void Awake() {
        if(save_and_load.game_load == 1 || save_and_load.game_load == 2){
            startGameCheck = true;
            deactiv1.SetActive(false);
            deactiv2.SetActive(false);
            deactiv3.SetActive(false);
            deactiv4.SetActive(false);
            dialog1.SetActive(false);
            car1_obj.transform.position = car1;
            car2_obj.transform.position = car2;
            car3_obj.transform.position  = car3;
            car4_obj.transform.position = car4;
            car5_obj.transform.position = car5;
            car6_obj.transform.position = car6;
            player.transform.position = target.transform.position;
            camera_start.GetComponent<target_mission>().active_rasst = false;
        }
    }
    /// <summary>
    /// On the first physics step the car positions are written once more and the flag is cleared,
    /// overwriting any movement between Awake and that step.
    /// </summary>
    private void FixedUpdate() {
        if(startGameCheck == true){
            car1_obj.transform.position = car1;
            car2_obj.transform.position = car2;
            car3_obj.transform.position  = car3;
            car4_obj.transform.position = car4;
            car5_obj.transform.position = car5;
            car6_obj.transform.position = car6;
            startGameCheck = false;
        }
    }
}
