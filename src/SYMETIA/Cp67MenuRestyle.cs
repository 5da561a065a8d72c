/*
 * Reskins whatever menu UI is in the scene when this component starts, working by component type
 * and rough size, not by specific objects. Start first applies the resolution guard, then runs
 * Restyle inside a try, so an exception part-way through is logged and leaves the earlier steps
 * applied and the later ones skipped. Restyle makes one pass with numbered steps over every
 * Canvas, Image, Button and TMP text, inactive ones included. Order matters: the background search
 * runs before the title line Image is created, and the title block is only built if the text scan
 * set titleFound. The three static colors at the bottom are shared by several steps.
 */
using EvolveGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SYMETIA
{
    /// <summary>
    /// Turns the stock Cyber Panopticon menu into a City 67 branded menu:
    /// city photo background, re-skinned buttons and a styled title.
    /// </summary>
    public class Cp67MenuRestyle : MonoBehaviour
    {
        private void Start()
        {
            FixResolutionIfBroken();
            try { Restyle(); } catch (System.Exception e) { Debug.LogError("[SYMETIA] Menu restyle error: " + e); }
        }

        /// <summary>
        /// Some setups launch the build fullscreen at a tiny resolution,
        /// which makes every UI element enormous. If the current
        /// resolution is clearly broken, force the display's real native resolution.
        /// </summary>
        public static void FixResolutionIfBroken()
        {
            // Either dimension alone triggers the reset: 800x600 fails on width and 1280x540 fails
            // on height, while 1024x600 passes. The new size is the monitor's native size from
            // Display.main, in borderless FullScreenWindow mode.
            if (Screen.width < 1024 || Screen.height < 600)
            {
                Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, FullScreenMode.FullScreenWindow);
                Debug.Log($"[SYMETIA] Resolution guard: reset to native {Display.main.systemWidth}x{Display.main.systemHeight}");
            }
        }

        private void Restyle()
        {
            // 1) Canvas scalers: make every canvas resolution-independent with fit scaling.
            foreach (var canvas in Object.FindObjectsOfType<Canvas>(true))
            {
                // World-space canvases are skipped because screen-size scaling applies only to
                // screen-space canvases.
                if (canvas.renderMode == RenderMode.WorldSpace) continue;
                // An existing scaler is reused and overwritten rather than duplicated.
                var scaler = canvas.GetComponent<CanvasScaler>();
                if (scaler == null)
                    scaler = canvas.gameObject.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                // A value of 0.5 weights width and height equally in log space. At 2560x1080 the
                // scale is 2^(0.5·log2(2560/1920) + 0.5·log2(1080/1080)), which is about 1.15.
                scaler.matchWidthOrHeight = 0.5f;
            }

            // 2) Put the City 67 menu background photo onto the largest Image in the scene.
            var bgSprite = Resources.Load<Sprite>("SYMETIA/UI/menu_bg");
            // Largest means the biggest rect area in local units. On a tie the first Image found
            // is kept, and an Image with zero area is never chosen.
            Image bestByArea = null;
            float bestArea = 0f;
            foreach (var img in Object.FindObjectsOfType<Image>(true))
            {
                var rt = img.rectTransform;
                // Abs is taken because a rect's width or height can come out negative.
                float area = Mathf.Abs(rt.rect.width * rt.rect.height);
                if (area > bestArea) { bestArea = area; bestByArea = img; }
            }
            // If the sprite is missing from Resources, no Image is changed.
            if (bestByArea != null && bgSprite != null)
            {
                bestByArea.sprite = bgSprite;
                // White removes any tint on the photo, and Simple mode with preserveAspect off
                // stretches it to fill the whole rect.
                bestByArea.color = Color.white;
                bestByArea.type = Image.Type.Simple;
                bestByArea.preserveAspect = false;
            }

            // 3) Re-skin buttons: tech-panel color, accent highlight/press tints, white text.
            foreach (var btn in Object.FindObjectsOfType<Button>(true))
            {
                var img = btn.GetComponent<Image>();
                // If the largest Image from step 2 belongs to a Button, this line replaces its
                // white with PanelColor.
                if (img != null) img.color = PanelColor;
                // The ColorBlock tints multiply the graphic's own color, so a white normalColor
                // shows PanelColor unchanged, and a hovered button shows PanelColor multiplied by
                // Accent.
                var colors = btn.colors;
                colors.normalColor = Color.white;
                colors.highlightedColor = new Color(Accent.r, Accent.g, Accent.b, 1f);
                colors.pressedColor = new Color(AccentPink.r, AccentPink.g, AccentPink.b, 1f);
                // Making selected match highlighted means a button focused by keyboard or gamepad
                // looks the same as a hovered one.
                colors.selectedColor = colors.highlightedColor;
                colors.fadeDuration = 0.08f;
                btn.colors = colors;
                // Both TextMeshPro and legacy Text children are whitened, including inactive ones.
                foreach (var tmp in btn.GetComponentsInChildren<TMP_Text>(true))
                    tmp.color = Color.white;
                foreach (var legacy in btn.GetComponentsInChildren<Text>(true))
                    legacy.color = Color.white;
            }

            // 4) Title text: Cyber Panopticon -> SYMETIA accent.
            bool titleFound = false;
            foreach (var tmp in Object.FindObjectsOfType<TMP_Text>(true))
            {
                // Null text becomes empty, and lowercasing lets "CYBER PANOPTICON" or the Cyrillic
                // spelling match in any case.
                string t = (tmp.text ?? "").ToLowerInvariant();
                // The else-if means text containing both "panopticon" and "city 67" gets only the
                // accent title styling.
                if (t.Contains("panopticon") || t.Contains("паноптикон"))
                {
                    tmp.color = Accent;
                    tmp.fontStyle = FontStyles.Bold;
                    tmp.outlineWidth = 0.12f;
                    titleFound = true;
                }
                else if (t.Contains("city 67"))
                {
                    tmp.color = AccentPink;
                }
            }

            // 5) If there is no stock title, add a City 67 title at the top of the canvas.
            var canvasAny = Object.FindObjectOfType<Canvas>();
            // FindObjectOfType without true returns only an active canvas. The title is added only
            // when no existing text matched in step 4.
            if (canvasAny != null && !titleFound)
            {
                // big title
                var titleGo = new GameObject("SYMETIA_Title", typeof(RectTransform));
                // Passing false keeps the anchor and position values below in the canvas's own
                // layout space.
                titleGo.transform.SetParent(canvasAny.transform, false);
                var rt = titleGo.GetComponent<RectTransform>();
                // The title is anchored and pivoted at the top centre and sits 40 reference units
                // below the top edge in a 1200x200 box.
                rt.anchorMin = new Vector2(0.5f, 1f); rt.anchorMax = new Vector2(0.5f, 1f);
                rt.pivot = new Vector2(0.5f, 1f);
                rt.anchoredPosition = new Vector2(0f, -40f);
                rt.sizeDelta = new Vector2(1200, 200);
                var tmpTitle = titleGo.AddComponent<TextMeshProUGUI>();
                tmpTitle.text = "CYBER PANOPTICON";
                tmpTitle.fontSize = 84;
                tmpTitle.fontStyle = FontStyles.Bold;
                tmpTitle.alignment = TextAlignmentOptions.Top;
                tmpTitle.color = Accent;
                tmpTitle.outlineWidth = 0.15f;
                tmpTitle.outlineColor = new Color32(10, 20, 40, 255);

                // subtitle
                var subGo = new GameObject("SYMETIA_Subtitle", typeof(RectTransform));
                // The subtitle and the line are children of the title, so their offsets of -100
                // and -152 are measured from the title's top edge.
                subGo.transform.SetParent(titleGo.transform, false);
                var subRt = subGo.GetComponent<RectTransform>();
                subRt.anchorMin = new Vector2(0.5f, 1f); subRt.anchorMax = new Vector2(0.5f, 1f);
                subRt.pivot = new Vector2(0.5f, 1f);
                subRt.anchoredPosition = new Vector2(0f, -100f);
                subRt.sizeDelta = new Vector2(1200, 80);
                var tmpSub = subGo.AddComponent<TextMeshProUGUI>();
                tmpSub.text = Symetia.T("• CITY 67 • дело о кибер-убийце •", "• CITY 67 • the cyber-killer case •");
                tmpSub.fontSize = 34;
                tmpSub.alignment = TextAlignmentOptions.Top;
                tmpSub.color = AccentPink;

                // accent line under subtitle
                var lineGo = new GameObject("SYMETIA_TitleLine", typeof(RectTransform));
                lineGo.transform.SetParent(titleGo.transform, false);
                var lineRt = lineGo.GetComponent<RectTransform>();
                lineRt.anchorMin = new Vector2(0.5f, 1f); lineRt.anchorMax = new Vector2(0.5f, 1f);
                lineRt.pivot = new Vector2(0.5f, 1f);
                lineRt.anchoredPosition = new Vector2(0f, -152f);
                lineRt.sizeDelta = new Vector2(700, 3);
                var lineImg = lineGo.AddComponent<Image>();
                lineImg.color = Accent;
            }

            // 6) Version watermark bottom-right.
            if (canvasAny != null)
            {
                // The watermark is added whenever an active canvas exists, whatever titleFound
                // says. Each call of Restyle adds another one.
                var verGo = new GameObject("SYMETIA_Version", typeof(RectTransform));
                verGo.transform.SetParent(canvasAny.transform, false);
                var rt = verGo.GetComponent<RectTransform>();
                rt.anchorMin = new Vector2(1f, 0f); rt.anchorMax = new Vector2(1f, 0f);
                rt.pivot = new Vector2(1f, 0f);
                rt.anchoredPosition = new Vector2(-14f, 10f);
                rt.sizeDelta = new Vector2(400, 30);
                var tmp = verGo.AddComponent<TextMeshProUGUI>();
                tmp.text = "City 67 build 1.0";
                tmp.fontSize = 18f;
                tmp.alignment = TextAlignmentOptions.BottomRight;
                // The 0.35 alpha keeps the watermark faint.
                tmp.color = new Color(1f, 1f, 1f, 0.35f);
            }

            Debug.Log("[SYMETIA] Menu restyled");
        }

        /// <summary>
        /// PanelColor is a dark blue at 0.88 alpha. Accent and AccentPink are opaque and are also
        /// used for the title colors.
        /// </summary>
        private static readonly Color PanelColor = new Color(0.05f, 0.08f, 0.13f, 0.88f);
        private static readonly Color Accent = new Color(0.25f, 0.85f, 1f);
        private static readonly Color AccentPink = new Color(1f, 0.40f, 0.65f);
    }
}
