/*
 * Shows or hides one object each frame according to a mission progress counter read from the
 * mission_complete component on missions. vetka picks which counter (mis_complete1, 2 or 3) is
 * tested, and the object is on only while mis_activator <= counter < mis_deactivator. With
 * activator 2 and deactivator 5, it shows at 2, 3 and 4 and hides from 5.
 */
using UnityEngine;

public class activator_mis_obj : MonoBehaviour {
    public GameObject missions;
    public GameObject object_activation;
    public int mis_activator;
    public int mis_deactivator;
    /// <summary>
    /// Values 1, 2 or 3 select a counter; any other value skips those blocks and leaves the object
    /// as it was, unless mis_1_1 is 1.
    /// </summary>
    public int vetka = 1;
    public int mis_1_1;
    void Start()
    {
    }
    void Update()
    {
        mission_complete check_missions = missions.GetComponent<mission_complete>();
        if (vetka == 1)
        {
            if (check_missions.mis_complete1 < mis_activator || check_missions.mis_complete1 >= mis_deactivator)
            {
                object_activation.SetActive(false);
            }
            if (check_missions.mis_complete1 >= mis_activator && check_missions.mis_complete1 < mis_deactivator)
            {
                object_activation.SetActive(true);
            }
        }
        if (vetka == 2)
        {
            if (check_missions.mis_complete2 < mis_activator || check_missions.mis_complete2 >= mis_deactivator)
            {
                object_activation.SetActive(false);
            }
            if (check_missions.mis_complete2 >= mis_activator && check_missions.mis_complete2 < mis_deactivator)
            {
                object_activation.SetActive(true);
            }
        }
        if (vetka == 3)
        {
            // Branch 3 also requires mis_complete1 to be at least 2. The two conditions are exact
            // complements, so one SetActive call runs per frame.
            if (check_missions.mis_complete3 < mis_activator || check_missions.mis_complete3 >= mis_deactivator || check_missions.mis_complete1 < 2)
            {
                object_activation.SetActive(false);
            }
            if (check_missions.mis_complete3 >= mis_activator && check_missions.mis_complete3 < mis_deactivator && check_missions.mis_complete1 >= 2)
            {
                object_activation.SetActive(true);
            }
        }
        // Runs after the vetka blocks, so when both apply this block's result wins. It applies the
        // mis_complete1 range only while mis_complete1_1 is exactly 1.
        if (mis_1_1 == 1)
        {
            if (check_missions.mis_complete1_1 != 1)
            {
                object_activation.SetActive(false);
            }
            if (check_missions.mis_complete1_1 == 1)
            {
                if (check_missions.mis_complete1 >= mis_activator && check_missions.mis_complete1 < mis_deactivator)
                {
                    object_activation.SetActive(true);
                }
                if (check_missions.mis_complete1 < mis_activator || check_missions.mis_complete1 >= mis_deactivator)
                {
                    object_activation.SetActive(false);
                }
            }
        }
    }
}
