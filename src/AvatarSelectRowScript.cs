using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the avatar grid: NUMBER_OF_ITEMS buttons, each showing its avatar's sprite; tapping
/// an avatar previews it as the current avatar.
/// </summary>
public class AvatarSelectRowScript : MonoBehaviour
{
    public const int NUMBER_OF_ITEMS = 4;

    public tk2dUIItem avatarButton1;
    public tk2dUIItem avatarButton2;
    public tk2dUIItem avatarButton3;
    public tk2dUIItem avatarButton4;

    /// <summary>
    /// Shows one slot per avatar given; the other slots (all of them for null) are hidden.
    /// </summary>
    public void Init(List<AvatarID> avatarIDs)
    {
        tk2dUIItem[] avatarButtons = { avatarButton1, avatarButton2, avatarButton3, avatarButton4 };
        for (int i = 0; i < avatarButtons.Length; i++)
        {
            bool show = avatarIDs != null && i < avatarIDs.Count;
            avatarButtons[i].gameObject.SetActive(show);
            if (!show)
                continue;

            AvatarID avatarID = avatarIDs[i];
            avatarButtons[i].GetComponent<tk2dSprite>().SetSprite(AvatarModel.GetAvatarSpriteString(avatarID));
            avatarButtons[i].OnClick += () =>
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                Singleton<AvatarModel>.instance.currentAvatar = avatarID;
            };
        }
    }
}
