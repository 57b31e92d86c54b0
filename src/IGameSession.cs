namespace PelnoNor
{
    /// <summary>
    /// Timed game session that can be finished from the leaderboard.
    /// </summary>
    public interface IGameSession
    {
        void FinishSession();
    }
}
