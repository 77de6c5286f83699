using System;

/// <summary>
/// Tells the game's server which avatar the player shows to others.
/// </summary>
public class AvatarController : Singleton<AvatarController>
{
    public void ChangeAvatar(AvatarID avatarID, Action<ServerResponse> onResponse)
    {
        throw new NotImplementedException();
    }
}
