/*
 * Plays sound effects and music through an AudioMixer and drives the mixer's volume parameters
 * from the player's option settings. Short effects run on pooled temporary AudioSources, each
 * watched by a cleanup coroutine that returns it to the pool or destroys it once it stops. Music
 * tracks are AudioSources on one holder object, tracked per MusicEnum together with their running
 * fade-in and fade-out coroutines, so that a new play or stop request can cancel the opposite
 * fade. Switching between the main game and the dungeon swaps the Main and Dungeon mixer
 * parameters and fades the effect and music groups up from silence.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class AudioController : Singleton<AudioController>{
	/// <summary>
	/// MAX_DB, MIN_DB and DB_STEP map option levels to decibels in GetVolumeFromInt; -80 dB is used
	/// throughout as silence.
	/// </summary>
	private const float MAX_DB = -5f;
	private const float MIN_DB = -30f;
	private const float DB_STEP = 10f;
	private const float CLEAN_UP_DELAY = .5f; //Arbitrary value based on "testing"
	private const float MUSIC_FADE = 1.5f;

	private const string TEMP_AUDIO_TAG = "TempAudio";
	/// <summary>
	/// Upper bound on idle pooled holders; once the pool holds this many, a finished holder is
	/// destroyed instead of queued.
	/// </summary>
	private const int poolCapacity = 15;

	public AudioMixer masterMixer;
	public List<AudioGroupEnumPair> audioGroupPairs;

	private Dictionary<SoundEnum, AudioClip> preloadedSound = new Dictionary<SoundEnum, AudioClip>();
	/// <summary>
	/// Mixer group per AudioGroupEnum, built in Awake from the inspector list; PlaySound refuses
	/// any group missing here.
	/// </summary>
	private Dictionary<AudioGroupEnum, AudioMixerGroup> parsedAudioGroupPairs;
	private Queue<GameObject> tempAudioPool = new Queue<GameObject>(poolCapacity);

	/// <summary>
	/// Silent AudioSource returned in place of a real one when nothing can be played, so callers
	/// still get a source they can touch.
	/// </summary>
	AudioSource emptyAS;

	void Awake() {
		Singleton<HelperModel>.instance.HelperUpgradeDelegate += SetHelperMixerVolume;
		Singleton<GameController>.instance.GameLoadedDelegate += SetHelperMixerVolume;

		parsedAudioGroupPairs = new Dictionary<AudioGroupEnum, AudioMixerGroup>(GHComparers.AudioGroupEnumComparer);
		// If the list repeats an enum, the first pair wins; the list is cleared afterwards because
		// only the dictionary is used from then on.
		foreach(AudioGroupEnumPair pair in audioGroupPairs)
			if(!parsedAudioGroupPairs.ContainsKey(pair.groupEnum))
				parsedAudioGroupPairs.Add(pair.groupEnum, pair.mixerGroup);
		audioGroupPairs.Clear();

		// set up music audiosource holder
		musicAudioSourceHolder = new GameObject("Music AudioSource Holder");
		musicAudioSourceHolder.transform.position = MainCamera.instance.transform.position;

		// Starts main music at once unless a new game is starting.
		if(!GameController.isNewGame)
			PlayMusic(MusicEnum.MainMusic, true, 1f);
		ActiveSkillModel.instance.skillStatusChangedDelegate += ManageTapBoostFireLoop;
	}

	// Use this for initialization
	void Start () {
		// SetMusicVolume also starts or stops music according to the saved option.
		SetEffectsVolume(Singleton<OptionsController>.instance.optionVolume);
		SetMusicVolume(Singleton<OptionsController>.instance.optionMusic);
		emptyAS = gameObject.AddComponent<AudioSource>();
		preloadedSound = new Dictionary<SoundEnum, AudioClip>(GHComparers.SoundEnumComparer);
	}

	void OnDestroy() {
		Singleton<HelperModel>.instance.HelperUpgradeDelegate -= SetHelperMixerVolume;
		Singleton<GameController>.instance.GameLoadedDelegate -= SetHelperMixerVolume;
		ActiveSkillModel.instance.skillStatusChangedDelegate -= ManageTapBoostFireLoop;
	}

	public void SetMasterVolume(float iVolume){
		float volume = Mathf.Clamp(iVolume, MIN_DB, MAX_DB);
		masterMixer.SetFloat("MasterVolume", volume);
	}

	private void SetMixerGroupVolumeFromInt(int iVolume, AudioGroupEnum groupEnum) {
		float volume = GetVolumeFromInt(iVolume);
		masterMixer.SetFloat(groupEnum.ToString() + "Volume", volume);
	}

	public void SetEffectsVolume(int iVolume) {
		SetMixerGroupVolumeFromInt(iVolume, AudioGroupEnum.SoundEffects);
		SetMixerGroupVolumeFromInt(iVolume, AudioGroupEnum.DungeonSoundEffects);
		SetMixerGroupVolumeFromInt(iVolume, AudioGroupEnum.Special);
	}

	public void SetMusicVolume(int iVolume) {
		SetMixerGroupVolumeFromInt(iVolume, AudioGroupEnum.Music);
		SetMixerGroupVolumeFromInt(iVolume, AudioGroupEnum.DungeonMusic);
		if(iVolume == 0)
			StopAllMusic(false);
		else
		{
			// Restarting music picks the track of the current mode; PlayMusic leaves a track that
			// is already playing alone.
			if(isDungeonOn)
				PlayMusic(MusicEnum.ClanDungeonMusic, true, 1f);
			else
				PlayMusic(MusicEnum.MainMusic, true, 1f);
		}
	}


	#region Volume Control

	public static float GetVolumeFromInt(int vol)
	{
		// Zero means muted at -80 dB. Other levels step 10 dB up from -30 and are capped at -5, so
		// 1 gives -20, 2 gives -10 and 3 or more give -5, while a negative level stays at -30.
		if(vol == 0)
			return -80;
		return Mathf.Clamp(MIN_DB + vol * DB_STEP, MIN_DB, MAX_DB);
	}

	/// <summary>
	/// Silences the Music and SoundEffects groups while leaving the Special group audible;
	/// UnSoloSpecialFade brings them back.
	/// </summary>
	public void SoloSpecialMixer() {
		MuteMixer(AudioGroupEnum.Music);
		MuteMixer(AudioGroupEnum.SoundEffects);
	}

	public void UnSoloSpecialFade() {
		StartCoroutine(FadeSFXMixerIn(MUSIC_FADE));
		StartCoroutine(FadeMusicMixerIn(MUSIC_FADE));
		SetHelperMixerVolume();
	}

	IEnumerator FadeSFXMixerIn(float t) {

		// Rate in dB per second needed to rise from -80 to the option level in t seconds: option 2
		// gives -10 dB, so the rate is (80 - 10) / 1.5, about 46.7 dB per second.
		float steps = (80 + GetVolumeFromInt(Singleton<OptionsController>.instance.optionVolume))/t;

		var currVolume = -80f;
		while(t > 0f){
			currVolume += steps * Time.deltaTime;
			t -= Time.deltaTime;
			masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", currVolume);
			masterMixer.SetFloat("Dungeon" + GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", currVolume);
			yield return null;
		}

		// Sets the exact target after the loop, since the summed frame steps can overshoot it or
		// fall short of it.
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionVolume));
		masterMixer.SetFloat("Dungeon" + GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionVolume));
	}

	IEnumerator FadeMusicMixerIn(float t) {
		
		float steps = (80 + GetVolumeFromInt(Singleton<OptionsController>.instance.optionMusic))/t;
		
		var currVolume = -80f;
		while(t > 0f){
			currVolume += steps * Time.deltaTime;
			t -= Time.deltaTime;
			masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.Music) + "Volume", currVolume);
			masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.DungeonMusic) + "Volume", currVolume);
			yield return null;
		}
		
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.Music) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionMusic));
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.DungeonMusic) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionMusic));
	}

	void SetHelperMixerVolume(HelperInfo notUsed) {
		SetHelperMixerVolume();
	}

	public void SetHelperMixerVolume() {
		// Lowers the helpers group by 1 dB for every 3.5 unlocked helpers, so 7 helpers give -2
		// dB.
		masterMixer.SetFloat("HelpersVolume", Singleton<HelperModel>.instance.GetUnlockedHelpers().Count / -3.5f);
	}

	public void MuteMixer(AudioGroupEnum audioGroup) {
		masterMixer.SetFloat(GHTool.GetEnumString(audioGroup) + "Volume", -80f);
	}

	public bool isDungeonOn {get; private set;}
	public void DungeonSoundOn() {
		isDungeonOn = true;
		// MainVolume and DungeonVolume switch which half of the mixer is heard; the group fades
		// then bring effects and music back up from silence.
		masterMixer.SetFloat("MainVolume", -80);
		masterMixer.SetFloat("DungeonVolume", 0);
		StartCoroutine(FadeSFXMixerIn(MUSIC_FADE));
		StartCoroutine(FadeMusicMixerIn(MUSIC_FADE));
		// The dungeon track starts at full volume and main music is cut at once, with no fades.
		PlayMusic(MusicEnum.ClanDungeonMusic, false);
		StopMusic(MusicEnum.MainMusic, false);
	}

	public void MainGameSoundOn() {
		isDungeonOn = false;
		masterMixer.SetFloat("MainVolume", 0);
		masterMixer.SetFloat("DungeonVolume", -80);
		StartCoroutine(FadeSFXMixerIn(MUSIC_FADE));
		StartCoroutine(FadeMusicMixerIn(MUSIC_FADE));
		PlayMusic(MusicEnum.MainMusic, false);
		StopMusic(MusicEnum.ClanDungeonMusic, false);
	}

	public void MainGameSoundOnNoFade() {
		isDungeonOn = false;
		masterMixer.SetFloat("MainVolume", 0);
		masterMixer.SetFloat("DungeonVolume", -80);
		// Sets the option levels directly instead of fading, so no fade coroutine is started.
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionVolume));
		masterMixer.SetFloat("Dungeon" + GHTool.GetEnumString(AudioGroupEnum.SoundEffects) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionVolume));
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.Music) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionMusic));
		masterMixer.SetFloat(GHTool.GetEnumString(AudioGroupEnum.DungeonMusic) + "Volume", GetVolumeFromInt(Singleton<OptionsController>.instance.optionMusic));
		PlayMusic(MusicEnum.MainMusic, false);
		StopMusic(MusicEnum.ClanDungeonMusic, false);		
	}

	#endregion

	#region Sound Controls
	
	AudioClip LoadSoundFromEnum(SoundEnum iAudioEnum) {
		AudioClip result = null;

		// Each clip is loaded from Resources once per enum and then kept. A failed load is stored
		// as null as well, so later calls skip the search and PlaySound returns emptyAS.
		if(preloadedSound.ContainsKey(iAudioEnum))
		{
			result = preloadedSound[iAudioEnum];
		}
		else
		{
			result = Resources.Load("Audio/Sounds/" + iAudioEnum.ToString()) as AudioClip;
			preloadedSound.Add(iAudioEnum, result);
		}

		return result;
	}

	public AudioSource PlayRandomSound(SoundEnum[] soundEnum, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1f)
	{
		return PlaySound(LoadSoundFromEnum(soundEnum[UnityEngine.Random.Range(0, soundEnum.Length)]), audioGroup, volume);
	}
	public AudioSource PlaySound(SoundEnum soundEnum, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1f) {
		return PlaySound(LoadSoundFromEnum(soundEnum), audioGroup, volume);
	}

	public AudioSource PlayRandomSound(AudioClip[] audioClip, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1f)
	{
		return PlaySound(audioClip[UnityEngine.Random.Range(0, audioClip.Length)], audioGroup, volume);
	}

	public AudioSource PlaySound(AudioClip audioClip, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1f){

		// A null clip, a zero or negative volume, or an unmapped group gives emptyAS and plays
		// nothing.
		if(audioClip == null || volume <= 0 || !parsedAudioGroupPairs.ContainsKey(audioGroup))
			return emptyAS;

		AudioSource newAudioSource;

		// Reuses a pooled holder when one is idle. New holders get the temp tag, which the cleanup
		// coroutine checks before sending a holder back to the pool.
		if(tempAudioPool.Count > 0){
			GameObject audioHolder = tempAudioPool.Dequeue();
			audioHolder.name = "Temp Audio Player (" + audioClip.name + ")";
			newAudioSource = audioHolder.GetComponent<AudioSource>();
			if(newAudioSource == null)
				newAudioSource = gameObject.AddComponent<AudioSource>();
		}
		else{
			GameObject audioHolder = new GameObject("Temp Audio Player (" + audioClip.name + ")");
			audioHolder.tag = TEMP_AUDIO_TAG;
			newAudioSource = audioHolder.AddComponent<AudioSource>();
		}

		newAudioSource.clip = audioClip;
		newAudioSource.volume = volume;
		newAudioSource.loop = false;

		newAudioSource.outputAudioMixerGroup = parsedAudioGroupPairs[audioGroup];

		newAudioSource.gameObject.transform.position = MainCamera.instance.transform.position;
		newAudioSource.rolloffMode = AudioRolloffMode.Linear;
		newAudioSource.Play();

		StartCoroutine(CleanUpTemporarySoundPlayer(newAudioSource));
		return newAudioSource;
	}

	AudioSource fireLoop = null;
	void ManageTapBoostFireLoop(ActiveSkillID id, SkillStatus status) {
		if(id == ActiveSkillID.TapBoost && status == SkillStatus.Active) {
			fireLoop = PlaySound(SoundEnum.FireSwordLoop);
			// With loop on, isPlaying stays true, so the cleanup coroutine keeps waiting until the
			// cooldown branch stops the source.
			fireLoop.loop = true;
		} else if(id == ActiveSkillID.TapBoost && status == SkillStatus.OnCooldown && fireLoop != null) {
			fireLoop.loop = false;
			fireLoop.Stop();
		}
	}

	#endregion

	#region Music Controls
	
    private GameObject musicAudioSourceHolder;
    /// <summary>
    /// One AudioSource per loaded track; an entry stays while its track fades out and is removed
    /// once its source is destroyed.
    /// </summary>
    private Dictionary<MusicEnum, AudioSource> allMusic = new Dictionary<MusicEnum, AudioSource>();
	/// <summary>
	/// Running fades per track, so StopMusic can cancel a fade-in and PlayMusic can reverse a
	/// fade-out.
	/// </summary>
	private Dictionary<MusicEnum, Coroutine> fadeIns = new Dictionary<MusicEnum, Coroutine>();
	private Dictionary<MusicEnum, Coroutine> fadeOuts = new Dictionary<MusicEnum, Coroutine>();

	AudioSource LoadMusic(MusicEnum musicEnum){

		AudioClip clip = null;
		clip = Resources.Load("Audio/Music/" + GHTool.GetEnumString(musicEnum)) as AudioClip;

		// Returns emptyAS and adds nothing when the track is already loaded or the clip is
		// missing; PlayMusic checks allMusic rather than the return value.
		if(allMusic.ContainsKey(musicEnum) || clip == null)
			return emptyAS;

		AudioSource music = musicAudioSourceHolder.AddComponent<AudioSource>();
		allMusic[musicEnum] = music;
		music.clip = clip;
		music.loop = true;

		// Only the main and dungeon tracks are routed to a mixer group.
		if(musicEnum == MusicEnum.MainMusic)
			music.outputAudioMixerGroup = parsedAudioGroupPairs[AudioGroupEnum.Music];
		else if(musicEnum == MusicEnum.ClanDungeonMusic)
			music.outputAudioMixerGroup = parsedAudioGroupPairs[AudioGroupEnum.DungeonMusic];

		music.rolloffMode = AudioRolloffMode.Linear;
		music.transform.position = MainCamera.instance.transform.position;
		// Left disabled until PlayMusic enables it and plays it.
		music.enabled = false;
		return music;
	}

	public void PlayMusic(MusicEnum musicEnum, bool fadeIn = true, float volume = 1f){

		if(!allMusic.ContainsKey(musicEnum))
			LoadMusic(musicEnum);

		if(!allMusic.ContainsKey(musicEnum))
		{
			GHDebug.LogError("Could not load music clip " + GHTool.GetEnumString(musicEnum));
			return;
		}
		
		// With music turned off in the options, the track is loaded but not started.
		if(Singleton<OptionsController>.instance.optionMusic == 0)
		{
			return;
		}
			

		// A track already playing is left alone unless it is fading out; this also keeps
		// fadeIns.Add below from meeting an existing key.
		if(allMusic[musicEnum].enabled && allMusic[musicEnum].isPlaying && !fadeOuts.ContainsKey(musicEnum))
			return;
		
		allMusic[musicEnum].enabled = true;
		allMusic[musicEnum].Play();
		
		if(fadeOuts.ContainsKey(musicEnum))
		{
			StopCoroutine(fadeOuts[musicEnum]);
			fadeOuts.Remove(musicEnum);
			// Fades back in from the volume the fade-out had reached; for example, going from 0.4
			// to 1 at 1/1.5 per second takes 0.9 seconds.
			fadeIns.Add(musicEnum, StartCoroutine(FadeIn(musicEnum, allMusic[musicEnum], volume, allMusic[musicEnum].volume)));
		}
		else if(fadeIn)
			fadeIns.Add(musicEnum, StartCoroutine(FadeIn(musicEnum, allMusic[musicEnum], volume)));
		else
			allMusic[musicEnum].volume = volume;
			
	}

	IEnumerator FadeIn(MusicEnum musicEnum, AudioSource source, float endVolume, float startVolume = 0.0005f){
		if(source != null){
			source.volume = startVolume;

            // Volume per second that takes a fade from zero to endVolume in MUSIC_FADE seconds,
            // for example 1 / 1.5, about 0.67 per second.
            float divisions = endVolume / MUSIC_FADE;
			while(source.volume < endVolume){
				if(source == null)
					break;
				
				source.volume +=  divisions * Time.deltaTime;

				yield return null;
			}

			source.volume = endVolume;
		}
        // Drops its own entry when done, so a later PlayMusic or StopMusic sees no fade-in
        // running.
        fadeIns.Remove(musicEnum);
		yield return null;
	}

	public void StopAllMusic(bool fadeOut = true) {
		// Iterates a copy of the keys because StopMusic without a fade removes entries from
		// allMusic.
		List<MusicEnum> musicEnums = new List<MusicEnum>(allMusic.Keys);
		foreach(var musicEnum in musicEnums){
			StopMusic(musicEnum, fadeOut);
		}
	}

	public void StopMusic(MusicEnum musicEnum, bool fadeOut = true){
		AudioSource source = null;
		// A track already fading out is left to finish.
		if(allMusic.ContainsKey(musicEnum) && !fadeOuts.ContainsKey(musicEnum))
			source = allMusic[musicEnum];
		else
			return;
		
		if(fadeIns.ContainsKey(musicEnum))
		{
			StopCoroutine(fadeIns[musicEnum]);
			fadeIns.Remove(musicEnum);
		}

		// A fade-out keeps the entry until FadeOutMusic finishes. Without a fade, the AudioSource
		// component is destroyed and the track is unloaded at once.
		if(fadeOut)
			fadeOuts.Add(musicEnum, StartCoroutine(FadeOutMusic(musicEnum, MUSIC_FADE)));
		else
		{
			Destroy(source);
			allMusic.Remove(musicEnum);
		}
	}

	public void FadeOutSound(AudioSource source, float time, bool destroy = true)
	{
		StartCoroutine(FadeOut(source, time, destroy));
	}

	IEnumerator FadeOut(AudioSource source, float time, bool destroy)
	{
		if(source != null){
			// Fixed rate that brings the current volume to zero in time seconds; a volume of 0.8
			// over 2 seconds falls by 0.4 per second.
			float divisions = source.volume/time;
			
			while(source.volume > 0){
				
				if(source == null)
					break;
				
				source.volume -=  divisions * Time.deltaTime;
				
				yield return null;
			}
			
			if(source != null)
			{
				source.loop = false;
				source.Stop();


				// Only the AudioSource component is destroyed, not its GameObject.
				if(destroy)
					Destroy(source);
			}
		}
		yield return null;
	}
	IEnumerator FadeOutMusic(MusicEnum musicEnum, float time){
		
		// Kept in allMusic while it fades, so PlayMusic in the meantime fades this source back in
		// instead of loading a second copy.
		var source = allMusic[musicEnum];
		if(source != null){
			float divisions = source.volume/time;

			while(source.volume > 0){

				if(source == null)
					break;

				source.volume -=  divisions * Time.deltaTime;

				yield return null;
			}

			if(source != null)
			{
				source.loop = false;
				source.Stop();
			}
		}
		// Waits one more frame before destroying the source and clearing both dictionary entries.
		yield return null;
		Destroy(source);
		allMusic.Remove(musicEnum);

        fadeOuts.Remove(musicEnum);
	}
	
	#endregion

	IEnumerator CleanUpTemporarySoundPlayer(AudioSource iAudioSource){
		// The first isPlaying check comes a frame after PlaySound and then repeats every
		// CLEAN_UP_DELAY seconds, so a finished clip can keep its holder for up to half a second.
		yield return null;
		WaitForSeconds waitTime = new WaitForSeconds(CLEAN_UP_DELAY);

		// The loop ends on its own if the source is destroyed elsewhere.
		while(iAudioSource != null){
			if(!iAudioSource.isPlaying){
				if(iAudioSource.gameObject.tag == TEMP_AUDIO_TAG){
					// Tagged holders go back to the pool with pitch and volume reset, unless the
					// pool already holds poolCapacity, in which case the holder is destroyed;
					// untagged sources lose only their AudioSource component.
					if(tempAudioPool.Count >= poolCapacity)
						Destroy(iAudioSource.gameObject);
					else{
						iAudioSource.pitch = 1;
						iAudioSource.volume = 1;
						tempAudioPool.Enqueue(iAudioSource.gameObject);
					}
				}
				else
					Destroy(iAudioSource);
				break;
			}
			else
				yield return waitTime;
		}
	}
}
