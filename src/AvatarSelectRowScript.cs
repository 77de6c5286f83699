using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the avatar grid; tapping an avatar previews it as the current avatar.
/// </summary>
public class AvatarSelectRowScript : MonoBehaviour
{
    public const int NUMBER_OF_ITEMS = 4;

    public tk2dUIItem[] avatarButtons;
    public tk2dSprite[] avatarSprites;

    /// <summary>
    /// Shows one slot per avatar given; the other slots (all of them for null) are hidden.
    /// </summary>
    public void Init(List<AvatarID> avatarIDs)
    {
        for (int i = 0; i < avatarButtons.Length; i++)
        {
            bool show = avatarIDs != null && i < avatarIDs.Count;
            avatarButtons[i].gameObject.SetActive(show);
            if (!show)
                continue;

            AvatarID avatarID = avatarIDs[i];
            avatarSprites[i].SetSprite(AvatarModel.GetAvatarSpriteString(avatarID));
            avatarButtons[i].OnClick += () =>
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                Singleton<AvatarModel>.instance.currentAvatar = avatarID;
            };
        }
    }
}
