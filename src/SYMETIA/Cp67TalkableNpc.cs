using System.Collections.Generic;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// NPC that, when the player is close and presses Enter, stops, faces the player and says a few lines.
    /// Pauses a Cp67AmbientWalker on the same GameObject while talking.
    /// </summary>
    public class Cp67TalkableNpc : MonoBehaviour
    {
        public string[] linesRu;
        public string[] linesEn;

        Transform _player;
        Cp67AmbientWalker _walker;
        float _resumeWalkAt;
        bool _dialogWasActive;

        void Start()
        {
            var p = Symetia.FindPlayer();
            if (p != null) _player = p.transform;
            _walker = GetComponent<Cp67AmbientWalker>();
        }

        void Update()
        {
            // The Enter that closed a dialog this frame does not start a talk again.
            bool dialogJustClosed = _dialogWasActive && !Cp67Hud.DialogActive;
            _dialogWasActive = Cp67Hud.DialogActive;
            // Skips proximity and prompts while the player object is inactive.
            if (_player == null || !_player.gameObject.activeInHierarchy)
                return;
            float d = Vector3.Distance(_player.position, transform.position);
            // Talking is not offered while any dialog is open, so a second dialog cannot be
            // started over the first.
            if (d < 2.8f && !Cp67Hud.DialogActive)
            {
                Cp67Hud.Prompt(Symetia.T("Enter — поговорить", "Enter — talk"));
                if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && !dialogJustClosed)
                {
                    if (_walker != null) _walker.enabled = false;
                    // Fallback resume time in case the dialog callback never re-enables the
                    // walker.
                    _resumeWalkAt = Time.time + 30f;
                    // face player
                    var to = _player.position - transform.position;
                    to.y = 0f;
                    // Avoids LookRotation on a near-zero vector when the player is almost at the
                    // NPC's centre.
                    if (to.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(to.normalized);
                    var lines = new List<string>();
                    // Language 0 selects Russian and any other value English, matching Symetia.T.
                    foreach (var l in (langue_setting.langue == 0) ? linesRu : linesEn) lines.Add(l);
                    Cp67Hud.ShowDialog(lines.ToArray(), () =>
                    {
                        if (_walker != null) _walker.enabled = true;
                    });
                }
            }
            // Re-enables the walker only after the 30 second fallback and once no dialog is
            // showing.
            if (_walker != null && !_walker.enabled && Time.time > _resumeWalkAt && !Cp67Hud.DialogActive)
                _walker.enabled = true;
        }
    }
}
