using System.Collections.Generic;

// State that rollback saves each fixed step, restores and replays, and lists for debugging.
public interface IRollback
{
	void SaveState(ByteStream writeOnlyData);
	void LoadState(ByteStream readOnlyData);
	void DebugState(List<object> list);
}
