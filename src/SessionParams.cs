/*
 * Plain data for one match session: versus and game type, both sides' nicknames, characters and
 * Google Play Games participants, master and AI flags, AI level, and seed.
 */
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class SessionParams
{
	public VsTypes VsType;
	public NewGameTypes GameType;

	public string SelfNickName;
	public string RivalNickName;
    
    public CharaData SelfChara;
    public CharaData RivalChara;

    public Participant SelfInfo;
    public Participant RivalInfo;

	public bool IsMaster;
	public bool IsAI;
	public int AILevel;
	public int Seed;    
}
