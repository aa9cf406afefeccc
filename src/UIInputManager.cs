/*
 * Advances the shared UIActions instance once per frame from this component's Update.
 */
using UnityEngine;

public class UIInputManager : MonoBehaviour
{
    private void Update()
    {
        UIActions.Instance.Update();
    }
}
