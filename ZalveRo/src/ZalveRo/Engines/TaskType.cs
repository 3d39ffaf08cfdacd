/*
 * Flags for a task that can be combined: which colour to play, which score to compute, and
 * territory display.
 */
using System;

namespace ZalveRo.Engines
{
	[Flags]
	enum TaskType
	{
		PlayBlack = 1, 
		PlayWhite = 0x00000002,
		EstimateScore = 0x00000010,//估计 
		FinalScore = 0x00000020,//算目
		ShowTerritory = 0x00000100
	}
}
