using System;

public interface IReplayPlayer
{
    void StopReplay();
    void StartReplay();
    void StartReplay(Action onEnd);
}
