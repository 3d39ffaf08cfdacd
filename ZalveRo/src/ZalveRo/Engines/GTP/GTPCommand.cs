
namespace ZalveRo.Engines.GTP
{
    /// <summary>
    /// Only CustomCommand and Name have explicit values. The rest count up implicitly, so inserting
    /// a member renumbers everything after it.
    /// </summary>
    enum GTPCommand
    {
        CustomCommand = 0,

        // Administrative Commands [4.1]
        Name = 1,
        Version,
        ProtocolVersion,
        KnownCommand,
        ListCommands,
        Quit,

        // Setup Commands [4.2]
        BoardSize,
        ClearBoard,
        Komi,        
        SetFreeHandicap,

        // Core Play Commands [4.3]
        Play,
        GenerateMove,

        // Regression commands
        EstimatedScore,
        FinalScore,

        // Debug commands
        ShowBoard
    }
}
