/*
 * A MonoBehaviour type that declares no fields or methods.
 */
using MyBox;
using UnityEngine;

public class EnableTouchInput : MonoBehaviour
{
}
