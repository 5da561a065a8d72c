using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace SYMETIA
{
    /// <summary>
    /// Non-invasive visual facelift for all of the game's own UI: every screen-space
    /// Canvas gets a CanvasScaler (1920x1080 reference), labels get an outline, and
    /// the game's dialog panels get a SYMETIA-style panel colour with a neon accent line.
    /// Only colours/scaling/outline change — no anchors, sizes or positions, so the
    /// original layouts are untouched.
    /// </summary>
    public class Cp67UiRestyle : MonoBehaviour
    {
        static readonly Color PanelColor = new Color(0.045f, 0.075f, 0.12f, 0.88f);
        static readonly Color Accent = new Color(0.25f, 0.85f, 1f);

        void Start()
        {
            try { Restyle(); }
            catch (Exception e) { Debug.LogError("[SYMETIA] UI restyle error: " + e); }
        }

        private void Restyle()
        {
            // 1) Canvas scaling so the (1080p-designed) UI reads well on any device
            foreach (var c in FindObjectsOfType<Canvas>(true))
            {
                // World-space canvases are skipped because a CanvasScaler would rescale them in
                // the world.
                if (c.renderMode == RenderMode.WorldSpace) continue;
                var scaler = c.GetComponent<CanvasScaler>();
                if (scaler == null) scaler = c.gameObject.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                // 0.5 blends width and height matching equally, so neither aspect ratio extreme
                // dominates.
                scaler.matchWidthOrHeight = 0.5f;
            }

            // 2) Game's own panels, collected from the scripts that reference them
            var panels = new HashSet<GameObject>();
            foreach (var d in FindObjectsOfType<dialog_system>(true))
                if (d.text != null) panels.Add(d.text);
            foreach (var d in FindObjectsOfType<dialog_system_car>(true))
                if (d.text != null) panels.Add(d.text);
            foreach (var v in FindObjectsOfType<vehicle_mouse>(true))
                if (v.text != null) panels.Add(v.text);
            foreach (var v in FindObjectsOfType<teleport_to_home>(true))
                if (v.text != null) panels.Add(v.text);
            foreach (var m in FindObjectsOfType<mis_desc>(true))
                if (m.Text_obj != null) panels.Add(m.Text_obj);
            foreach (var m in FindObjectsOfType<target_mission>(true))
                if (m.panel != null) panels.Add(m.panel);
            int styled = 0;
            foreach (var p in panels) { StylePanel(p); styled++; }

            // 3) In-game text: add outline (no other change)
            foreach (var t in FindObjectsOfType<TMP_Text>(true))
            {
                // Only text under a Canvas gets an outline; world text such as labels on meshes is
                // left alone.
                if (t.GetComponentInParent<Canvas>() == null) continue;
                if (t.fontSize < 10) continue;   // tiny icon digits stay crisp
                // Errors from setting the outline on one text are swallowed so the rest of the
                // pass still runs.
                try { t.outlineWidth = Mathf.Max(t.outlineWidth, 0.08f); } catch { }
            }

            Debug.Log("[SYMETIA] Game UI restyled: " + styled + " panels");
        }

        private static void StylePanel(GameObject panel)
        {
            var img = panel.GetComponent<Image>();
            // Falls back to the first child Image, including inactive ones, when the panel root
            // has none.
            if (img == null) img = panel.GetComponentInChildren<Image>(true);
            if (img != null)
            {
                img.color = PanelColor;
                // The name check keeps the accent line from being added twice if the restyle runs
                // again.
                if (img.transform.Find("SYMETIA_Line") == null)
                {
                    var line = new GameObject("SYMETIA_Line", typeof(RectTransform));
                    line.transform.SetParent(img.transform, false);
                    var lr = line.GetComponent<RectTransform>();
                    // Anchored across the full top edge with zero width delta, so it stretches
                    // with the panel and is 2.5 units tall.
                    lr.anchorMin = new Vector2(0f, 1f);
                    lr.anchorMax = new Vector2(1f, 1f);
                    lr.pivot = new Vector2(0.5f, 1f);
                    lr.anchoredPosition = Vector2.zero;
                    lr.sizeDelta = new Vector2(0f, 2.5f);
                    line.AddComponent<Image>().color = Accent;
                }
            }
            // brighten muted text inside the panel
            foreach (var t in panel.GetComponentsInChildren<TMP_Text>(true))
            {
                // Text whose brightest channel is below 0.35 would be unreadable on the dark panel
                // colour, so it becomes white.
                if (t.color.maxColorComponent < 0.35f) t.color = Color.white;
            }
        }
    }
}
