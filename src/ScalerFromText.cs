/*
 * Sets the RectTransform's width to the Text's preferred width on enable or from the context menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalerFromText : MonoBehaviour
{
    public RectTransform Transform;
    public Text Text;
    
    [ContextMenu("UpdateScale")]
    void OnEnable()
    {
        UpdateScale();
    }

    public virtual void UpdateScale()
    {
        Transform.SetWidth(Text.preferredWidth);
    }
}
