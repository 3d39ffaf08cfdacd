/*
 * Game progress states, player kinds and scoring rules. PlayerType values are explicit and not
 * contiguous, and PlayerFactory accepts four of them.
 */
namespace ZalveRo.Core
{
	enum PlayStatus
	{
		NotPlaying = 0,
		Preparing,
		Thinking,
		WaitOpponent,
		Paused,
		Editing,
		Ended
	}

    enum PlayerType
    {
        Unknow = 0,
        NullPlayer = 1,
        ComputerEngine = 10,
        LocalHuman = 20,
        RemotePlayer = 22,
        NodePlayer = 50
    }

	enum RuleType
	{
		ChineseRule = 0,
		Japanese
	}
}
