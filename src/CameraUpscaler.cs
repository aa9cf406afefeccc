/*
 * At start the camera's culling mask is saved and cleared, so the camera draws nothing. Each frame
 * CameraOutput is copied to the screen instead. A context-menu action restores the mask and turns
 * this component off.
 */
using MyBox;
using UnityEngine;

public class CameraUpscaler : MonoBehaviour
{
    [SerializeField]
    [ConditionalField("_camera", null)]
    private Camera _camera;
    public RenderTexture CameraOutput;

    private int _cullingMask;

    void Start()
    {
        _cullingMask = _camera.cullingMask;
        _camera.cullingMask = 0;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(CameraOutput, destination);
    }

    [ContextMenu("DisableLowDefRender")]
    void DisableLowDefRender()
    {
        _camera.cullingMask = _cullingMask;
        enabled = false;
        // A mask of 1 sets only bit 0, so the first child camera renders layer 0 alone.
        transform.GetChild(0).GetComponent<Camera>().cullingMask = 1;
    }
}
