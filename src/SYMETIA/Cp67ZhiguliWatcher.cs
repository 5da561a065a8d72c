/*
 * Caches the vehicle controller once in Start, then checks it every frame until the player is
 * inside.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Разблокирует "ACH_ZHIGULI" при входе игрока в машину.
    /// </summary>
    public class Cp67ZhiguliWatcher : MonoBehaviour
    {
        private MSVehicleControllerFree _ctrl;

        private void Start()
        {
            _ctrl = GetComponent<MSVehicleControllerFree>();
        }

        private void Update()
        {
            if (_ctrl != null && _ctrl.isInsideTheCar)
            {
                Cp67Achievements.Unlock("ACH_ZHIGULI");
                // Disabling the component stops further Update calls, so the unlock runs only once
                // for this instance.
                enabled = false;
            }
        }
    }
}
