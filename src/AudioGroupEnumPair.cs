using System;
using UnityEngine.Audio;

/// <summary>
/// Inspector entry tying an audio group to its mixer group.
/// </summary>
[Serializable]
public class AudioGroupEnumPair
{
    public AudioGroupEnum groupEnum;
    public AudioMixerGroup mixerGroup;
}
