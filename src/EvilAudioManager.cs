/*
 * Plays music and pooled sound effects from one scene-wide component, which other code reaches
 * through the static Self instance. Awake stores the instance and runs Initialize, which finds or
 * creates the music AudioSource and builds a fixed pool of SFX channels; each channel index moves
 * between a free list and a used list. Every public PlaySFX overload funnels into MyPlaySFX2,
 * which resolves a group and a sound by name, takes a channel, picks a clip variation and sets
 * volume, pitch, position and looping. LateUpdate then moves channels, applies fade-ins, enforces
 * durations and returns finished channels to the free list. Update restarts LoopNewSound loops and
 * turns the music's playback time into beat events using the track's tempo.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using Rewired;


public class EvilAudioManager : MonoBehaviour
{
	//--------------------------------------------
	// VARIABLES
	//--------------------------------------------
	//----------------
	// singleton
	protected static EvilAudioManager _self;
	
	//----------------
	// constants
	public bool debug = false;
	/// <summary>
	/// NoLoop plays once. LoopSameSound sets AudioSource.loop on the channel. LoopNewSound
	/// registers a LoopingSfx, so Update replays the sound on the same channel each time it stops,
	/// picking a fresh variation and pitch.
	/// </summary>
	public enum LoopType
	{
		NoLoop,
		LoopSameSound,
		LoopNewSound
	}
	public delegate void MusicEvent();
	/// <summary>
	/// Fires once when a non-looping track stops, and is then cleared. PlayMusic and StopMusic also
	/// clear it, so subscribers must register again after each PlayMusic call.
	/// </summary>
	public event MusicEvent musicEndEvent;
	/// <summary>
	/// beatOne to beatFour fire on successive beats, cycling 1-2-3-4. beat32 fires every eighth of
	/// a beat.
	/// </summary>
	public event MusicEvent beatOne;
	public event MusicEvent beatTwo;
	public event MusicEvent beatThree;
	public event MusicEvent beatFour;
	public event MusicEvent beat32;

	// Inspector Setup
	public bool forceMainCamera = false;
	public Camera listeningCamera = null;
	public AudioMixer masterMixer = null;
	public AudioMixerGroup sfxMixerGroup = null;
	public AudioMixerGroup musicMixerGroup = null;
	/// <summary>
	/// Assigned in Initialize. The volume and mute setters write to it, so they must not run before
	/// Initialize.
	/// </summary>
	protected AudioSource musicAudioSource = null;
	/// <summary>
	/// Hold channel indexes, and each index sits in one of the two lists. MyGetFreeAudioSource
	/// takes from the front of freeSFX, and MyReleaseAudioSource appends to its end.
	/// </summary>
	protected List<int> usedSFX = null;
	protected List<int> freeSFX = null;
	/// <summary>
	/// channelsAS, channelsTimers and sfxDurations are parallel arrays indexed by channel. A timer
	/// counts seconds since the channel last started, and a duration of -1 means no time limit.
	/// </summary>
	protected myAudioSourceClass[] channelsAS = null;
	protected float[] channelsTimers = null;
	protected float[] sfxDurations = null;
	/// <summary>
	/// Keyed by clip name only, not by path, so same-named clips in different group folders share
	/// one entry.
	/// </summary>
	protected Dictionary<string, AudioClip> audioclipCache = null;
	/// <summary>
	/// Every Resources.Load result is appended here so that ReleaseAllResources can unload it.
	/// </summary>
	protected List<Object> AudioClipObjects = null;
	protected bool initialized = false;
	protected bool audioSourcesInitialized = false;
	
	// data
	public MusicClass[] MUSICS;
	public Group[] SFXS;
	
	/// <summary>
	/// Only limits the inspector slider. Initialize separately rejects more than 256 channels.
	/// </summary>
	[Range(0, 128)]
	public int maxSfxChannels;
	public float musicFadeTime;
	public string musicPath;
	public string sfxPath;

	// AudioManager state
	public bool _____DEBUG_____;
	/// <summary>
	/// Stays 0 until masterAudioVolume is set. It scales every music and group volume through
	/// exponentialVolumeTranslation.
	/// </summary>
	protected float _masterAudioVolume = 0f;
	protected float _maxMusicVolume;
	protected float _realMusicVolume = 0f;
	public string currentMusicName;
	public float currentMusicTempo = 0f;
	public float currentMusicLength = 0f;
	public float currentMusicSyncDelay = 0f;
	public float currentMusicOwnVolume;
	public bool currentMusicLooping = false;
	protected bool _mutedMusic = false;
	protected bool _mutedAllSfx = false;
	public bool dirtyMusicClip = false;
	public int usedSFXcount;
	public int freeSFXcount;
	public Vector3 camPos;

	public bool beatOneFrame = false;
	public bool beatTwoFrame = false;
	public bool beatThreeFrame = false;
	public bool beatFourFrame = false;

	private float tempoTimer = 0f;
	private float tempoTimerOld = 0f;
	private int oldBeatNumber = 0;
	private int oldBeatNumber8 = 0;
	private int beatCounter = 1;
	public int beatCounter32 = 1;
	private bool musicEnded = true;

	private Dictionary<int, LoopingSfx> loopingSoundEffects = new Dictionary<int, LoopingSfx>();
	public bool loopingSoundsPaused = false;

	/// <summary>
	/// Exponent that exponentialVolumeTranslation applies to the master volume.
	/// </summary>
	public float exponentialFix;


	//--------------------------------------------
	// PROPERTIES
	//--------------------------------------------
	public float masterAudioVolume
	{
		get { return _masterAudioVolume; }

		set 
		{
			// Only the music source is updated here. SFX channels already playing keep their
			// volume, and new sounds read the master volume through Group.GroupMaxVolume.
			_masterAudioVolume = Mathf.Clamp (value, 0f, 1f);
			musicAudioSource.volume = realMusicVolume;
		}
	}
	/// <summary>
	/// Returns the clamped setting before master scaling, unlike the maxMusicVolume getter.
	/// </summary>
	public float getLinearMusicMaxVolume()
	{
		return _maxMusicVolume;
	}

	public float maxMusicVolume
	{
		// Lerp(0, a, t) is a*t for t in 0..1. For example, master 0.5 with an exponentialFix of 2
		// gives 0.25, and _maxMusicVolume 0.8 then yields 0.2.
		get { return Mathf.Lerp(0f, exponentialVolumeTranslation(masterAudioVolume), _maxMusicVolume); }

		set 
		{
			_maxMusicVolume = Mathf.Clamp (value, 0f, 1f);
			musicAudioSource.volume = realMusicVolume;
		}
	}
	
	public float realMusicVolume
	{
		get
		{ 
			if (_mutedMusic)
				return 0f;
			
			// The track's own volume scales the result again. Continuing the example, 0.2 with a
			// track volume of 0.5 gives 0.1.
			return Mathf.Lerp(0f, maxMusicVolume, currentMusicOwnVolume);
		}
	}

	public bool mutedMusic
	{
		get
		{
			return _mutedMusic;
		}
		set
		{
			_mutedMusic = value;
			musicAudioSource.volume = realMusicVolume;
		}
	}


	/// <summary>
	/// Only Group.GroupMaxVolume reads this flag, so muting affects sounds started afterwards, not
	/// channels already playing.
	/// </summary>
	public bool mutedAllSfx
	{
		get
		{
			return _mutedAllSfx;
		}
		set
		{
			_mutedAllSfx = value;
		}
	}


	//--------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------
	AudioClip MyLoadAudioClipFromCache(string _path, string _audioclipName)
	{
		AudioClip au=null;
		// A cache hit returns at once without touching Resources.
		audioclipCache.TryGetValue(_audioclipName, out au);
		
		if (au != null)
			return au;

		// The caller passes a path ending in "/", such as sfxPath + group + "/".
		Object temp = Resources.Load(_path + _audioclipName);
		AudioClipObjects.Add(temp);
		au = temp as AudioClip;
		
		if (au == null)
		{
			Debug.LogWarning("EvilAudioManager: audioclip not found (" + _path + _audioclipName + ")");
			return null;
		}
		
		// Only successful loads are cached, so a missing clip is looked up again on every request.
		audioclipCache.Add(_audioclipName, au);
		
		if (au != null)
			return au;
		else
		{
			Debug.LogWarning("EvilAudioManager: audioclip not found (" + _path + _audioclipName + ")");
			return null;
		}
	}


	int MyGetFreeAudioSource()
	{
		// -1 means the pool is exhausted, and callers treat it as failure.
		if (freeSFX.Count == 0)
			return -1;
		
		int asid = freeSFX[0];
		
		usedSFX.Add(asid);
		
		freeSFX.RemoveAt(0);
		
		return asid;
	}


	Group myGetGroup(string _group)
	{
		for (int i = 0; i < SFXS.Length; i++)
		{
			// Group names match with surrounding whitespace and case ignored. Sound names in
			// myGetSfxClass match exactly.
			if (SFXS[i].GroupName.Trim().ToUpper() == _group.Trim().ToUpper())
				return SFXS[i];
		}
		
		return null;
	}


	SfxClass myGetSfxClass(Group _cat, string _name)
	{
		for (int i = 0; i < _cat.LIST.Length; i++)
		{
			if (_cat.LIST[i].NAME == _name)
				return _cat.LIST[i];
		}
		
		return null;
	}

	
	/// <summary>
	/// Returns the channel id, or -1 if the group, the sound or a free channel is missing. A value
	/// of -1 in any optional float means "use the default". A non-negative forceAudioSourceChannel
	/// reuses that channel without touching the free and used lists, which is how Update replays
	/// LoopNewSound sounds.
	/// </summary>
	int MyPlaySFX2(string _group,
	               string _sfxname,
	               Vector3 _position,
	               Transform _transform,
	               bool _play3D,
	               LoopType _loop,
	               float _startTime,
	               float _duration,
	               float _fadeIN,
	               float _rndPitch,
	               float _absPitch, 
	               int forceAudioSourceChannel = -1)
	{
		// verifico che _category esista
		Group group = myGetGroup(_group);
		if (group == null)
		{
			Debug.LogWarning("EvilAudioManager: GROUP " + _group + " not found for " + _sfxname);
			return -1;
		}
		
		// verifico che in _category ci sia il suono
		SfxClass sfx = myGetSfxClass(group, _sfxname);
		if (sfx == null)
		{
			Debug.LogWarning("EvilAudioManager: " + _group + " " + _sfxname + " not found");
			return -1;
		}
		
		// cerco una variazione (clip) di _sfxname da usare
		int freeudiosource = -1;
		if(forceAudioSourceChannel == -1)
		{
			freeudiosource = MyGetFreeAudioSource();
			if (freeudiosource == -1)
			{
				Debug.LogWarning("EvilAudioManager: out of free sfx channels");
				return -1;
			}
		}
		else
		{
			freeudiosource = forceAudioSourceChannel;
		}

		// With several variations a random one is chosen. Otherwise the index remembered in
		// rtLastPlayed is reused.
		int index = sfx.rtLastPlayed;
		
		// randomica
		if (sfx.CLIP.Length > 1)
		{
			index = Random.Range(0, sfx.CLIP.Length);
		}
		// sequenziale
		else if (sfx.CLIP.Length > 1)
		{
			index++;
			if (index >= sfx.CLIP.Length)
				index = 0;
		}
		
		// tengo memoria
		sfx.rtLastPlayed = index;
		
		SfxDef def = sfx.CLIP[index];
		
		// aggiorno i parametri dell'audiosource
		channelsAS[freeudiosource].audioSource.clip = MyLoadAudioClipFromCache(sfxPath + _group + "/", def.sfx.name);
		channelsAS[freeudiosource].group = _group;
		channelsAS[freeudiosource].sfxname = _sfxname;
		channelsAS[freeudiosource].fadeIN = _fadeIN;
		channelsAS[freeudiosource].fadingOUT = false;
		
		// volume
		float tv = group.GroupMaxVolume;
		channelsAS[freeudiosource].currentVolume = tv;
		if (_fadeIN > 0)
		{
			tv = 0;
		}

		// 3D sounds use full spatial blend and either follow the given transform or stay at a
		// fixed deployed position.
		if (_play3D)
		{
			channelsAS[freeudiosource].audioSource.bypassReverbZones = false;
			channelsAS[freeudiosource].audioSource.spatialBlend = 1f;
			
			if (_transform != null)
			{
				// il suono segue il transform
				channelsAS[freeudiosource].transformToFollow = _transform;
				channelsAS[freeudiosource].audioSource.transform.position = _transform.position;
				channelsAS[freeudiosource].deploySound = false;
			}
			else
			{
				// il suono resta nella posizione specificata
				channelsAS[freeudiosource].transformToFollow = null;
				channelsAS[freeudiosource].deployPosition = _position;
				channelsAS[freeudiosource].deploySound = true;
				channelsAS[freeudiosource].audioSource.transform.position = _position;
			}
		}
		else
		{
			// il suono segue la camera corrente
			channelsAS[freeudiosource].audioSource.bypassReverbZones = true;
			channelsAS[freeudiosource].audioSource.spatialBlend = 0f;
			// 2D sounds sit on the listening camera, so listeningCamera must be set before a 2D
			// sound is played.
			channelsAS[freeudiosource].transformToFollow = listeningCamera.transform;
			channelsAS[freeudiosource].audioSource.transform.position = channelsAS[freeudiosource].transformToFollow.position;
			channelsAS[freeudiosource].deploySound = false;
		}
		
		// pitch
		float tp = sfx.RNDPitch;
		if (_rndPitch != -1f)
		{
			tp = _rndPitch;
		}
		
		// For example, RNDPitch 0.1 gives a pitch between 0.9 and 1.1. An _absPitch of 0.2 then
		// shifts that to between 1.1 and 1.3.
		channelsAS[freeudiosource].audioSource.pitch = Random.Range(1f - tp, 1f + tp);
		
		if (_absPitch != -1f)
		{
			channelsAS[freeudiosource].audioSource.pitch += _absPitch;
		}
		
		// clip volume 
		channelsAS[freeudiosource].audioSource.volume = Mathf.Lerp(0,tv,def.vol);
			
		
		// parametri aggiuntivi
		switch (_loop)
		{
			case LoopType.NoLoop:
				channelsAS[freeudiosource].audioSource.loop = false;
			break;
			case LoopType.LoopSameSound:
				channelsAS[freeudiosource].audioSource.loop = true;
			break;
			case LoopType.LoopNewSound:
				channelsAS[freeudiosource].audioSource.loop = false;
				// mettere in coda a cui ceh riproduco ogni volta una nuova versione del suono
				LoopingSfx loops = new LoopingSfx( _group,
				                                   _sfxname,
				                                   _position,
				                                   _transform,
				                                   _play3D,
				                                   _startTime,
				                                   _duration,
				                                   _fadeIN,
				                                   _rndPitch,
				                                   _absPitch,
				                                   freeudiosource);
				// A channel can hold only one entry, because Dictionary.Add throws on a duplicate
				// key. Update's replays pass NoLoop, so they never add a second one.
				loopingSoundEffects.Add(freeudiosource, loops);
			break;
		}
		
		channelsAS[freeudiosource].audioSource.Play();
		
		// The timer and duration are reset on every play, so LateUpdate's duration check and
		// fade-in start from zero.
		sfxDurations[freeudiosource] = -1;
		channelsTimers[freeudiosource] = 0f;
		// _startTime is applied only together with a duration. On its own it is ignored.
		if (_duration != -1f)
		{
			channelsAS[freeudiosource].audioSource.time = _startTime;
			sfxDurations[freeudiosource] = _duration;
			channelsTimers[freeudiosource] = 0f;
		}
		
		return freeudiosource;
	}
	
	
	// stop lo stop all
	void myStopSFX(string _group, string _sfx, int _id, bool _immediateStop, float _fadeOUT)
	{		
		// verifico se percaso stopppare tutte le sfx con un determinato nome
		if (_id < 0)
		{
			// A negative id stops every channel whose group and sound name both match.
			for (int i = 0; i < channelsAS.Length; i++)
			{
				if (channelsAS[i].group == _group && channelsAS[i].sfxname == _sfx)
				{
					myStopAudioChannel(i, _immediateStop, _fadeOUT);
				}
			}
		}
		else
		{
			// Only the upper bound is checked here, because negative ids took the by-name branch.
			if (_id >= channelsAS.Length)
			{
				Debug.Log("MYSTOPSFX: wrong id " + _id);
				return;
			}
			
			myStopAudioChannel(_id, _immediateStop, _fadeOUT);
		}
	}


	void myStopAudioChannel(int _id, bool _immediateStop, float _fadeOUT)
	{
		// Remove If loopingSFX
		if(loopingSoundEffects.ContainsKey(_id))
		{
			loopingSoundEffects.Remove(_id);
		}


		// verifico l'esistenza dell'Audiosource
		if (channelsAS[_id].audioSource == null)
			return;
		
		// A negative _fadeOUT means no fade. Without _immediateStop only looping is turned off, so
		// the current clip plays to its end and LateUpdate frees the channel.
		if (_fadeOUT < 0f)
		{
			channelsAS[_id].audioSource.loop = false;
			if (_immediateStop)
			{
				channelsAS[_id].audioSource.Stop();
				channelsAS[_id].audioSource.clip = null;
				channelsAS[_id].group = string.Empty;
				channelsAS[_id].sfxname = string.Empty;
				channelsAS[_id].fadingOUT = false;
			}
		}
		else
		{
			// fadingOUT keeps LateUpdate's fade-in code from overwriting the volume while the
			// easing lowers it to 0 over _fadeOUT seconds.
			channelsAS[_id].fadingOUT = true;
			
			Easing.easeFloat(channelsAS[_id].audioSource.volume,0f, _fadeOUT, EasingType.Linear, RenderTimerType.UnityUpdate)
			.setOnEasingProgressFloat((Easing es,float val) => 
			{
				channelsAS[_id].audioSource.volume = val;
			})
			.setOnEasingComplete((Easing es) => 
			{
				channelsAS[_id].audioSource.loop = false;
				if (_immediateStop)
				{
					channelsAS[_id].audioSource.Stop();
					channelsAS[_id].audioSource.clip = null;
					channelsAS[_id].group = string.Empty;
					channelsAS[_id].sfxname = string.Empty;
					channelsAS[_id].fadingOUT = false;
				}
			});
		}
	}
	
	void MyReleaseAudioSource(int _channel)
	{
		// The clip is not stopped here. LateUpdate calls this only for channels that are no longer
		// playing.
		usedSFX.Remove(_channel);
		freeSFX.Add(_channel);
		
		channelsAS[_channel].group = string.Empty;
		channelsAS[_channel].sfxname = string.Empty;
		channelsAS[_channel].fadeIN = -1f;
		channelsAS[_channel].currentVolume = 1f;
		channelsAS[_channel].fadingOUT = false;
	}

	
	void MyCustomPlayMusic(AudioClip _mClip, bool _forceLoop)
	{
		// The volume is set before Play, so a new track starts at full realMusicVolume after any
		// crossfade.
		musicAudioSource.volume = realMusicVolume;
		musicAudioSource.clip = _mClip;
		musicAudioSource.loop = _forceLoop;
		musicAudioSource.Play();
	}
	//--------------------------------------------
	// /PRIVATE METHODS
	//--------------------------------------------


	//--------------------------------
	// PUBLIC METHODS/FUNCTIONS
	//--------------------------------
	public static EvilAudioManager Self
	{
		get { return _self; }
	}
	
	
	
	//------------------------
	// MonoBehaviour METHODS
	//------------------------
	public void Awake()
	{
		// Each Awake overwrites the static instance, so the most recently awoken manager becomes
		// Self.
		_self = this;
		
		if (!initialized)
			Initialize();
	}


	public void Update ()
	{
		if (!loopingSoundsPaused)
		{
			// Check if a looping sound audioSources are not playing, and restart them if necessary
			foreach (KeyValuePair<int, LoopingSfx> sfx in loopingSoundEffects)
			{
				// A stopped LoopNewSound channel is replayed in place, which picks a new variation
				// and pitch each time.
				if (!channelsAS[sfx.Value.audioSourceChannel].audioSource.isPlaying)
				{
					MyPlaySFX2(sfx.Value.group,
					           sfx.Value.sfxname,
					           sfx.Value.position,
					           sfx.Value.transform,
					           sfx.Value.play3D,
					           LoopType.NoLoop,
					           sfx.Value.startTime,
					           sfx.Value.duration,
					           sfx.Value.fadeIN,
					           sfx.Value.rndPitch,
					           sfx.Value.absPitch,
					           sfx.Value.audioSourceChannel);
				}
			}
		}

		// Avanzamento tempo traccia musicale
		beatOneFrame = beatTwoFrame = beatThreeFrame = beatFourFrame = false;
		
		// The beat flags were cleared just above, so they stay false for this frame when no music
		// runs.
		if(!musicAudioSource.isPlaying && musicEnded)
		{
			return;
		}
		// For example, 120 bpm gives a beat of 0.5 s and an eighth of 0.0625 s. With a tempo of 0
		// the durations become infinite and no beat fires.
		float beatDuration = 60.0f / currentMusicTempo;
		float beatDuration8 = beatDuration / 8.0f;
		tempoTimerOld = tempoTimer;
		// The timer shifts playback time back by the track's sync delay and forward by half of
		// GameOptions.Self.objectsBouncingTime. For example, time 2.0, delay 0.1 and bouncing time
		// 0.2 give 2.0.
		tempoTimer = musicAudioSource.time - currentMusicSyncDelay + GameOptions.Self.objectsBouncingTime*0.5f;
		// Nothing counts until the sync delay has passed.
		if(tempoTimer < 0f)
			return;
		if(currentMusicLooping)
		{
			// A looping clip wraps its time back to the start, which shows as the timer going
			// backwards. That restarts all beat counters.
			if(tempoTimer < tempoTimerOld)
			{
				oldBeatNumber = 0;
				oldBeatNumber8 = 0;
				resetMusicSync();
			}
		}
		else
		{
			// A non-looping track that has stopped marks the music as ended and fires
			// musicEndEvent once before clearing it.
			if(!musicAudioSource.isPlaying)
			{
				musicEnded = true;
				currentMusicName = string.Empty;
				if(musicEndEvent!=null)
				{
					musicEndEvent.Invoke();
					musicEndEvent = null;
				}
			}
		}
		// At most one eighth advances per frame, so a long frame catches up over the following
		// frames. Handlers read beatCounter32 after the increment and before the wrap check.
		if(tempoTimer / beatDuration8 > oldBeatNumber8)
		{
			oldBeatNumber8++;
			beatCounter32++;
			if(beat32 != null)
				beat32.Invoke();
			if(beatCounter32 > 32)
				beatCounter32 = 0;
		}

		// beatCounter cycles 1 to 4 and raises the matching per-frame flag and event.
		if(tempoTimer / beatDuration > oldBeatNumber)
		{
			oldBeatNumber++;
			switch(beatCounter)
			{
			case 1:
				beatOneFrame = true;
				if(beatOne != null)
					beatOne.Invoke();
				break;
			case 2:
				beatTwoFrame = true;
				if(beatTwo != null)
					beatTwo.Invoke();
				break;
			case 3:
				beatThreeFrame = true;
				if(beatThree != null)
					beatThree.Invoke();
				break;
			case 4:
				beatFourFrame = true;
				if(beatFour != null)
					beatFour.Invoke();
				break;
			}
			beatCounter++;
			if(beatCounter > 4)
				beatCounter = 1;
		}
	}
	
	
	public void LateUpdate ()
	{
		// Camera
		if (forceMainCamera)
			listeningCamera = Camera.main;
		
		// Without a listening camera, positioning, fades, duration checks and channel release all
		// wait.
		if (listeningCamera == null)
			return;
		
		if (!audioSourcesInitialized)
		{
			// Applied once, on the first frame that has a camera.
			for (int i = 0; i < channelsAS.Length; i++)
			{
				channelsAS[i].audioSource.rolloffMode = AudioRolloffMode.Linear;
			}
			audioSourcesInitialized = true;
		}
		
		// Audiosource Positioning
		for (int i = 0; i < channelsAS.Length; i++)
		{
			// Channels that follow a transform track it. Deployed 3D sounds keep their position,
			// and all other channels sit on the camera.
			if (channelsAS[i].transformToFollow != null)
			{
				channelsAS[i].audioSource.transform.position = channelsAS[i].transformToFollow.position;
			}
			else if (!channelsAS[i].deploySound)
			{
				channelsAS[i].audioSource.transform.position = listeningCamera.transform.position;
			}
		}
		musicAudioSource.transform.position = listeningCamera.transform.position;
		
		
		// fadeIN volume
		for (int i = 0; i < channelsAS.Length; i++)
		{
			if (!channelsAS[i].fadingOUT && channelsAS[i].fadeIN > 0f)
			{
				// For example, with fadeIN 2 s and currentVolume 0.6, after 1 s the volume is 0.5
				// * 0.6 = 0.3.
				channelsAS[i].audioSource.volume = Mathf.Clamp(channelsTimers[i] / channelsAS[i].fadeIN 
				                                               * channelsAS[i].currentVolume, 0f, 1f);
			}
			
			// Timers advance for every channel, idle ones included. MyPlaySFX2 resets a timer when
			// its channel starts.
			channelsTimers[i] += Time.deltaTime;
			
			// A timed sound is stopped here. Because it is no longer playing, the release loop
			// below frees it in the same frame.
			if (sfxDurations[i] != -1f && channelsTimers[i] >= sfxDurations[i])
			{
				channelsAS[i].audioSource.Stop();
				channelsAS[i].group = string.Empty;
				channelsAS[i].sfxname = string.Empty;
			}
		}
		
		// gestione free audio source
		for (int i = 0; i < usedSFX.Count; i++)
		{
			// A finished channel goes back to freeSFX, so its id may be handed to another sound
			// afterwards.
			if (!channelsAS[usedSFX[i]].audioSource.isPlaying)
			{
				MyReleaseAudioSource(usedSFX[i]);
			}
		}
		
		
		// AudioManager state
		usedSFXcount = usedSFX.Count;
		freeSFXcount = freeSFX.Count;
		camPos = listeningCamera.transform.position;
	}


	//
	//
	// Inizializza l'AudioManager e i suoi AudioSources
	//
	//
	public void Initialize()
	{
		currentMusicOwnVolume = 1f;
		
		// An oversized pool aborts before any allocation, which leaves initialized false.
		if (maxSfxChannels > 256)
		{
			Debug.LogError("EvilAudioManager: too many sfx channels!");
			return;
		}
		
		channelsAS = new myAudioSourceClass[maxSfxChannels];
		
		for (int i = 0; i < maxSfxChannels; i++)
		{
			channelsAS[i] = new myAudioSourceClass();
			// This AudioSource is replaced in the pool loop below by the component on a newly
			// created GameObject.
			channelsAS[i].audioSource = new AudioSource();
			channelsAS[i].fadeIN = -1f;
			channelsAS[i].currentVolume = 1f;
		}
		
		audioSourcesInitialized = false;
		channelsTimers = new float[maxSfxChannels];
		sfxDurations = new float[maxSfxChannels];
		
		usedSFX = new List<int>();
		freeSFX = new List<int>();
		AudioClipObjects = new List<Object>();
		
		audioclipCache = new Dictionary<string, AudioClip>();
		
		// creazione oggetto audiosource per la musica
		GameObject goMusic = GameObject.Find("MUSIC");
		if (goMusic == null)
		{
			goMusic = new GameObject();
			goMusic.transform.position = Vector3.zero;
			AudioSource musicSource = goMusic.AddComponent<AudioSource>();
			musicSource.name = "MUSIC";
			musicSource.priority = 0;
			musicSource.loop = true;
			musicSource.dopplerLevel = 0f;
			musicSource.playOnAwake = false;
			musicSource.bypassReverbZones = true;
			
			musicAudioSource = musicSource;
			musicSource.outputAudioMixerGroup = musicMixerGroup;
		}
		else if (musicAudioSource == null)
		{
			// In this branch the mixer group and source settings are left as found, and an already
			// assigned musicAudioSource is kept.
			musicAudioSource = goMusic.GetComponent<AudioSource>();
		}
		
		// The music source is stopped and emptied whichever branch supplied it.
		musicAudioSource.clip = null;
		musicAudioSource.enabled = true;
		musicAudioSource.Stop();
		
		// creazione pool di oggetti audiosource per le sfx
		for (int i = 0; i < maxSfxChannels; i++)
		{
			// Each channel gets its own GameObject named SFXch plus its index. Indexes enter
			// freeSFX in ascending order, so the first sounds use channel 0, 1 and so on.
			GameObject goSfx = new GameObject();
			goSfx.transform.position = Vector3.zero;
			AudioSource sfxSource = goSfx.AddComponent<AudioSource>();
			sfxSource.outputAudioMixerGroup = sfxMixerGroup;
			sfxSource.playOnAwake = false;
			sfxSource.loop = false;
			sfxSource.rolloffMode = AudioRolloffMode.Linear;
			sfxSource.dopplerLevel = 0;
			sfxSource.priority = 128;
			goSfx.name = "SFXch" + i;
			
			channelsAS[i].audioSource = goSfx.GetComponent<AudioSource>();
			
			// Setup standard
			channelsAS[i].audioSource.spread = 100f;
			channelsAS[i].audioSource.minDistance = 8f;
			channelsAS[i].audioSource.maxDistance = 18f;
			channelsAS[i].audioSource.rolloffMode = AudioRolloffMode.Linear;
			channelsAS[i].audioSource.dopplerLevel = 0;
			channelsAS[i].audioSource.reverbZoneMix = 0.62f;
			
			freeSFX.Add(i);
		}
		
		initialized = true;
	}


	// Pause music and sfx when switching context or whatever
	public void ReleaseAllResources()
	{
		// channelsAS is null afterwards, so Initialize must run again before any channel method or
		// LateUpdate. initialized stays true, so Awake will not do that.
		musicAudioSource.Stop();
		musicAudioSource.clip = null;
		musicAudioSource.enabled = false;
		
		for (int i = 0; i < channelsAS.Length; i++)
		{
			channelsAS[i].audioSource.Stop();
			channelsAS[i].audioSource.clip = null;
			channelsAS[i].audioSource.enabled = false;
			
			channelsAS[i].group = string.Empty;
			channelsAS[i].sfxname = string.Empty;
			
			channelsAS[i] = null;
		}
		channelsAS = null;
		
		foreach (Object o in AudioClipObjects)
		{
			// Unloads each loaded asset. Clearing the cache makes the next play reload from
			// Resources.
			Resources.UnloadAsset(o);
		}
		AudioClipObjects.Clear();
		audioclipCache.Clear();
		
		usedSFX.Clear();
		freeSFX.Clear();
	}


	//-----------------------------	
	// COMMON METHODS
	//-----------------------------	
	
	public void SetMusicFadeTime(float _timeInSec)
	{
		musicFadeTime = _timeInSec;
	}
	
	public void PlayMusic(string _musicName, bool _forceLoop)
	{
		MusicClass newMusic = null;
		for (int i = 0; i < MUSICS.Length; i++)
		{
			// Names match exactly, and the first match wins.
			if (MUSICS[i].NAME == _musicName)
			{
				newMusic = MUSICS[i];
				break;
			}
		}
		
		// These two assignments happen before validation, so a failed call still clears
		// musicEndEvent.
		musicEndEvent = null;
		musicEnded = false;
		
		if (newMusic == null || newMusic.music == null)
		{
			Debug.LogError("EvilAudioManager: music audio clip " + _musicName + " not found");
			return;
		}
		
		if (musicAudioSource == null || !musicAudioSource.enabled)
		{
			Debug.LogError("EvilAudioManager: lost musicAudioSource");
			return;
		}
		
		currentMusicName = newMusic.NAME;
		currentMusicTempo = newMusic.tempoBpm;
		currentMusicLength = newMusic.music.length;
		currentMusicSyncDelay = newMusic.syncDelay;
		currentMusicOwnVolume = newMusic.volume;
		currentMusicLooping = _forceLoop;
		// Reset all sync params
		resetMusicSync();

		// When the same clip is already playing and no fade is pending, only the sync state above
		// is refreshed and the track keeps playing.
		if (newMusic.music == musicAudioSource.clip && !dirtyMusicClip && musicAudioSource.isPlaying && !musicEnded)
			return;
		
		// Crossfade: the old track eases to 0 over musicFadeTime, then the new one starts at full
		// volume. dirtyMusicClip marks the pending switch, so a repeat call for the same clip is
		// not skipped meanwhile.
		if (musicAudioSource.isPlaying)
		{
			dirtyMusicClip = true;
			Easing.easeFloat(musicAudioSource.volume,
			                 0f, 
			                 musicFadeTime,
			                 EasingType.OutCubic,
			                 RenderTimerType.UnityUpdate)
			.setOnEasingProgressFloat((Easing es,float val) => 
			{
				musicAudioSource.volume = val;
			})
			.setOnEasingComplete((Easing es) => 
			{
				dirtyMusicClip = false;
				MyCustomPlayMusic(newMusic.music, _forceLoop);
			});
		}
		else
		{
			MyCustomPlayMusic(newMusic.music, _forceLoop);
			dirtyMusicClip = false;
		}
	}


	public void StopMusic()
	{
		// Clearing the event here keeps musicEndEvent from firing for a deliberate stop.
		musicEndEvent = null;
		musicEnded = true;
		if(debug)
		 Debug.Log("AUDIOMANAGER: Stop music " + musicFadeTime);
		if (!musicAudioSource.enabled)
			return;
		
		if (!musicAudioSource.isPlaying)
			return;
		
		// dirtyMusicClip remains true after the fade finishes, so a later PlayMusic of the same
		// clip restarts it instead of taking the early return.
		dirtyMusicClip = true;
		Easing.easeFloat(musicAudioSource.volume,
		                 0f,
		                 musicFadeTime,
		                 EasingType.OutCubic,
		                 RenderTimerType.UnityUpdate)
		.setOnEasingProgressFloat((Easing es,float val) => 
		{
			musicAudioSource.volume = val;
		})
		.setOnEasingComplete((Easing es) => 
		{
			dirtyMusicClip = true;
			musicAudioSource.Stop();
			musicAudioSource.clip = null;
		});
		
	}
	
	public void MuteMusic(bool _muted)
	{
		mutedMusic = _muted;
	}
	
	
	public void SetAllSfxGroupsMaxVolume(float _maxVolume)
	{
		// Goes through SetSFXGroupVolume, so the value is clamped to 0..1. The value is a linear
		// group setting, before master scaling.
		foreach(Group group in SFXS)
			SetSFXGroupVolume(group.GroupName, _maxVolume);
	}
	
	/// <summary>
	/// All PlaySFX overloads play in 2D on the camera. The -1 arguments select the sound's
	/// RNDPitch, no pitch offset, no fade-in and no time limit.
	/// </summary>
	public int PlaySFX(string _group, string _sfx, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  null,
		                  false,
		                  _loop,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1);
	}
	
	public int PlaySFX(string _group, string _sfx, float _fadeIN, float _rndPitch, float _absPitch, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  null,
		                  false,
		                  _loop,
		                  -1f,
		                  -1f,
		                  _fadeIN,
		                  _rndPitch,
		                  _absPitch,
		                  -1);
	}

	public int PlaySFX(string _group, string _sfx, float _fadeIN, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  null,
		                  false,
		                  _loop,
		                  -1f,
		                  -1f,
		                  _fadeIN,
		                  -1f,
		                  -1f,
		                  -1);
	}

	/// <summary>
	/// Starts at _startTime seconds and is stopped by LateUpdate after _duration seconds of game
	/// time.
	/// </summary>
	public int PlaySFXDuration(string _group, string _sfx, float _startTime, float _duration)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  null,
		                  false,
		                  LoopType.NoLoop,
		                  _startTime,
		                  _duration,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1);
	}

	public int PlaySFXDuration(string _group, string _sfx, float _startTime, float _duration, float _fadeIN)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  null,
		                  false,
		                  LoopType.NoLoop,
		                  _startTime,
		                  _duration,
		                  _fadeIN,
		                  -1f,
		                  -1f,
		                  -1);
	}

	/// <summary>
	/// The channel follows _transform every LateUpdate until the sound stops.
	/// </summary>
	public int PlaySFX3D(string _group, string _sfx, Transform _transform, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  _transform,
		                  true,
		                  _loop,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1);
	}
	
	public int PlaySFX3D(string _group, string _sfx, Transform _transform, float _fadeIN, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group,
		                  _sfx,
		                  Vector3.zero,
		                  _transform,
		                  true,
		                  _loop,
		                  -1f,
		                  -1f,
		                  _fadeIN,
		                  -1f,
		                  -1f,
		                  -1);
	}
	
	/// <summary>
	/// The channel stays at _position, because deploySound keeps LateUpdate from moving it.
	/// </summary>
	public int PlaySFX3D(string _group, string _sfx, Vector3 _position, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group, _sfx,
		                  _position,
		                  null,
		                  true,
		                  _loop,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1f,
		                  -1);
	}
	
	public int PlaySFX3D(string _group, string _sfx, Vector3 _position, float _fadeIN, LoopType _loop = LoopType.NoLoop)
	{
		return MyPlaySFX2(_group, _sfx,
		                  _position,
		                  null,
		                  true,
		                  _loop,
		                  -1f,
		                  -1f,
		                  _fadeIN,
		                  -1f,
		                  -1f,
		                  -1);
	}
	
	public void StopSFXbyName(string _group, string _sfx, bool _immediateStop)
	{
		// -1 for _fadeOUT means stop without fading.
		myStopSFX(_group, _sfx, -1, _immediateStop, -1f);
	}

	public void StopSFXbyName(string _group, string _sfx, bool _immediateStop, float _fadeOUT)
	{
		myStopSFX(_group, _sfx, -1, _immediateStop, _fadeOUT);
	}

	public void StopSFXbyID(int _id, bool _immediateStop = true)
	{
		// The empty names are unused, because a non-negative id takes the single-channel branch.
		myStopSFX(string.Empty, string.Empty, _id, _immediateStop, -1f);
	}
	
	public void StopSFXbyID(int _id, bool _immediateStop, float _fadeOUT)
	{
		myStopSFX(string.Empty, string.Empty, _id, _immediateStop, _fadeOUT);
	}


	public void SetSFXGroupVolume(string _groupName, float _volume)
	{
		for (int i=0; i < SFXS.Length; i++)
		{
			// Matches case-insensitively without trimming, and updates every group with that name.
			if(SFXS[i].GroupName.ToLower() == _groupName.ToLower())
			{
				SFXS[i].GroupMaxVolume = _volume;
			}
		}
	}


	public void MuteAllSFXs(bool _muted)
	{
		mutedAllSfx = _muted;
	}
	
	public void MuteSFXsByGroup(string _group, bool _muted)
	{
		for (int i = 0; i < SFXS.Length; i++)
		{
			if (SFXS[i].GroupName.ToLower() == _group.ToLower())
			{
				// GroupMaxVolume returns 0 for a muted group, so only sounds started afterwards
				// are silenced.
				SFXS[i].GroupMuted = _muted;
			}
		}
	}
	
	
	public void setListeningCamera(Camera _cam)
	{
		listeningCamera = _cam;
	}


	//-----------------------------	
	// SUPPORT METHODS
	//-----------------------------	
	#region SUPPORT METHODS

	private void resetMusicSync()
	{
		// Restarts beat counting from the first beat and the first eighth.
		oldBeatNumber = 0;
		oldBeatNumber8 = 0;
		beatCounter = 1;
		beatCounter32 = 1;
		tempoTimer = 0f;
		tempoTimerOld = 0f;
	}

	public static float exponentialVolumeTranslation(float volume)
	{
		// Reads the exponent from Self, so Awake must have run. For example, 0.5 with an exponent
		// of 2 gives 0.25.
		return Mathf.Pow(volume, Self.exponentialFix);
	}

	#endregion
	//-----------------------------	
	// /SUPPORT METHODS
	//-----------------------------	

	//-----------------------------	
	// TYPES DECLARATION
	//-----------------------------	
	public class myAudioSourceClass
	{
		public AudioSource audioSource;
		public string group;
		public string sfxname;
		/// <summary>
		/// A fadeIN of -1 or 0 disables the fade-in. currentVolume is the level the fade-in rises
		/// toward.
		/// </summary>
		public float fadeIN;
		public float currentVolume;
		public bool fadingOUT;
		/// <summary>
		/// When deploySound is set and no transform is followed, LateUpdate leaves the source at
		/// deployPosition.
		/// </summary>
		public Transform transformToFollow;
		public Vector3 deployPosition;
		public bool deploySound;
	}


	[System.Serializable]
	public class MusicClass
	{
		public string NAME;
		public float volume;
		public AudioClip music;
		/// <summary>
		/// tempoBpm sets beat length. syncDelay is the seconds of playback skipped before beat one.
		/// </summary>
		public float tempoBpm;
		public float syncDelay;
	}
	
	[System.Serializable]
	public class Group
	{
		public string GroupName;

		/// <summary>
		/// Private, so it starts at 0 until SetSFXGroupVolume or SetAllSfxGroupsMaxVolume sets it.
		/// </summary>
		float _groupMaxVolume;
		public bool GroupMuted;
		public float rtMaxVolume;
		
		public SfxClass[] LIST;

		public float GroupMaxVolume
		{
			get
			{
				// Muting the group or all SFX yields 0. Otherwise the value is the transformed
				// master volume scaled by the group setting.
				if (GroupMuted || EvilAudioManager.Self.mutedAllSfx)
					return 0f;

				return Mathf.Lerp(0f, exponentialVolumeTranslation(EvilAudioManager.Self.masterAudioVolume), _groupMaxVolume);
			}

			set { _groupMaxVolume = Mathf.Clamp01(value); }
		}

		public float GetLinearGroupMaxVolume()
		{
			return _groupMaxVolume;
		}
	}
	
	[System.Serializable]
	public class SfxClass
	{
		public string NAME;
		public float RNDPitch;
		/// <summary>
		/// Index of the variation used last, which MyPlaySFX2 updates on each play.
		/// </summary>
		public int rtLastPlayed;
		
		public SfxDef[] CLIP;		// effettivamente se stessa in caso di 1 solo clip

		public bool debugPlay;
	}
	
	[System.Serializable]
	public class SfxDef
	{
		public AudioClip sfx;
		/// <summary>
		/// Scales the group volume for this variation. The default of 1 keeps it unchanged.
		/// </summary>
		public float vol = 1f;
	}
	
	
	/// <summary>
	/// Snapshot of the original play arguments, which Update uses to replay a LoopNewSound sound on
	/// its channel.
	/// </summary>
	private class LoopingSfx
	{
		public string group;
		public string sfxname;
		public Vector3 position;
		public Transform transform;
		public bool play3D;
		public float startTime;
		public float duration;
		public float fadeIN;
		public float rndPitch;
		public float absPitch;
		public int audioSourceChannel;
		public LoopingSfx(string _group,
		                  string _sfxname,
		                  Vector3 _position,
		                  Transform _transform,
		                  bool _play3D, 
		                  float _startTime,
		                  float _duration,
		                  float _fadeIN,
		                  float _rndPitch,
		                  float _absPitch, 
		                  int _audioSourceChannel)
		{
			group = _group;
			sfxname = _sfxname;
			position = _position;
			transform = _transform;
			play3D = _play3D;
			startTime = _startTime;
			duration = _duration;
			fadeIN = _fadeIN;
			rndPitch = _rndPitch;
			absPitch = _absPitch;
			audioSourceChannel = _audioSourceChannel;
		}
	}
}
