/*
 * Scrolls this renderer's texture vertically with the main camera's height, using an offset of y ×
 * (scrollSpeed + 0.0155), so the layer moves at its own rate.
 */
using UnityEngine;

public class ForegroundParallax : MonoBehaviour
{
    public float scrollSpeed;

    Transform camTransform;

    Material objMat;

    void Start()
    {
        objMat = GetComponent<Renderer>().material;
    }

    void Update()
    {
        camTransform = CameraManager.Instance.GetMainCamera().transform;
        objMat.SetTextureOffset("_MainTex", new Vector2(0, camTransform.position.y * (scrollSpeed+0.0155f)));
    }
}
