/*
 * Populates the area around the office with three wandering, talkable colleagues once at start,
 * then repeatedly stages one of three short scripted events near the player. Start looks up the
 * player, schedules the first event and spawns the colleagues. Update waits for the scheduled
 * time, reschedules, and starts one event coroutine chosen at random. Each coroutine picks its
 * subjects from traffic cars or pedestrians within a fixed radius of the player, attaches
 * temporary lights or sound to them, animates for a fixed number of seconds and then removes what
 * it added. Every event depends on the player having been found in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SYMETIA
{
    /// <summary>
    /// Office colleagues/NPCs + scripted city events
    /// (police chase / drone scan / car breakdown) near the player.
    /// </summary>
    public class Cp67CityLife : MonoBehaviour
    {
        /// <summary>
        /// Centre of the ring the three colleagues spawn on; they are placed relative to it once,
        /// in Start.
        /// </summary>
        public Vector3 officePos;
        public Vector3 homePos;

        /// <summary>
        /// Time.time at which Update next tries an event: first 35–70 s after Start, then 50–100 s
        /// after each attempt.
        /// </summary>
        float _nextEventAt;
        /// <summary>
        /// Looked up only once, in Start; if no player exists then, Update never runs an event.
        /// </summary>
        Transform _player;

        void Start()
        {
            var p = Symetia.FindPlayer();
            if (p != null) _player = p.transform;
            _nextEventAt = Time.time + Random.Range(35f, 70f);
            // Wrapped so that a failure while spawning colleagues is logged instead of aborting
            // Start; the event timer is already set by this point.
            try { SpawnColleagues(); }
            catch (System.Exception e) { Debug.LogError("[SYMETIA] Colleagues error: " + e); }
        }

        /// <summary>
        /// Spawns three colleagues evenly around officePos from the ped prefabs, each with a
        /// wandering walker and two dialogue lines per language; does nothing if no prefabs load.
        /// </summary>
        void SpawnColleagues()
        {
            var peds = Resources.LoadAll<GameObject>("SYMETIA/Peds");
            if (peds.Length == 0) return;
            // Row i holds colleague i's two lines, and the same index picks from ruLines and
            // enLines, so their rows must stay in matching order.
            string[][] ruLines = {
                new[] { "Коллега: Маркус, опять всю ночь на ногах? Кофе в углу, но он синтетический.", "Коллега: Настоящий кофе в City 67 видели только в музее." },
                new[] { "Коллега: Дроны «Паноптикума» вчера три часа висели над моим двором.", "Коллега: Говорят, они считают, сколько раз мы моргаем. Бред?.. А вдруг нет." },
                new[] { "Коллега: Слышал про летающую буханку у гаражей? Весь отдел спорит, легально ли это.", "Коллега: Если долетишь на ней до 67 метров — с меня семки." }
            };
            string[][] enLines = {
                new[] { "Colleague: Marcus, up all night again? Coffee's in the corner, but it's synthetic.", "Colleague: Real coffee in City 67 only exists in the museum." },
                new[] { "Colleague: Panopticon drones hovered over my yard for three hours yesterday.", "Colleague: They say the drones count how often we blink. Nonsense?.. Or is it." },
                new[] { "Colleague: Heard about the flying bukhanka by the garages? The whole department argues if it's legal.", "Colleague: Fly it up to 67 meters and I owe you semki." }
            };

            // 3 NPCs around the office
            for (int i = 0; i < 3; i++)
            {
                // Picks prefab indices 1, 3 and 5 modulo the count: with 5 prefabs the colleagues
                // use 1, 3 and 0, and with a single prefab all three share it.
                var prefab = peds[(i * 2 + 1) % peds.Length];
                // Rotating (2.5, 0, 1.5) by 0, 120 and 240 degrees puts the colleagues evenly on a
                // circle of about 2.9 m radius around officePos.
                var offset = Quaternion.Euler(0f, i * 120f, 0f) * new Vector3(2.5f, 0f, 1.5f);
                var spawnPos = GroundAt(officePos + offset);
                // Parented to this object, so the colleagues are destroyed along with it.
                var go = Object.Instantiate(prefab, spawnPos, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), transform);
                go.name = "SYMETIA_Colleague_" + i;
                var walker = go.AddComponent<Cp67AmbientWalker>();
                walker.speed = 1.1f;
                walker.wanderRadius = 3.5f;
                var talk = go.AddComponent<Cp67TalkableNpc>();
                talk.linesRu = ruLines[i % ruLines.Length];
                talk.linesEn = enLines[i % enLines.Length];
                // walking anim
                var traffic = Object.FindObjectOfType<Cp67TrafficSetup>();
                // The walk controller is swapped in only when both an Animator and a traffic setup
                // with a controller exist; otherwise the prefab's own controller stays.
                var anim = go.GetComponentInChildren<Animator>();
                if (anim != null && traffic != null && traffic.walkController != null)
                    anim.runtimeAnimatorController = traffic.walkController;
            }
            Debug.Log("[SYMETIA] Office colleagues spawned");
        }

        /// <summary>
        /// Drops a point onto the first non-trigger collider hit by a ray starting 3 m above it and
        /// reaching 30 m down, so surfaces up to 27 m below are found; if nothing is hit the point
        /// is returned unchanged.
        /// </summary>
        Vector3 GroundAt(Vector3 pos)
        {
            if (Physics.Raycast(pos + Vector3.up * 3f, Vector3.down, out var hit, 30f, ~0, QueryTriggerInteraction.Ignore))
                return hit.point;
            return pos;
        }

        void Update()
        {
            // Before the scheduled time nothing happens; without a player the timer is never
            // advanced, so events stay off.
            if (Time.time < _nextEventAt || _player == null)
                return;
            // Rescheduled before the event starts, so an event that finds no suitable subjects and
            // exits at once still uses up this slot.
            _nextEventAt = Time.time + Random.Range(50f, 100f);
            // Integer Random.Range excludes its maximum, so kind is 0, 1 or 2 with equal chance.
            int kind = Random.Range(0, 3);
            try
            {
                if (kind == 0) StartCoroutine(EventPoliceChase());
                else if (kind == 1) StartCoroutine(EventDroneScan());
                else StartCoroutine(EventBreakdown());
            }
            catch (System.Exception e) { Debug.LogError("[SYMETIA] Event error: " + e); }
        }

        /// <summary>
        /// Makes two traffic cars within 120 m of the player race for 14 seconds, the second one
        /// carrying a flashing red/blue light and a looping siren, then removes the light and the
        /// sound.
        /// </summary>
        IEnumerator EventPoliceChase()
        {
            var cars = Object.FindObjectsOfType<Cp67TrafficCar>();
            var near = new List<Cp67TrafficCar>();
            // Squared distances are compared to avoid a square root; 120f * 120f is the squared
            // radius.
            foreach (var c in cars)
                if ((c.transform.position - _player.position).sqrMagnitude < 120f * 120f) near.Add(c);
            // Needs two distinct cars: one fleeing target and one pursuer.
            if (near.Count < 2) yield break;

            var target = near[Random.Range(0, near.Count)];
            Cp67TrafficCar police = null;
            // The pursuer is the first nearby car that is not the randomly chosen target.
            foreach (var c in near)
                if (c != target) { police = c; break; }
            if (police == null) yield break;

            Cp67Hud.Notify(Symetia.T("Где-то рядом воет сирена — погоня!", "A siren wails nearby — a chase!"), 3f);
            var lights = new List<GameObject>();
            foreach (var car in new[] { target, police })
            {
                // Both cars get the same SetBoost call; its 14 matches the length of the siren
                // loop below.
                car.SetBoost(2.2f, 14f);
                // siren light on cop
                if (car == police)
                {
                    var lgo = new GameObject("SYMETIA_PoliceLight");
                    lgo.transform.SetParent(car.transform, false);
                    lgo.transform.localPosition = Vector3.up * 2.2f;
                    var l = lgo.AddComponent<Light>();
                    l.type = LightType.Point;
                    l.range = 14f; l.intensity = 2.4f;
                    lights.Add(lgo);
                }
            }
            var siren = Resources.Load<AudioClip>("SYMETIA/SFX/futuristic_alarm");
            AudioSource src = null;
            if (siren != null && police != null)
            {
                // The AudioSource is added to the police car itself and later destroyed as a
                // component, leaving the car in place.
                src = police.gameObject.AddComponent<AudioSource>();
                src.clip = siren; src.loop = true; src.spatialBlend = 1f;
                src.maxDistance = 70f; src.rolloffMode = AudioRolloffMode.Linear; src.volume = 0.6f;
                src.Play();
            }

            float end = Time.time + 14f;
            // Ends early if the police car is destroyed, through Unity's null check on destroyed
            // objects.
            while (Time.time < end && police != null)
            {
                // Colour alternates every quarter second: at Time.time 10.1 the remainder mod 0.5
                // is 0.1, giving red; at 10.3 it is 0.3, giving blue.
                foreach (var g in lights)
                    if (g != null)
                        g.GetComponent<Light>().color = (Time.time % 0.5f < 0.25f) ? Color.red : Color.blue;
                yield return null;
            }
            foreach (var g in lights) if (g != null) Destroy(g);
            if (src != null) Destroy(src);
        }

        /// <summary>
        /// Brings a drone body over a pedestrian within 60 m, lets it follow with a cyan spotlight
        /// for 8 seconds, then flies it upward for 3 seconds and destroys it.
        /// </summary>
        IEnumerator EventDroneScan()
        {
            Cp67TrafficPed target = null;
            // Takes the first pedestrian in range in FindObjectsOfType order, not the nearest one.
            foreach (var p in Object.FindObjectsOfType<Cp67TrafficPed>())
                if ((p.transform.position - _player.position).sqrMagnitude < 60f * 60f) { target = p; break; }
            if (target == null) yield break;

            var droneRes = Resources.Load<GameObject>("SYMETIA/Prefabs/EnemyDrone");
            // Falls back to a plain sphere when the prefab is missing; CreatePrimitive places it
            // at the origin, hence the move on the following line.
            GameObject droneGo = droneRes != null
                ? Object.Instantiate(droneRes, target.transform.position + Vector3.up * 14f, Quaternion.identity)
                : GameObject.CreatePrimitive(PrimitiveType.Sphere);
            if (droneRes == null) droneGo.transform.position = target.transform.position + Vector3.up * 14f;
            droneGo.name = "SYMETIA_ScanDrone";
            // Removes the enemy drone behaviour from the prefab so the body neither patrols nor
            // shoots; this coroutine moves it instead.
            foreach (var drone in droneGo.GetComponents<Cp67EnemyDrone>()) Destroy(drone);
            var l = new GameObject("ScanLight").AddComponent<Light>();
            l.transform.SetParent(droneGo.transform, false);
            // Tilts the spot 90 degrees so it points straight down at the pedestrian.
            l.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            l.type = LightType.Spot; l.spotAngle = 35f; l.range = 20f; l.intensity = 3f;
            l.color = new Color(0.4f, 0.9f, 1f);

            float end = Time.time + 8f;
            while (Time.time < end && target != null && droneGo != null)
            {
                var goal = target.transform.position + Vector3.up * 7f;
                // Lerping by 2 × deltaTime closes a fraction of the remaining gap each frame
                // (about 3% at 60 fps), so the drone eases from 14 m down toward 7 m above the
                // target and trails it as it walks.
                droneGo.transform.position = Vector3.Lerp(droneGo.transform.position, goal, Time.deltaTime * 2f);
                yield return null;
            }
            if (droneGo != null)
            {
                // Climbs at 8 m/s for 3 s, about 24 m, before being destroyed; this also runs if
                // the pedestrian disappeared early.
                float climbEnd = Time.time + 3f;
                while (Time.time < climbEnd && droneGo != null)
                {
                    droneGo.transform.position += Vector3.up * 8f * Time.deltaTime;
                    yield return null;
                }
                if (droneGo != null) Destroy(droneGo);
            }
        }

        /// <summary>
        /// Picks the first traffic car within 80 m, calls SetBoost(0, 12) on it and blinks an
        /// orange light above it for 12 seconds, then removes the light.
        /// </summary>
        IEnumerator EventBreakdown()
        {
            Cp67TrafficCar victim = null;
            foreach (var c in Object.FindObjectsOfType<Cp67TrafficCar>())
                if ((c.transform.position - _player.position).sqrMagnitude < 80f * 80f) { victim = c; break; }
            if (victim == null) yield break;

            victim.SetBoost(0f, 12f);
            var hz = new GameObject("SYMETIA_Hazard");
            hz.transform.SetParent(victim.transform, false);
            hz.transform.localPosition = Vector3.up * 1.4f;
            var l = hz.AddComponent<Light>();
            l.type = LightType.Point; l.range = 7f; l.intensity = 1.6f;
            l.color = new Color(1f, 0.6f, 0.1f);

            float end = Time.time + 12f;
            // The loop also stops if the light is gone, for example when the car carrying it is
            // destroyed.
            while (Time.time < end && l != null)
            {
                // Blinks with a 0.8 s period: on while Time.time mod 0.8 is under 0.4, off for the
                // rest.
                l.enabled = (Time.time % 0.8f < 0.4f);
                yield return null;
            }
            // Destroys the whole hazard object, not only the Light component.
            if (l != null) Destroy(l.gameObject);
        }
    }
}
