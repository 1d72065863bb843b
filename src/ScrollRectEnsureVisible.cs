using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits next to a ScrollRect and scrolls its content to bring an item into view.
/// </summary>
public class ScrollRectEnsureVisible : MonoBehaviour
{
    #region Members

    private ScrollRect _scrollRect;

    #endregion

    #region Monobehaviour

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }

    #endregion

    #region Public

    /// <summary>
    /// Moves the content so the item stands at the middle of the viewport.
    /// </summary>
    public void CenterOnItem(RectTransform item)
    {
        Vector3 offset = _scrollRect.viewport.position - item.position;
        _scrollRect.content.position += offset;
    }

    #endregion
}
