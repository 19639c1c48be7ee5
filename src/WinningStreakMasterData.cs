using UnityEngine;

/// <summary>
/// The bonus BP a result adds for the current winning streak: BPTable[n] for a streak of n wins,
/// the last entry for longer streaks. The table is set in the inspector.
/// </summary>
public class WinningStreakMasterData : Beltelio.Singleton<WinningStreakMasterData>
{
	public int[] BPTable = new int[0];

	public int BPForWinCount(int winCount)
	{
		if (BPTable.Length == 0) return 0;
		return BPTable[Mathf.Clamp(winCount, 0, BPTable.Length - 1)];
	}
}
