// Stand-in for the maker's pager (tk2dUIScrollPage, IScrollLevel): pages of customPages, gap apart.
// A change of page calls OnChangedPage on the IScrollLevel handler above it; an animated change ends
// after its duration with the message OnCompleteSwipe to that handler.
using System.Collections;
using UnityEngine;

public interface IScrollLevel
{
    void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}

public class tk2dUIScrollPage : MonoBehaviour
{
    public GameObject[] customPages;
    public float pageGap = 7.2f;

    public int PageCount { get; set; }

    public int PageIndex { get; private set; }

    IScrollLevel Listener
    {
        get
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var l = t.GetComponent<IScrollLevel>();
                if (l != null) return l;
            }
            return null;
        }
    }

    public void ChangePage(int index, bool animate, float duration)
    {
        if (index < 0 || index >= PageCount) return;
        PageIndex = index;
        var page = customPages != null && index < customPages.Length ? customPages[index] : null;
        var listener = Listener;
        if (listener != null) listener.OnChangedPage(this, page, index);
        if (animate && gameObject.activeInHierarchy) StartCoroutine(CoCompleteSwipe(duration));
    }

    IEnumerator CoCompleteSwipe(float duration)
    {
        yield return new WaitForSeconds(duration);
        var listener = Listener as Component;
        if (listener != null) listener.gameObject.SendMessage("OnCompleteSwipe", null, SendMessageOptions.DontRequireReceiver);
    }

    public void GoToNextPage() { ChangePage(PageIndex + 1, true, 0.3f); }

    public void GoToPrevPage() { ChangePage(PageIndex - 1, true, 0.3f); }
}
