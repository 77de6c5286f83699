using System;

/// <summary>
/// Tells the game's server which avatar the player shows to others.
/// </summary>
public class AvatarController : Singleton<AvatarController>
{
    public void ChangeAvatar(AvatarID avatarID, Action<ServerResponse> onResponse)
    {
        ServerAPI.ChangeAvatar(avatarID, delegate(ServerResponse response)
        {
            if (!response.IsSuccess)
            {
                GHDebug.LogError("Avatar change failed: " + response.ErrorCode + " " + response.ErrorMessage);
            }
            if (onResponse != null)
            {
                onResponse(response);
            }
        });
    }
}
