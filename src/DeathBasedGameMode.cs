/*
 * Base for death-scored modes: hooks the subclass's PlayerDied handler to the static
 * PlayerController.PlayerDied event until Dispose, and lets opponents play while at least two
 * in-game players are alive.
 */
using System.Linq;
using UnityEngine;

public abstract class DeathBasedGameMode : GameModeBase
{
    public DeathBasedGameMode(GameModeConfig config) : base(config)
    {
        PlayerController.PlayerDied += PlayerDied;
    }

    protected abstract void PlayerDied(PlayerController dead, PlayerController killer);

    public override void Dispose()
    {
        base.Dispose();
        PlayerController.PlayerDied -= PlayerDied;
    }

    public override bool OpponentsCanPlay => PlayingPlayers.Count(p => !p.IsDead) > 1;
}
