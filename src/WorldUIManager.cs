/*
 * Spawns short-lived floating labels under this UI object for chains and combos. Start fills
 * tables keyed by level 1 to 5 (markup, colour, width, combo word), and both Create methods read
 * them, so neither may run before Start. Chain labels sit over a world position seen by the block
 * camera. Combo labels sit at a holder and show the score gathered by SetComboScore and
 * AddComboScore. Each label drifts up and is destroyed after m_DelayBeforeDestroy seconds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class WorldUIManager : MonoBehaviour
{
    private static WorldUIManager _instance;

    private Dictionary<int, string> m_ComboPreset = new Dictionary<int, string>();
    private Dictionary<string, string> m_ChainPreset;
    private Dictionary<string, Color> m_ChainColorPreset;
    private Dictionary<string, float> m_ChainSizePreset;
    private Dictionary<int, float> m_ComboSizePreset;

    /// <summary>
    /// Seconds each label lives; also the duration of its upward tween, so the label is removed as
    /// the move finishes.
    /// </summary>
    private float m_DelayBeforeDestroy = 5;
    [SerializeField] private GameObject m_TMPTemplate;
    [SerializeField] private GameObject m_ComboTemplate;
    [SerializeField] private GameObject m_ComboTMPHolder;

    /// <summary>
    /// Accumulated between combo labels; read and reset to zero by CreateNewComboText.
    /// </summary>
    private int m_ComboScore;

    /// <summary>
    /// If no instance is cached, it searches the scene; a failed search stores null, so the search
    /// repeats on the next access.
    /// </summary>
    public static WorldUIManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            
            _instance = FindObjectOfType<WorldUIManager>();
            return _instance;
        }
    }
    
    public void SetComboScore(int value)
    {
        m_ComboScore = value;
    }

    public void AddComboScore(int value)
    {
        m_ComboScore += value;
    }

    private void Start()
    {
        m_ChainPreset = new Dictionary<string, string>();
        // Markup put before the chain label; levels 1 to 5 map to the keys Chain1 to Chain5 in all
        // three chain tables.
        m_ChainPreset.Add("Chain1", "<bounce a=0.5><fade d=1.5>");
        m_ChainPreset.Add("Chain2", "<bounce a=2><fade d=1.5>");
        m_ChainPreset.Add("Chain3", "<bounce a=2><wave a=0.5 f=-1><incr f=-1>");
        m_ChainPreset.Add("Chain4", "<bounce a=2 f=1.5><wave a=0.5 f=-1.5><shake a=0.5><incr a=1.5 f=-1 w=2><slide>");
        m_ChainPreset.Add("Chain5", "<bounce a=2 f=3><shake a=0.7><incr a=2.5 f=-1 w=2><slide>");
        
        m_ChainColorPreset = new Dictionary<string, Color>();
        m_ChainColorPreset.Add("Chain1", new Color(0.5f, 0.4584203f, 1));
        m_ChainColorPreset.Add("Chain2", new Color(0, 1, 0.2388537f));
        m_ChainColorPreset.Add("Chain3", new Color(1, 1, 0));
        m_ChainColorPreset.Add("Chain4", new Color(1, 0.5f, 0));
        m_ChainColorPreset.Add("Chain5", new Color(1, 0.15f, 0));
        
        m_ChainSizePreset = new Dictionary<string, float>();
        m_ChainSizePreset.Add("Chain1", 30);
        m_ChainSizePreset.Add("Chain2", 45);
        m_ChainSizePreset.Add("Chain3", 60);
        m_ChainSizePreset.Add("Chain4", 75);
        m_ChainSizePreset.Add("Chain5", 90);
        
        m_ComboPreset = new Dictionary<int, string>();
        m_ComboPreset.Add(1, "Dull");
        m_ComboPreset.Add(2, "OK !");
        m_ComboPreset.Add(3, "Great !!");
        m_ComboPreset.Add(4, "Amazing !!!");
        m_ComboPreset.Add(5, "EXCELLENT !!!!");
        
        
        m_ComboSizePreset = new Dictionary<int, float>();
        m_ComboSizePreset.Add(1, 400);
        m_ComboSizePreset.Add(2, 450);
        m_ComboSizePreset.Add(3, 500);
        m_ComboSizePreset.Add(4, 550);
        m_ComboSizePreset.Add(5, 600);
        
    }

    /// <summary>
    /// Levels 1 to 5 use their own preset, and any other value, 0 and negatives included, uses
    /// Chain5; e.g. 7 gives the Chain5 tags followed by "Chain 7&lt;/&gt;".
    /// </summary>
    private string BuildTextAnimator(int nbChain)
    {
        string combo = "";
        switch (nbChain)
        {
            case 1:
                combo += m_ChainPreset["Chain1"];
                break;
            case 2:
                combo += m_ChainPreset["Chain2"];
                break;
            case 3:
                combo += m_ChainPreset["Chain3"];
                break;
            case 4:
                combo += m_ChainPreset["Chain4"];
                break;
            case 5:
                combo += m_ChainPreset["Chain5"];
                            break;
            default:
                combo += m_ChainPreset["Chain5"];
                break;
        }
        
        combo += "Chain " + nbChain + "</>";
        return combo;
    }

    public void CreateNewChainText(int nbChain, Vector3 blocPosition)
    {
        RectTransform rt = GetComponent<RectTransform>();
        
        Camera cam = CameraManager.Instance.GetCameraBlock();
        Vector2 viewportPosition = cam.WorldToViewportPoint(blocPosition);
        // Turns viewport coordinates (0 to 1) into an offset from the centre of this rect, with y
        // also scaled by the camera's viewport height; e.g. size 1920x1080, viewport (0.75, 0.5)
        // and rect height 1 give (480, 0).
        Vector2 proportionalPosition = new Vector2(viewportPosition.x * rt.sizeDelta.x - rt.sizeDelta.x * 0.5f,
            viewportPosition.y * cam.rect.height * rt.sizeDelta.y - rt.sizeDelta.y * 0.5f);

        GameObject textInstance = Instantiate(m_TMPTemplate);
        textInstance.transform.SetParent(transform);

        RectTransform textTransfom = textInstance.GetComponent<RectTransform>();
        textTransfom.anchoredPosition = proportionalPosition;
        
        //Feedback
        TextMeshProUGUI tmp = textInstance.GetComponent<TextMeshProUGUI>();
        tmp.text = BuildTextAnimator(nbChain);
        // Top corners take the level colour and bottom corners black; levels above 5 are clamped
        // to 5, while a level below 1 has no key here and throws KeyNotFoundException.
        tmp.colorGradient = new VertexGradient(m_ChainColorPreset["Chain" + (nbChain > 5 ? 5 : nbChain)], m_ChainColorPreset["Chain" + (nbChain > 5 ? 5 : nbChain)], Color.black, Color.black);

        textTransfom.sizeDelta = new Vector2(m_ChainSizePreset["Chain" + (nbChain > 5 ? 5 : nbChain)], textTransfom.sizeDelta.y);
        
        // The 50-unit upward DOTween move is skipped when the position is NaN, but the label is
        // still destroyed on schedule.
        if(!float.IsNaN(textInstance.transform.position.x))
            textInstance.transform.DOMove(textInstance.transform.position + Vector3.up * 50, m_DelayBeforeDestroy);
        Destroy(textInstance, m_DelayBeforeDestroy);
    }
    
    public void CreateNewComboText(int nbChain)
    {
        GameObject textInstance = Instantiate(m_ComboTemplate);
        textInstance.transform.SetParent(transform);

        RectTransform textTransfom = textInstance.GetComponent<RectTransform>();
        textTransfom.rotation = Quaternion.Euler(0,0,UnityEngine.Random.Range(-15f, 15f));
        textTransfom.anchoredPosition = m_ComboTMPHolder.GetComponent<RectTransform>().anchoredPosition;
        
        //Feedback
        TextMeshProUGUI tmp = textInstance.GetComponent<TextMeshProUGUI>();
        // E.g. level 3 with score 120 shows "Great !! +120"; the score is cleared right after, so
        // the next combo counts from zero.
        tmp.text = m_ComboPreset[nbChain > 5 ? 5 : nbChain] + " +" + m_ComboScore;
        m_ComboScore = 0;
        tmp.colorGradient = new VertexGradient(m_ChainColorPreset["Chain" + (nbChain > 5 ? 5 : nbChain)], m_ChainColorPreset["Chain" + (nbChain > 5 ? 5 : nbChain)], Color.black, Color.black);
        // Width grows with the level, from 400 to 600, and is clamped at level 5.
        textTransfom.sizeDelta = new Vector2(m_ComboSizePreset[nbChain > 5 ? 5 : nbChain], textTransfom.sizeDelta.y);
        
        if(!float.IsNaN(textInstance.transform.position.x))
            textInstance.transform.DOMove(textInstance.transform.position + Vector3.up * 50, m_DelayBeforeDestroy);
        Destroy(textInstance, m_DelayBeforeDestroy);
    }
}
