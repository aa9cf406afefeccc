/*
 * Holds inspector-set references and settings for a chat panel: text and input fields, app id,
 * channel, user name and a line limit. No behaviour is defined here.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

public class ChatManager : MonoBehaviour
{
    private object _chatClient = null;
    public Text ChatLines = null!;
    public InputField ChatInput = null!;
    public TextInput ChatTextInput = null!;
    public Text ChatStatus = null!;
    public string ChatAppId = "<get here>=>dashboard.photonengine.com/en-US/publiccloud";
    public string Channel = "Main";
    [ReadOnly] public string UserName;

    public int MaxChatLines = 5;
    public TextLinesScaling TextLinesScaling = null!;
}
