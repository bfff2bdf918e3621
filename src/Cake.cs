/*
 * Holds the cake the player builds: the colour, fruit and butter choices for each slot in
 * m_CakeList, the painted card as encoded image bytes, and the card colour and top-buffer indices.
 * SaveCake writes these to PlayerPrefs keys and a "CakeCard" file, LoadCake reads them back, and
 * ClearSavedCake deletes the same keys and file. ShowCakeCard decodes the card bytes into a
 * texture and shows it on the "Card" child's PlayerPaint sprite. The sprite is scaled to the
 * screen.
 */
using UnityEngine;
using System.Text;

public class Cake : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every Cake, so a change to an entry affects all users.
    /// </summary>
    public static Color32[] s_CakeColorList = new Color32[9]
    {
        new Color32( 250, 198, 164, 255),
        new Color32( 255, 29, 48, 255),
        new Color32(255, 221, 109, 255),
        new Color32(34, 165, 0, 255),
        new Color32(221, 128, 32, 255),
        new Color32(29, 191, 255, 255),
        new Color32(198, 29, 255, 255),
        new Color32(255, 205, 28, 255),
        new Color32(255, 29, 190, 255)
    };

    public static Color32[] s_CakeCardColorList = new Color32[20]
    {
        new Color32(28, 224, 241, 255),
        new Color32(223, 5, 199, 255),
        new Color32(197, 163, 255, 255),
        new Color32(253, 139, 255, 255),
        new Color32(199, 248, 255, 255),
                                 
        new Color32(107, 107, 107, 255),
        new Color32(144, 0, 134, 255),
        new Color32(146, 56, 6, 255),
        new Color32(193, 96, 43, 255),
        new Color32(255, 208, 56, 255),
        new Color32(255, 56, 56, 255),
        new Color32(92, 0, 0, 255),
        new Color32(3, 86, 0, 255),
        new Color32(23, 23, 23, 255),
                     
        new Color32(20, 70, 169, 255),
        new Color32(102, 4, 129, 255),
        new Color32(237, 248, 53, 255),
        new Color32(64, 255, 89, 255),
        new Color32(64, 255, 215, 255),
        new Color32(64, 65, 255, 255)
    };

    //用于记录生成蛋糕过程的信息
    [System.Serializable]
    public class CakeInfo
    {
        /// <summary>
        /// Starts with colour 0 and both fruit and butter at -1, the same values the field
        /// initializers set.
        /// </summary>
        public CakeInfo()
        {
            m_Color = 0;
            m_Fruit = m_Butter = -1;
        }

        public int m_Color;
        public int m_Fruit = -1;
        public int m_Butter = -1;

        /// <summary>
        /// Type 0 sets the colour, 1 the fruit and 2 the butter. Any other type is ignored.
        /// </summary>
        public void SetInfo(int type, int value)
        {
            if (type == 0)
            {
                SetColor(value);
            }
            else if (type == 1)
            {
                SetFruit(value);
            }
            else if (type == 2)
            {
                SetBuffer(value);
            }
        }

        public void SetColor(int colorIndex)
        {
            m_Color = colorIndex;
        }

        public void SetFruit(int fruitIndex)
        {
            m_Fruit = fruitIndex;
        }

        public void SetBuffer(int bufferIndex)
        {
            m_Butter = bufferIndex;
        }
    }

    [HideInInspector]
    public byte[] m_CardData = null;
    [HideInInspector]
    public int m_CardColorIndex = 0;
    [HideInInspector]
    public int m_TopBufferIndex = 0;//顶部buffer资源的索引
    [HideInInspector]
    public Transform m_Card;
    [HideInInspector]
    public SpriteRenderer m_PlayerPaintSprite;

    public CakeInfo[] m_CakeList;

    void Awake()
    {
        // The hierarchy needs a "Card" child with "Bg/PlayerPaint" under it. Without "Card", the
        // next line throws.
        m_Card = transform.Find("Card");
        m_PlayerPaintSprite = m_Card.Find("Bg/PlayerPaint").GetComponent<SpriteRenderer>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Makes a SpriteRenderer copy of a UI Image's sprite, named after the sprite. It sits at the
    /// parent's origin at three times scale, drawn at order 6 on the Default layer.
    /// </summary>
    public static Transform CreateTopBuffer(Transform parent, UnityEngine.UI.Image img)
    {
        GameObject go = new GameObject(img.sprite.name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = Vector3.one * 3.0f;
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = img.sprite;
        sr.sortingLayerName = "Default";
        sr.sortingOrder = 6;

        return go.transform;
    }

    public static void ClearSavedCake()
    {
        PlayerPrefs.DeleteKey("CakeCardColor");
        PlayerPrefs.DeleteKey("CakeTopBuffer");
        PlayerPrefs.DeleteKey("CakeInfo");
        FileUtil.DelFile("CakeCard");
    }

    /// <summary>
    /// Expects m_CakeList to have at least four slots. When the first slot is null, all four slots
    /// are created.
    /// </summary>
    public void LoadCake()
    {
        if (m_CakeList[0] == null)
        {
            for (int i = 0; i < 4; ++i)
            {
                m_CakeList[i] = new CakeInfo();
            }
        }

        m_CardData = FileUtil.LoadFile("CakeCard");
        // A missing key gives 0, so a fresh game loads card colour 0 and top buffer 0.
        m_CardColorIndex = PlayerPrefs.GetInt("CakeCardColor");
        m_TopBufferIndex = PlayerPrefs.GetInt("CakeTopBuffer");
        string cakeInfo = PlayerPrefs.GetString("CakeInfo");
        if (!string.IsNullOrEmpty(cakeInfo))
        {
            // Reads the SaveCake format. For example "2|-1|3|,0|1|-1|,..." gives slot 0 colour 2,
            // fruit -1 and butter 3. Splitting on '|' leaves an empty fourth part that is ignored.
            // A non-numeric part makes int.Parse throw, and more entries than slots runs past the
            // array.
            string[] infoList = cakeInfo.Split(',');
            for (int i = 0; i < infoList.Length; ++i)
            {
                string[] info = infoList[i].Split('|');
                m_CakeList[i].m_Color = int.Parse(info[0]);
                m_CakeList[i].m_Fruit = int.Parse(info[1]);
                m_CakeList[i].m_Butter = int.Parse(info[2]);
            }
        }
    }

    public void SaveCake()
    {
        StringBuilder infoBuilder = new StringBuilder();
        // Always writes exactly four slots, each ending with '|', with commas only between slots.
        for (int i = 0; i < 4; ++i)
        {
            infoBuilder.Append(m_CakeList[i].m_Color);
            infoBuilder.Append("|");
            infoBuilder.Append(m_CakeList[i].m_Fruit);
            infoBuilder.Append("|");
            infoBuilder.Append(m_CakeList[i].m_Butter);
            infoBuilder.Append("|");
            if (i < 3)
                infoBuilder.Append(",");
        }
        PlayerPrefs.SetString("CakeInfo", infoBuilder.ToString());
        PlayerPrefs.SetInt("CakeCardColor", m_CardColorIndex);
        PlayerPrefs.SetInt("CakeTopBuffer", m_TopBufferIndex);
        PlayerPrefs.Save();
        // With no card data the existing "CakeCard" file is left as it is.
        if (m_CardData != null)
        {
            FileUtil.SaveFile("CakeCard", m_CardData);
        }
    }

    public void SetCakeInfo(int index, int type, int value)
    {
        m_CakeList[index].SetInfo(type, value);
    }

    public void SetCakeCardData(byte[] cardData)
    {
        // A private copy, so later edits to the caller's array do not change what gets saved.
        m_CardData = new byte[cardData.Length];
        cardData.CopyTo(m_CardData, 0);
    }

    public Texture2D CreateCardTexture()
    {
        if (m_CardData == null)
            return null;

        int width = MakeCakeGameController.s_CakeCardWidth;
        int height = MakeCakeGameController.s_CakeCardHeight;
        byte[] buffer = m_CardData;
        // The size given here is only a starting size. LoadImage resizes the texture to the
        // decoded image.
        Texture2D cardTexture = new Texture2D(width, height);
        cardTexture.LoadImage(buffer);

        return cardTexture;
    }

    public void ShowCakeCard()
    {
        Texture2D card = CreateCardTexture();
        if (card == null)
            return;

        ShowCakeCard(card);
    }

    public void ShowCakeCard(Texture2D tex)
    {
        m_Card.gameObject.SetActive(true);

        // The previous sprite and its texture are destroyed before being replaced, so repeated
        // calls do not pile up card textures.
        if (m_PlayerPaintSprite)
        {
            if (m_PlayerPaintSprite.sprite)
            {
                DestroyImmediate(m_PlayerPaintSprite.sprite.texture);
                DestroyImmediate(m_PlayerPaintSprite.sprite);
            }
            m_PlayerPaintSprite.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            // Uses the smaller of the two reference ratios on both axes to keep the aspect. On a
            // 1536x2048 screen, scaleX is 0.5 and scaleY is about 0.555, so both become 0.5.
            float scaleX = 768f / Screen.width;
            float scaleY = 1136f / Screen.height;
            if (scaleX < scaleY)
            {
                scaleY = scaleX;
            }
            else
            {
                scaleX = scaleY;
            }
            m_PlayerPaintSprite.transform.localScale = new Vector3(scaleX, scaleY, 1);
        }
    }
}
