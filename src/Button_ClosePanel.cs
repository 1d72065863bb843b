/*
 * Hides the assigned ParentPanel object when OnClickDisablePanel is invoked.
 */
using UnityEngine;

public class Button_ClosePanel : MonoBehaviour
{
    public Transform ParentPanel;

    public void OnClickDisablePanel()
    {
        ParentPanel.gameObject.SetActive(false);
    }
}
