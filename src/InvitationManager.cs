/*
 * Forwards Play Games invitations to OnReceivedFunc while IsEnabled is true, and declines
 * invitations by id.
 */
using Beltelio;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class InvitationManager : Singleton<InvitationManager> 
{
	public delegate void OnReceived(GooglePlayGames.BasicApi.Multiplayer.Invitation inv);
	
	private bool _isEnabled = false;
	
	public OnReceived OnReceivedFunc;
	
	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		
		// Setting true registers OnInvitationReceived again on every set. Setting false does not
		// unregister; it only makes OnInvitationReceived drop incoming invitations.
		set
		{
			_isEnabled = value;
			if(_isEnabled)
			{
				PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
			}
		}
	}
	
	public void DeclineInv(GooglePlayGames.BasicApi.Multiplayer.Invitation inv)
	{
		PlayGamesPlatform.Instance.RealTime.DeclineInvitation(inv.InvitationId);
	}
	
	/// <summary>
	/// shouldAutoAccept is not used; only the invitation is passed on.
	/// </summary>
	public void OnInvitationReceived(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept)
	{
		if(_isEnabled && OnReceivedFunc != null)
		{
			OnReceivedFunc(invitation);
		}
	}

	#region Log
	public bool DebugEnable = true;
	void DebugLog (string format, params object[] args)
	{
		if (DebugEnable)
			Debug.Log (string.Format ("[InvitationManager]" + format, args));
	}
	#endregion
}
