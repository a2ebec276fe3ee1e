/*
 * Base for UI panels: Show toggles one panel object, and each panel overrides Init.
 */
using UnityEngine;


[System.Serializable]
public class UiPanel
{
    public GameObject panel;

    protected virtual void Show(bool show)
    {
        panel.SetActive(show);
    }

    public virtual void Init() { }
}
