// Stand-in for the game's server, the player's account: the sign-in (registering the device, answered with the player's
// code) and the player's public face, the display name and the avatar that other players see.
using System.Collections.Generic;
using System.Text.Json;

public static partial class GameServer
{
    public partial class Player
    {
        public string DisplayName = "", CurrentAvatar = "";
        public bool Registered;
    }

    static object RegisterPlayer(Player player)
    {
        if (player == null) throw new Fail("invalid_player", "No device_id");
        player.Registered = true;
        return new Dictionary<string, object> { { "player_code", player.Code } };
    }

    // A name of 2 to 16 characters, not all blank.
    static object ChangeDisplayName(JsonElement body, Player player)
    {
        if (player == null) throw new Fail("invalid_player", "No device_id");
        string name = Str(body, "name");
        if (name.Trim().Length == 0 || name.Length < 2 || name.Length > 16) throw new Fail("invalid_name", "Name must be 2 to 16 characters");
        player.DisplayName = name;
        return new Dictionary<string, object> { { "name", name } };
    }

    static object ChangeAvatar(JsonElement body, Player player)
    {
        if (player == null) throw new Fail("invalid_player", "No device_id");
        string avatar = Str(body, "current_avatar");
        if (avatar == "") throw new Fail("invalid_request", "current_avatar missing");
        player.CurrentAvatar = avatar;
        return new Dictionary<string, object> { { "current_avatar", avatar } };
    }
}
