// Stand-in surface for the host and tests: reads the visible UI texts in hierarchy order, the selected object's texts marked "> ".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    // Implemented by every UI text component (Text, TextMeshProUGUI) so the reader can see it.
    public interface IScreenText
    {
        string ScreenText { get; }
    }

    public static class ScreenReader
    {
        // One line per enabled, active text whose colour (with its renderer's tint) has alpha, under no
        // transparent CanvasGroup and no disabled Canvas.
        public static string Read()
        {
            var lines = new List<string>();
            EventSystem es = EventSystem.current;
            GameObject selected = es != null ? es.currentSelectedGameObject : null;
            foreach (GameObject root in GameObject.RootsInOrder())
            {
                Walk(root.transform, selected, false, lines);
            }
            return string.Join("\n", lines.ToArray());
        }

        private static void Walk(Transform t, GameObject selected, bool inSelected, List<string> lines)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            inSelected |= selected != null && go == selected;
            foreach (Graphic g in go.GetComponents<Graphic>())
            {
                IScreenText st = g as IScreenText;
                if (st == null || !g.enabled || !Visible(g))
                {
                    continue;
                }
                string text = st.ScreenText == null ? "" : st.ScreenText.Trim();
                if (text.Length > 0)
                {
                    lines.Add(inSelected ? "> " + text : text);
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Walk(t.GetChild(i), selected, inSelected, lines);
            }
        }

        private static bool Visible(Graphic g)
        {
            CanvasRenderer cr = g.GetComponent<CanvasRenderer>();
            if (g.color.a <= 0f || (cr != null && cr.GetAlpha() <= 0f))
            {
                return false;
            }
            bool groupsApply = true;
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                foreach (Canvas c in t.GetComponents<Canvas>())
                {
                    if (!c.enabled)
                    {
                        return false;
                    }
                }
                if (!groupsApply)
                {
                    continue;
                }
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (group.alpha <= 0f)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        groupsApply = false;
                    }
                }
            }
            return true;
        }
    }
}
