/*
 * Config asset with no members of its own.
 */
using UnityEngine;

public class SettingsAsset : ScriptableObject
{
}
