/*
 * Holds bot difficulty presets and shared bot settings as an asset; the two context-menu commands
 * overwrite Middle or Hard with a clone of Easy.
 */
using UnityEngine;

public class AIData : ScriptableObject
{

    public Bot_Battle Easy;

    public Bot_Battle Middle;

    public Bot_Battle Hard;

    public BotController BotConfig;

    public Bot_Shooting BotShooting;

    public Bot_Roaming BotRoaming;

    [ContextMenu("CopyEasyToMiddle")]
    public void CopyEasyToMiddle()
    {
        Middle = (Bot_Battle)Easy.Clone();
    }

    [ContextMenu("CopyEasyToHard")]
    public void CopyEasyToHard()
    {
        Hard = (Bot_Battle)Easy.Clone();
    }
}
