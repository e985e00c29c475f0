/*
 * Lobby entry for one player. SetMode picks its width, and JoinCrew asks to join the shown
 * player's crew after a chain of checks, posting a red chat message when a check fails.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerBlock : MonoBehaviour

	{
	public lobbyPlayerManager lb;

	public CaptainButton cb;
	public int team;
	public int captain;

	public UnityEngine.UI.Text nameTag;
	public UnityEngine.UI.Image nameTagBackground;
	public UnityEngine.UI.Image isYouFlag;

	public RectTransform rt;
	public int md;

	public lobbyPlayerManager GetLB()
		{
		return lb;
		}


	/// <summary>
	/// Mode 0 gives width 168 and mode 1 width 158; any other mode is stored but keeps the current
	/// width.
	/// </summary>
	public void SetMode(int m)
		{
		md = m;
		switch (m)
			{
			case 0:
				rt.sizeDelta = new Vector2(168, rt.sizeDelta.y);
				break;
			case 1:
				rt.sizeDelta = new Vector2(158, rt.sizeDelta.y);
				break;
			}
		}


	public void JoinCrew()
		{
		if (lb != null)
			{
			// A negative captain number means the shown player leads no crew, so the click does
			// nothing.
			if (lb.playerCaptainNum >= 0)
				{
				if (NetworkClient.active)
					{
					// A negative JoinTimer is required, and each request sets it to 1, which
					// throttles repeated requests.
					if (DMTeamManager.DMTM.JoinTimer < 0)
						{
						if (lb != lobbyPlayerManager.localLobbyPM)
							{
							// Private crews are refused here before any request is sent to the
							// server.
							if (DMTeamManager.DMTM.teamData.IsCrewPrivate(lb.playerTeamNum, lb.playerCaptainNum))
								{
								ChatManager.chatManager.AddMessage("This crew is private", null, Color.red);
								}
							else
								{
								DMTeamManager.DMTM.JoinTimer = 1;
								lobbyPlayerManager.localLobbyPlayer.GetComponent<lobbyPlayerManager>().CallCmdSendCrewRequest(lb.playerTeamNum, lb.playerCaptainNum);
								}
							}
						else
							{
							ChatManager.chatManager.AddMessage("You cannot join your own crew", null, Color.red);
							}
						}
					else
						{
						ChatManager.chatManager.AddMessage("You cannot change positions so rapidly", null, Color.red);
						}
					}
				else
					{
					print("a server cannot join games");
					}
				}
			}
		}
	}
