/*
 * Shows or hides every player's cursor when the animator enters or exits this state, as Time
 * selects. It skips null entries in PlayerManager.Players and players with no PlayerController,
 * then sets each cursor animator's Invisible bool.
 */
using System.Linq;
using MyBox;
using ZenvaVo;
using UnityEngine;

/// <summary>
/// Change player cursor visiblity on enter, exit or update.
/// </summary>
public class AnimationChangePlayersCursor : StateMachineBehaviour
{
    public AnimationActionTime Time;

    /// <summary>
    /// Inverted before use: true writes false into each cursor's Invisible bool.
    /// </summary>
    public bool Visible;

    private void ChangeCursorVisiblity()
    {
        foreach (var player in PlayerManager.Players.WhereNotNull().Select(pd => pd.PlayerController).WhereNotNull())
            player.CursorAnimator.SetBool(AnimatorConsts.Invisible, !Visible);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            ChangeCursorVisiblity();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            ChangeCursorVisiblity();
    }
}
