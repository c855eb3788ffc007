/*
 * Plays an intro sequence from the children of this GUI object. create adds the prefab under the
 * GUI root and hands it callbacks keyed by frame index. Start hides every child widget, and a
 * coroutine then shows one child at a time, runs that index's callback and waits frameTimes at
 * that index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroGui : MonoBehaviour
{
    private Dictionary<int, OnSequenceFrame> frameEvents = new Dictionary<int, OnSequenceFrame>();
    public delegate void OnSequenceFrame();
    private OnSequenceFrame onPressToStart;

    private Transform[] childs;
    public float[] frameTimes;

    public static IntroGui create(Dictionary<int, OnSequenceFrame> _frameEvents)
    {
        GameObject hud = NGUITools.AddChild(GameOptions.Self.GuiRoot, Resources.Load("Gui/IntroGui") as GameObject);
        IntroGui rb = hud.GetComponent<IntroGui>();
        rb.frameEvents = _frameEvents;
        return rb;
    }

    void Awake()
    {
        // Strips the suffix Unity adds to instantiated copies, so the object keeps its prefab
        // name.
        name = name.Replace("(Clone)", string.Empty);
    }

    void Start()
    {
        childs = new Transform[transform.childCount];
        int i = 0;
        foreach (Transform t in transform)
        {
            childs[i] = t;
            childs[i].gameObject.SetActive(true);
            childs[i].GetComponent<UIWidget>().alpha = 0;
            ++i;
        }

        StartCoroutine(animationCoroutine());
    }

    private IEnumerator animationCoroutine()
    {
        for (int i = 0; i < childs.Length; i++)
        {
            childs[i].GetComponent<UIWidget>().alpha = 1;

            if (frameEvents.Count > 0 && frameEvents.ContainsKey(i) && frameEvents[i] != null)
            {
                frameEvents[i]();
            }

            // The previous frame is hidden only after the new one shows, so the last child stays
            // visible.
            if (i > 0)
            {
                childs[i - 1].GetComponent<UIWidget>().alpha = 0;
            }
            yield return new WaitForSeconds(frameTimes[i]);
        }
        yield return null;
    }
}
