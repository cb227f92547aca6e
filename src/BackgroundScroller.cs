/*
 * Fills its parent canvas with rows of five randomly shaped and colored items that scroll down
 * without end, recolors them from a color table, and can fade them out. Update waits until the
 * parent RectTransform has a nonzero width. It then builds the rows once, sets the shared scale
 * factor from that width, and rescales the gradient and blocker objects. Each frame it moves every
 * row down and wraps any row that passes the canvas bottom back to the top with new random
 * contents. UpdateColors and StartFade are called from outside and act on every item created
 * during setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundScroller : MonoBehaviour
{
    public GameObject m_rootBackgroundObject;
    public GameObject m_blockerTop;
    public GameObject m_blockerBottom;
    public GameObject m_gradient;

    private SharedData m_sharedData;

    /// <summary>
    /// Speed in canvas units per second at the reference width. Update multiplies it by the shared
    /// scale factor, so a 1280-wide canvas (factor 2) scrolls at 40 units per second.
    /// </summary>
    private const float c_scrollSpeed = 20.0f;
    private float m_itemSize;

    /// <summary>
    /// m_backgroundRows holds the row parents that Update moves. m_items holds every Item across
    /// all rows, so color and opacity changes reach them without walking the hierarchy.
    /// </summary>
    private List<GameObject> m_backgroundRows = new List<GameObject>();
    private List<Item> m_items = new List<Item>();
    private Rect m_canvasRect;

    /// <summary>
    /// Entries are SharedData color indices, or -1 for white. Each item stores a slot index into
    /// this list, so UpdateColors expects a new table at least as long as the one RandomizeRow
    /// picked slots from.
    /// </summary>
    private List<int> m_currentColorTable;

    bool m_backgroundInitialized = false;

    private const float c_fadeTime = 0.25f;
    private float m_currentFadeOpacity;
    private bool m_fading;

    private void Start()
    {
        GameObject globals = GameObject.Find("Globals");
        m_sharedData = globals.GetComponent<SharedData>();
    }

    private void Update()
    {
        // Setup has to wait for a nonzero width, because the item size and the scale factor are
        // both derived from that width, and a zero width would give zero-sized items.
        if (!m_backgroundInitialized)
        {
            // once the parent rect is initialized, can initialize the rest of the background
            if (m_rootBackgroundObject.transform.parent.gameObject.GetComponent<RectTransform>().rect.width > 0)
            {
                InitializeBackgroundRows();
                m_backgroundInitialized = true;
            }
        }

        // Before setup the row list is empty, so this loop does nothing.
        for (int i = 0; i < m_backgroundRows.Count; i++)
        {
            Vector3 localPos = m_backgroundRows[i].transform.localPosition;
            localPos.y -= c_scrollSpeed * Time.deltaTime * m_sharedData.ScaleFactor;

            // Wrap example with the ten rows of a 640x1136 canvas: a row reaching y=-1137 is
            // raised by 10*128 to y=143. This keeps the 128-unit spacing, and the row gets new
            // contents.
            if (localPos.y < -m_canvasRect.height)
            {
                localPos.y += m_backgroundRows.Count * m_itemSize;

                RandomizeRow(m_backgroundRows[i]);
            }

            m_backgroundRows[i].transform.localPosition = localPos;
        }

        if (m_fading)
        {
            // At 60 frames per second each frame removes about 0.067, so the fade ends after about
            // 15 frames. The value is clamped at 0 and fading then stops.
            m_currentFadeOpacity -= Time.deltaTime/c_fadeTime;

            if (m_currentFadeOpacity < 0.0f)
            {
                m_currentFadeOpacity = 0.0f;

                m_fading = false;
            }

            SetOpacities(m_currentFadeOpacity);
        }
    }

    /// <summary>
    /// Lets callers wait until the fade started by StartFade has reached zero opacity.
    /// </summary>
    public bool IsFading() { return m_fading; }

    /// <summary>
    /// Gives the first five Item components under the row a new random shape, color slot and
    /// visibility. Rows are built with exactly five items.
    /// </summary>
    private void RandomizeRow(GameObject row)
    {
        Item[] items = row.GetComponentsInChildren<Item>();

        for (int i = 0; i < 5; i++)
        {
            items[i].SetShapeIndex(m_sharedData.GetRandomShapeIndex());

            // The color index picks a slot in m_currentColorTable, not a color. The slot's value
            // selects the raw SharedData color, or white when the slot is -1, as in an empty
            // colorblind selection.
            int colorIndex = m_sharedData.GetRandomIntZeroToNotIncluding(m_currentColorTable.Count);
            items[i].SetColorIndex(colorIndex);
            if (m_currentColorTable[colorIndex] != -1)
            {
                items[i].SetColor(m_sharedData.GetRawColor(m_currentColorTable[colorIndex]));
            }
            else
            {
                items[i].SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
            }

            // Hides the item whenever the random call with bound 5 returns 0, leaving gaps in the
            // pattern.
            if (m_sharedData.GetRandomIntZeroToNotIncluding(5) == 0)
            { items[i].SetVisible(false); }
            else
            { items[i].SetVisible(true); }
        }
    }

    /// <summary>
    /// Restarts at full opacity even if a fade is already running; Update performs the decrease.
    /// </summary>
    public void StartFade()
    {
        m_fading = true;
        m_currentFadeOpacity = 1.0f;
    }

    /// <summary>
    /// Items keep their slot index and only look up their color in the new table, so previews
    /// change colors without reshuffling. The list is stored by reference.
    /// </summary>
    public void UpdateColors(List<int> newColorTable)
    {
        m_currentColorTable = newColorTable;

        for (int i = 0; i < m_items.Count; i++)
        {
            if (m_currentColorTable[m_items[i].GetColorIndex()] != -1)
            {
                m_items[i].SetColor(m_sharedData.GetRawColor(m_currentColorTable[(m_items[i].GetColorIndex())]));
            }
            else
            {
                m_items[i].SetColor(new Color(1.0f,1.0f,1.0f,1.0f));
            }
        }
    }

    /// <summary>
    /// Applies the current fade opacity to every item in all rows.
    /// </summary>
    private void SetOpacities(float opacity)
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].SetOpacity(m_currentFadeOpacity, true);
        }
    }

    /// <summary>
    /// Runs once, from the first Update where the parent has width. It fixes the canvas rect, item
    /// size and scale factor that all later frames use.
    /// </summary>
    private void InitializeBackgroundRows()
    {
        m_currentColorTable = m_sharedData.GetColorTableCopy();

        m_canvasRect = m_rootBackgroundObject.transform.parent.gameObject.GetComponent<RectTransform>().rect;

        // five icons span the width of the screen
        m_itemSize = m_canvasRect.width/5.0f;

        // The factor is canvas width over 640, e.g. 960/640 = 1.5. It is stored in SharedData, and
        // Update reads it back for the scroll speed.
        m_sharedData.SetScaleFactor(m_canvasRect.width/Globals.ReferenceScreenWidth);

        // The gradient and both blockers are multiplied in place, so this block must run only
        // once; the initialized flag in Update ensures that.
        m_gradient.transform.localScale = m_gradient.transform.localScale * m_sharedData.ScaleFactor;

        Vector3 localPos = m_blockerTop.transform.localPosition;
        localPos.y *= m_sharedData.ScaleFactor;
        m_blockerTop.transform.localPosition = localPos;
        m_blockerTop.transform.localScale = m_blockerTop.transform.localScale * m_sharedData.ScaleFactor;

        localPos = m_blockerBottom.transform.localPosition;
        localPos.y *= m_sharedData.ScaleFactor;
        m_blockerBottom.transform.localPosition = localPos;
        m_blockerBottom.transform.localScale = m_blockerBottom.transform.localScale * m_sharedData.ScaleFactor;

        // generate rows that cover the entire screen - auto resize with the screen
        float currentY = m_itemSize;

        // Rows start one item size above zero and step down by the item size until below -height.
        // For example, height 1136 and size 128 give rows at 128, 0, ..., -1024, ten rows in all.
        while ( currentY > -m_canvasRect.height )
        {
            GameObject row = new GameObject("Row");
            row.transform.SetParent(m_rootBackgroundObject.transform);
            row.transform.localPosition = new Vector3(0.0f, currentY, 1.0f);
            row.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

            m_backgroundRows.Add(row);

            for (int i = 0; i < 5; i++)
            {
                GameObject item = new GameObject("Item " + i);
                item.transform.SetParent(row.transform);
                // Items step right by the item size from x=0, so the five items sit at 0 to 4 item
                // sizes.
                item.transform.localPosition = new Vector3 (i * m_itemSize, 0, 0.0f);

                item.AddComponent<SpriteRenderer>();
                Item itemData = (Item)item.AddComponent(typeof(Item));
                itemData.Init(m_sharedData, 0, null, true);

                m_items.Add(itemData);
            }

            RandomizeRow(row);

            currentY -= m_itemSize;
        }
    }
}
