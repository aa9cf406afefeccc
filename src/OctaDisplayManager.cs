/*
 * Drives the animator's teamMode and selectHero flags from the colors chosen by enabled PlayerCuve
 * entries. Each ColorChanged event recounts the enabled cuves on each color index from 0 to 7 and
 * ignores the event's arguments.
 */
using System.Linq;
using UnityEngine;

public class OctaDisplayManager : MonoBehaviour
{
    private static readonly int TeamModeHash = Animator.StringToHash("teamMode");
    private static readonly int SelectHeroHash = Animator.StringToHash("selectHero");
    public Animator Animator;
    public PlayerCuve[] Cuves;
    private int[] _colors = new int[8];

    private void Start()
    {
        PlayerCuve.ColorChanged += OnColorChanged;
    }

    void OnDestroy()
    {
        PlayerCuve.ColorChanged -= OnColorChanged;
    }

    void OnColorChanged(int cuveIndex, int colorIndex)
    {
        var enabledCuveCount = Cuves.Count(c => c.Enabled);
        for (var i = 0; i < 8; i++)
        {
            _colors[i] = Cuves.Count(c => c.CurrentColorIndex == i && c.Enabled);
        }

        // One color held by every enabled cuve means no teams. For example, 3 enabled cuves all on
        // color 2 give _colors[2] = 3. With none enabled, any empty color matches the count of 0.
        if (_colors.Any(i => i == enabledCuveCount))
        {
            Animator.SetBool(TeamModeHash, false);
            Animator.SetBool(SelectHeroHash, true);
        }
        else
        {
            var theyAreTeamsHere = _colors.Any(i => i > 1);
            Animator.SetBool(TeamModeHash, theyAreTeamsHere);
            Animator.SetBool(SelectHeroHash, !theyAreTeamsHere);
        }
    }

    void Update()
    {
    }
}
