using System;
using System.Collections.Generic;
using PathCreation;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Настройки трафика: пути для машин и NPC, целевая плотность и аниматоры пешеходов.
    /// При запуске создаёт объект с Cp67TrafficManager и передаёт ему эти настройки.
    /// </summary>
    public class Cp67TrafficSetup : MonoBehaviour
    {
        [Serializable]
        public class PathEntry
        {
            public PathCreator path;
            public bool npc;
            public float speedKoef = 1.5f;
            /// <summary>
            /// Weight of this path when Cp67TrafficManager picks one; values below 1 count as 1.
            /// </summary>
            public int oldCount = 1;
        }
        public List<PathEntry> paths = new List<PathEntry>();

        [Header("Плотность")]
        public int targetCars = 52;
        public int targetPeds = 36;

        public RuntimeAnimatorController walkController;
        public RuntimeAnimatorController idleController;
        public RuntimeAnimatorController deadController;

        /// <summary>
        /// Manager is created in Awake so it has setup before its own Start runs.
        /// </summary>
        void Awake()
        {
            var go = new GameObject("SYMETIA_TrafficManager");
            var tm = go.AddComponent<Cp67TrafficManager>();
            tm.setup = this;
        }
    }
}
