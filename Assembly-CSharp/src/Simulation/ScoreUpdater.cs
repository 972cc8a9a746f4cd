/*
 * Runs a score-only game processor and recomputes per-player and total scores after each step that
 * reports success. Callers feed actions through AddPlayerAction and call Process. GetCurrentScore
 * reads the cached per-player array, which SetCurrentScore can also write directly.
 */
namespace LanleVo.Simulation
{
    public class ScoreUpdater
    {
        private readonly GameProcessingScoreUpdater _gameProcessing;
        /// <summary>
        /// Indexed by PlayerIndex; whenever its length differs from the player count, it is
        /// reallocated with all entries zero.
        /// </summary>
        private int[] _currentScores;

        public ScoreUpdater(Game game)
        {
            _gameProcessing = new GameProcessingScoreUpdater(game);
        }

        public int CurrentTotalScore { get; private set; }
        public Game Game { get { return _gameProcessing.Game; } }
        public bool IsProcessing { get { return _gameProcessing.IsProcessing; } }

        public void AddPlayerAction(PlayerAction action)
        {
            _gameProcessing.AddPlayerAction(action);
        }

        public int GetCurrentScore(int playerIndex)
        {
            // Before any score is stored, or for an index outside the array, the score reads as 0.
            if (_currentScores == null)
                return 0;

            if (playerIndex < 0 || playerIndex >= _currentScores.Length)
                return 0;

            return _currentScores[playerIndex];
        }

        public void SetCurrentScore(Game game, int playerIndex, int score)
        {

            // The array is sized from the processor's game, and playerIndex must be below that
            // game's player count.
            if (_currentScores == null || _currentScores.Length != _gameProcessing.Game.Players.Length)
                _currentScores = new int[_gameProcessing.Game.Players.Length];

            _currentScores[playerIndex] = score;
        }

        public bool Process(bool timeslice)
        {
            if (_gameProcessing.Process(timeslice))
            {
                // Scores are recomputed only when processing returns true. Each player's score is
                // CycleScore plus ScoreBoostCheat, so 120 and 5 give 125. The total sums these
                // scores, and the recomputed values overwrite any set through SetCurrentScore.
                CurrentTotalScore = 0;
                if (_currentScores == null || _currentScores.Length != _gameProcessing.Game.Players.Length)
                    _currentScores = new int[_gameProcessing.Game.Players.Length];
                foreach (var player in _gameProcessing.Game.Players)
                {
                    _currentScores[player.PlayerIndex] = player.CycleScore + player.ScoreBoostCheat;
                    CurrentTotalScore += player.CycleScore + player.ScoreBoostCheat;
                }
                return true;
            }
            return false;
        }
    }
}
