/*
 * Tints a UI image as a warning when the player nears the bottom of the main camera view, and ends
 * the game when the player falls a set distance below it. Start gives the image its own copy of
 * its material, so the per-frame shader property changes leave the shared asset untouched;
 * OnDestroy releases that copy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SeparationAnim : MonoBehaviour
{
    [SerializeField] private float m_WarningValue = 0.2f;
    [SerializeField] private float m_DeathValue = 1.5f;

    private Image m_Image;
    private Camera m_Cam;
    private Material m_Material;

    // Start is called before the first frame update
    void Start()
    {
        m_Image = GetComponent<Image>();
        m_Cam = CameraManager.Instance.GetMainCamera();

        // Clone material
        m_Material = new Material(m_Image.material);
        m_Material.CopyPropertiesFromMaterial(m_Image.material);
        m_Image.material = m_Material;
    }

    private void OnDestroy()
    {
        // The clone made in Start belongs to this object alone.
        Destroy(m_Material);
    }

    // Update is called once per frame
    void Update()
    {
        var vpPos = m_Cam.WorldToViewportPoint(PlayerControl.Instance.transform.position);
        // The warning only applies while the player is above world height 10.
        if (vpPos.y <= m_WarningValue && PlayerControl.Instance.transform.position.y > 10)
        {
            // Intensity grows from 0 at the warning line as the player sinks: with m_WarningValue
            // 0.2 and viewport y 0.05 it is 0.75, giving glow 15 and blue 0.7. Below the screen
            // edge it goes past 1.
            var intens = (m_WarningValue - vpPos.y)/m_WarningValue;
            m_Image.material.SetColor("_Color", new Color(1, 0, 1 - 0.4f * intens));
            m_Image.material.SetFloat("_Glow", intens * 20);
            m_Image.material.SetFloat("_Brightness", intens);
        }
        else
        {
            m_Image.material.SetColor("_Color", Color.white);
            m_Image.material.SetFloat("_Glow", 0);
            m_Image.material.SetFloat("_Brightness", 0);
        }
        // The death line is the world height of the view's bottom edge minus m_DeathValue; game
        // over is only raised while the state is InPlay.
        var height = m_Cam.ViewportToWorldPoint(new Vector3(0, 0)).y - m_DeathValue;
        if (PlayerControl.Instance.transform.position.y < height && GameManager.Instance.GetGameState() == GameState.InPlay)
        {
            UIManager.Instance.DisplayGameOver();
        }
    }
}
