/*
 * A plain data holder for starting a game: its type, nickname, character, invitation and the
 * player's win and high-score record.
 */
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class NewGameParams
{
	public NewGameTypes NewGameType;
	public string NickName;
	public CharaData CharaData;
	public Invitation Invitation;
	public int Win;
	public int HighScore;
}
