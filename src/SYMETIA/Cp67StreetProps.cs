/*
 * On Start, places decorative street lamps along the non-NPC paths listed in Cp67TrafficSetup and
 * road signs at both ends of every perekrestok_stop, using prefabs loaded from Resources. Lamp and
 * sign prefabs are each used in rotation, and every placement is dropped onto the ground with a
 * downward raycast and stripped of colliders. An exception aborts placement but is only logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Наполнение улиц: уличные фонари вдоль путей машин (не NPC-путей)
    /// + дорожные знаки возле каждого stop-перекрёстка. Только косметика, без коллайдеров.
    /// </summary>
    public class Cp67StreetProps : MonoBehaviour
    {
        /// <summary>
        /// Distance along a path between successive lamp attempts.
        /// </summary>
        public float lampSpacing = 45f;
        /// <summary>
        /// Sideways distance from the path centre to a lamp.
        /// </summary>
        public float lampSideOffset = 5.5f;

        void Start()
        {
            // Lamps or signs placed before an exception stay in the scene.
            try { Place(); }
            catch (Exception e) { Debug.LogError("[SYMETIA] StreetProps error: " + e); }
        }

        void Place()
        {
            var lampPrefabs = new List<GameObject>();
            // Missing prefabs are skipped. If none load, the lamp section is skipped entirely.
            foreach (var n in new[] { "lamp_double_arm", "lamp_globe", "lamp_quad_arm" })
            {
                var p = Resources.Load<GameObject>("SYMETIA/Street/" + n);
                if (p != null) lampPrefabs.Add(p);
            }
            var signPrefabs = new List<GameObject>();
            foreach (var n in new[] { "sign_stop", "sign_pedestrian", "sign_speed50", "sign_straight", "sign_yield" })
            {
                var p = Resources.Load<GameObject>("SYMETIA/Street/" + n);
                if (p != null) signPrefabs.Add(p);
            }

            int lamps = 0, signs = 0;
            if (lampPrefabs.Count > 0)
            {
                var ts = FindObjectOfType<Cp67TrafficSetup>();
                if (ts != null)
                {
                    // One side value is shared across all paths and flips on every attempt,
                    // including attempts that are later skipped.
                    int side = 1;
                    foreach (var e in ts.paths)
                    {
                        if (e.npc || e.path == null) continue;
                        var vp = e.path.path;
                        // For a 200-unit path and spacing 45, lamps are tried at 20, 65, 110 and
                        // 155; 200 would pass the 190 limit.
                        for (float d = 20f; d < vp.length - 10f; d += lampSpacing)
                        {
                            Vector3 onRoad = vp.GetPointAtDistance(d);
                            Vector3 dir = vp.GetRotationAtDistance(d) * Vector3.right;
                            Vector3 want = onRoad + dir * (lampSideOffset * side);
                            // Because side flips before LookRotation below, -dir * side points the
                            // lamp's forward the same way as its offset from the road.
                            side = -side; // чередуем сторону
                            Vector3 probe = want + Vector3.up * 12f;
                            if (!Physics.Raycast(probe, Vector3.down, out var hit, 60f, ~0, QueryTriggerInteraction.Ignore)) continue;
                            // Ground more than 3 units above or below the road point, such as a
                            // roof or a drop, is rejected.
                            if (hit.point.y > onRoad.y + 3f || hit.point.y < onRoad.y - 3f) continue;
                            var go = Instantiate(lampPrefabs[lamps % lampPrefabs.Count], hit.point,
                                Quaternion.LookRotation(-dir * side, Vector3.up), transform);
                            go.name = "SYMETIA_StreetLamp";
                            foreach (var c in go.GetComponentsInChildren<Collider>()) Destroy(c);
                            lamps++;
                        }
                    }
                }
            }

            if (signPrefabs.Count > 0)
            {
                // true includes inactive stop objects.
                foreach (var stop in FindObjectsOfType<perekrestok_stop>(true))
                {
                    Vector3 center = (stop.transform.position + stop.pos) * 0.5f;
                    var stopEnds = new[] { stop.transform.position, stop.pos };
                    foreach (var end in stopEnds)
                    {
                        Vector3 dir = (end - center);
                        dir.y = 0f;
                        // Ends less than 0.1 units apart horizontally give no usable direction and
                        // are skipped.
                        if (dir.sqrMagnitude < 0.01f) continue;
                        dir.Normalize();
                        Vector3 side = Vector3.Cross(Vector3.up, dir).normalized;
                        // Cross(up, dir) points to the right of dir, so the sign stands 4.2 units
                        // left of the end and 2 units further out, facing outward along dir.
                        Vector3 signSpot = end + side * (-4.2f) + dir * 2f;
                        if (!Physics.Raycast(signSpot + Vector3.up * 8f, Vector3.down, out var hit, 40f, ~0, QueryTriggerInteraction.Ignore)) continue;
                        var go = Instantiate(signPrefabs[signs % signPrefabs.Count], hit.point,
                            Quaternion.LookRotation(dir, Vector3.up), transform);
                        go.name = "SYMETIA_RoadSign";
                        foreach (var c in go.GetComponentsInChildren<Collider>()) Destroy(c);
                        signs++;
                    }
                }
            }

            Debug.Log("[SYMETIA] Street props: " + lamps + " lamps, " + signs + " signs");
        }
    }
}
