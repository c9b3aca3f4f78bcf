// Stand-in for NGUI's layout widgets and the project's own ones (UIGrid, UIGridPivot, UICenteredContainer, UIEnvelopContent, UIEncapsulate, UIToggleImages, UnityRecyclerView): they place children; nothing is drawn
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    internal static List<Transform> ActiveChildren(Transform parent)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        return children;
    }

    // Rows (or columns) of maxPerLine cells from the grid's origin; 0 means one line.
    public virtual void Reposition()
    {
        repositionNow = false;
        List<Transform> children = ActiveChildren(transform);
        for (int i = 0; i < children.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int pos = maxPerLine > 0 ? i % maxPerLine : i;
            children[i].localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(pos * cellWidth, -line * cellHeight, 0f)
                : new Vector3(line * cellWidth, -pos * cellHeight, 0f);
        }
    }

    /// <summary>
    /// NGUI's UIGrid also repositions once in Start and then disables itself; here children move
    /// only when Reposition is called or repositionNow is set.
    /// </summary>
    private void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}

// A grid whose cells are centred on its own position.
public class UIGridPivot : UIGrid
{
    public override void Reposition()
    {
        base.Reposition();
        List<Transform> children = ActiveChildren(transform);
        if (children.Count == 0)
        {
            return;
        }
        Vector3 first = children[0].localPosition;
        Vector3 last = children[children.Count - 1].localPosition;
        Vector3 shift = new Vector3((first.x + last.x) / 2f, (first.y + last.y) / 2f, 0f);
        foreach (Transform child in children)
        {
            child.localPosition = child.localPosition - shift;
        }
    }
}

// Stacks its active children top to bottom, centred on its own position, by their widgets' heights.
public class UICenteredContainer : MonoBehaviour
{
    public float spacing = 10f;

    public void Reposition()
    {
        List<Transform> children = UIGrid.ActiveChildren(transform);
        float total = spacing * Mathf.Max(0, children.Count - 1);
        foreach (Transform child in children)
        {
            total += HeightOf(child);
        }
        float y = total / 2f;
        foreach (Transform child in children)
        {
            float h = HeightOf(child);
            child.localPosition = new Vector3(child.localPosition.x, y - h / 2f, child.localPosition.z);
            y -= h + spacing;
        }
    }

    private static float HeightOf(Transform t)
    {
        UIWidget widget = t.GetComponent<UIWidget>();
        return widget != null ? widget.height : 0f;
    }
}

// Sizes the widget on its object to enclose the active widgets under targetRoot (default: its parent) plus padding.
public class UIEnvelopContent : MonoBehaviour
{
    public Transform targetRoot;
    public int padding = 20;

    public void Execute()
    {
        UIWidget own = GetComponent<UIWidget>();
        Transform root = targetRoot != null ? targetRoot : transform.parent;
        if (own == null || root == null)
        {
            return;
        }
        bool any = false;
        float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
        foreach (UIWidget w in root.gameObject.GetComponentsInChildren<UIWidget>(false))
        {
            if (w == own || !w.enabled)
            {
                continue;
            }
            Vector3 p = w.transform.position - transform.position;
            float l = p.x - w.width / 2f, r = p.x + w.width / 2f, b = p.y - w.height / 2f, t = p.y + w.height / 2f;
            minX = any ? Mathf.Min(minX, l) : l;
            maxX = any ? Mathf.Max(maxX, r) : r;
            minY = any ? Mathf.Min(minY, b) : b;
            maxY = any ? Mathf.Max(maxY, t) : t;
            any = true;
        }
        if (any)
        {
            own.width = Mathf.RoundToInt(maxX - minX) + 2 * padding;
            own.height = Mathf.RoundToInt(maxY - minY) + 2 * padding;
        }
    }
}

public class UIEncapsulate : UIEnvelopContent
{
    public void Reposition()
    {
        Execute();
    }
}

// Shows one of two sprite names on a UISprite (target, or the one on its object); disabled, the sprite is hidden.
public class UIToggleImages : MonoBehaviour
{
    public UISprite target;
    public string offSprite = "cash";
    public string onSprite = "gold";

    private UISprite Image { get { return target != null ? target : GetComponent<UISprite>(); } }

    public void Toggle(bool on)
    {
        if (Image != null)
        {
            Image.spriteName = on ? onSprite : offSprite;
        }
    }

    private void OnEnable()
    {
        if (Image != null)
        {
            Image.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (Image != null)
        {
            Image.enabled = false;
        }
    }
}

public interface IUnityRecyclerViewDataSource
{
    int GetNumberOfItems();
    void SetupItem(GameObject item, int index);
}

// A list of itemPrefab copies under scrollView, one per data-source item, spaced by itemHeight; old copies are reused.
public class UnityRecyclerView : MonoBehaviour
{
    public UIScrollView scrollView;
    public GameObject itemPrefab;
    public float itemHeight = 100f;

    private readonly List<GameObject> _items = new List<GameObject>();

    public IUnityRecyclerViewDataSource DataSource { get; set; }

    public float ScrollPosition
    {
        get { return scrollView.transform.localPosition.y; }
        set { scrollView.transform.localPosition = new Vector3(0f, value, 0f); }
    }

    public void ReloadData()
    {
        int count = DataSource != null ? DataSource.GetNumberOfItems() : 0;
        for (int i = 0; i < count; i++)
        {
            if (i == _items.Count)
            {
                _items.Add(NGUITools.AddChild(scrollView.gameObject, itemPrefab));
            }
            GameObject item = _items[i];
            item.SetActive(true);
            item.transform.localPosition = new Vector3(0f, -i * itemHeight, 0f);
            DataSource.SetupItem(item, i);
        }
        for (int i = count; i < _items.Count; i++)
        {
            _items[i].SetActive(false);
        }
    }
}
