/*
 * Places a pair of glowing signal poles beside each perekrestok_stop found in the scene and
 * colours them from the barrier's current position. Start visits each stop once and records its
 * starting position as end A and its pos field as end B. MakePole builds one pole for each end and
 * hands back that pole's lamp and light through out parameters. Update then polls every Signal on
 * every fifth frame, hiding poles far from the player and giving the two ends opposite colours.
 * Signals are only added in Start, so stops created later get no lights.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYMETIA
{
    /// <summary>
    /// A traffic light on every manual barrier in the city, one pole at each end.
    /// Lights are purely visual (no colliders), and the code is non-invasive:
    /// colours are polled from each barrier's transform.
    /// </summary>
    public class Cp67TrafficLights : MonoBehaviour
    {
        /// <summary>
        /// Per-stop record. The barrier positions are snapshots taken in Start, and end A is the
        /// reference for both the closed test and the distance check.
        /// </summary>
        private class Signal
        {
            public perekrestok_stop stop;
            public Vector3 barrierPosA, barrierPosB;
            public GameObject poleA, poleB;
            public MeshRenderer lampA, lampB;
            public Light lightA, lightB;
        }
        private readonly List<Signal> _signals = new List<Signal>();
        /// <summary>
        /// Every lamp shares these two materials, so a colour change swaps the material rather than
        /// creating a new one.
        /// </summary>
        private Material _red, _green;
        private Transform _player;
        private GameObject _polePrefab;   // optional pole prefab from Resources

        void Start()
        {
            _red = Cp67Util.EmissiveMaterial(new Color(1f, 0.16f, 0.1f));
            _green = Cp67Util.EmissiveMaterial(new Color(0.15f, 1f, 0.35f));
            _polePrefab = Resources.Load<GameObject>("SYMETIA/Prefabs/TrafficLight");
            var pl = Symetia.FindPlayer();
            if (pl) _player = pl.transform;

            // The true argument also includes inactive stops.
            foreach (var st in Object.FindObjectsOfType<perekrestok_stop>(true))
            {
                var s = new Signal
                {
                    stop = st,
                    barrierPosA = st.transform.position,
                    barrierPosB = st.pos
                };
                Vector3 center = (s.barrierPosA + s.barrierPosB) * 0.5f;
                s.poleA = MakePole(s.barrierPosA, center, out s.lampA, out s.lightA);
                s.poleB = MakePole(s.barrierPosB, center, out s.lampB, out s.lightB);
                _signals.Add(s);
            }
        }

        GameObject MakePole(Vector3 barrierPos, Vector3 intersectionCenter,
                            out MeshRenderer lamp, out Light light)
        {
            // pole a step off to the side of the barrier, dropped onto the ground
            Vector3 outward = barrierPos - intersectionCenter;
            outward.y = 0f;
            // If both ends lie within 0.1 units of the centre horizontally (squared length 0.01),
            // forward is used instead, so LookRotation and the cross product get a nonzero vector.
            outward = outward.sqrMagnitude > 0.01f ? outward.normalized : Vector3.forward;
            // Up crossed with outward gives the horizontal direction to the right of outward. The
            // pole is placed 4.2 units that way from the barrier.
            Vector3 side = Vector3.Cross(Vector3.up, outward).normalized;
            Vector3 basePos = barrierPos + side * 4.2f;
            // The ray starts 8 units above the base and reaches 52 units below it. On a miss the
            // pole keeps the barrier's height.
            if (Physics.Raycast(basePos + Vector3.up * 8f, Vector3.down, out RaycastHit gh, 60f, ~0, QueryTriggerInteraction.Ignore))
                basePos = gh.point;

            GameObject pole;
            float lampY;
            if (_polePrefab != null)
            {
                // prefab pole: lamp height taken from its bounds
                pole = Object.Instantiate(_polePrefab, basePos,
                    Quaternion.LookRotation(outward, Vector3.up), transform);
                var rs = pole.GetComponentsInChildren<Renderer>();
                Bounds b = rs[0].bounds;
                foreach (var r in rs) b.Encapsulate(r.bounds);
                // The lamp goes at 86% of the combined renderer height. The first renderer seeds
                // the bounds, so the prefab needs at least one renderer.
                lampY = b.size.y * 0.86f;
            }
            else
            {
                pole = new GameObject("SYMETIA_TrafficLight");
                pole.transform.SetParent(transform, true);
                pole.transform.position = basePos;
                pole.transform.rotation = Quaternion.LookRotation(outward, Vector3.up);
                var poleBody = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                Object.Destroy(poleBody.GetComponent<Collider>());
                poleBody.transform.SetParent(pole.transform, false);
                poleBody.transform.localScale = new Vector3(0.12f, 2.2f, 0.12f);
                poleBody.transform.localPosition = Vector3.up * 2.2f;
                poleBody.GetComponent<MeshRenderer>().sharedMaterial =
                    Cp67Util.FlatMaterial(new Color(0.15f, 0.16f, 0.18f), 0.7f, 0.5f);
                var head = GameObject.CreatePrimitive(PrimitiveType.Cube);
                Object.Destroy(head.GetComponent<Collider>());
                head.transform.SetParent(pole.transform, false);
                head.transform.localScale = new Vector3(0.35f, 0.9f, 0.3f);
                head.transform.localPosition = Vector3.up * 4.5f;
                head.GetComponent<MeshRenderer>().sharedMaterial =
                    Cp67Util.FlatMaterial(new Color(0.1f, 0.1f, 0.12f), 0.6f, 0.5f);
                // The default cylinder is 2 units tall, so scaling it by 2.2 and centring it at
                // 2.2 makes it span 0 to 4.4. The head cube spans 4.05 to 4.95, and its centre
                // sets the lamp height.
                lampY = 4.5f;
            }
            pole.name = "SYMETIA_TrafficLight";

            var l = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Object.Destroy(l.GetComponent<Collider>());
            l.name = "SignalLamp";
            l.transform.SetParent(pole.transform, false);
            // The sphere has a radius of 0.11 and sits 0.16 forward, just clear of the head's
            // front face at 0.15, so it faces outward.
            l.transform.localPosition = new Vector3(0f, lampY, 0.16f);
            l.transform.localScale = Vector3.one * 0.22f;
            lamp = l.GetComponent<MeshRenderer>();
            lamp.sharedMaterial = _green;
            var lg = new GameObject("SignalLight");
            lg.transform.SetParent(l.transform, false);
            light = lg.AddComponent<Light>();
            light.type = LightType.Point;
            light.range = 5f;
            light.intensity = 1.1f;
            light.color = _green.color;
            return pole;
        }

        void Update()
        {
            if (Time.frameCount % 5 != 0) return;
            foreach (var s in _signals)
            {
                if (s.stop == null || s.lampA == null || s.lampB == null) continue;
                if (_player != null)
                {
                    // Distance is measured from end A, and 160 squared is 25600. Without a player,
                    // every signal stays active and is updated every poll.
                    bool near = (s.barrierPosA - _player.position).sqrMagnitude < 160f * 160f;
                    if (s.poleA.activeSelf != near) { s.poleA.SetActive(near); s.poleB.SetActive(near); }
                    if (!near) continue;
                }
                // The stop counts as closed while its transform is within 0.5 units (squared 0.25)
                // of where it was at Start. In that case A shows red and B shows green; otherwise
                // the colours are reversed.
                bool closed = (s.stop.transform.position - s.barrierPosA).sqrMagnitude < 0.25f;
                s.lampA.sharedMaterial = closed ? _red : _green;
                s.lampB.sharedMaterial = closed ? _green : _red;
                s.lightA.color = closed ? new Color(1f, 0.2f, 0.15f) : new Color(0.2f, 1f, 0.4f);
                s.lightB.color = closed ? new Color(0.2f, 1f, 0.4f) : new Color(1f, 0.2f, 0.15f);
            }
        }
    }
}
