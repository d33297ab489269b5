using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using CodeStage.AntiCheat.ObscuredTypes;
using midafen.braneria.Common;

namespace midafen.braneria.ClimberGame
{

	#if UNITY_EDITOR
	[UnityEditor.CustomEditor(typeof(AudioMixerController))]
	public class AudioMixerControllerEditor : UnityEditor.Editor
	{
	    public override void OnInspectorGUI()
	    {
	        AudioMixerController controller = (AudioMixerController)target;
	    
	        DrawDefaultInspector();
	
	        if (GUILayout.Button("Mute All"))
	        {
	            controller.MasterVolumeMute(AudioMixerController.SMOOTH_IMMEDIATE);
	        }
	        if (GUILayout.Button("Reset Vol All"))
	        {
	            controller.MasterVolumeReset(AudioMixerController.SMOOTH_IMMEDIATE);
	        }
	        if (GUILayout.Button("BGM Off 10"))
	        {
	            controller.snapshotBGMOff10.TransitionTo(.01f);
	        }
	        if (GUILayout.Button("SFX Off 01"))
	        {
	            controller.snapshotSFXOff01.TransitionTo(.01f);
	        }
	        if (GUILayout.Button("All On 11"))
	        {
	            controller.snapshotAllOn11.TransitionTo(.01f);
	        }
	        if (GUILayout.Button("Mute BGM 10 Smooth"))
	        {
	            controller.MusicVolumeMute(AudioMixerController.SMOOTH_SLOW);
	        }
	        if (GUILayout.Button("Mute BGM 10 Fast"))
	        {
	            controller.MusicVolumeMute(AudioMixerController.SMOOTH_MEDIUM);
	        }
	        if (GUILayout.Button("Mute BGM 10 Immediately"))
	        {
	            controller.MusicVolumeMute(AudioMixerController.SMOOTH_IMMEDIATE);
	        }
	        if (GUILayout.Button("Reset BGM 11 Immediately"))
	        {
	            controller.MusicVolumeReset();
	        }
	    }
	}
	#endif

	public class AudioMixerController : SingletonMonoBehaviour<AudioMixerController>
	{
	    public AudioMixer masterMixer = null;
	    public AudioMixerSnapshot snapshotAllOn11 = null;
		public AudioMixerSnapshot snapshotBGMOff10 = null;
		public AudioMixerSnapshot snapshotSFXOff01 = null;
	    public AudioMixerSnapshot snapshotAllOff00 = null;

	    // parameter names
	    private static readonly float _FADE_TIME_SHORT = .4f;
	    private static readonly string _PRAM_NAME_MASTER_VOL = "MasterVolume";
	    private static readonly string _PRAM_NAME_BGM_VOL = "MusicVolume";
	    private static readonly string _PRAM_NAME_SFX_VOL = "SFXVolume";

        public static readonly float SMOOTH_SLOW = .5f;
        public static readonly float SMOOTH_MEDIUM = 2.0f;
        public static readonly float SMOOTH_FAST = 10.0f;
        public static readonly float SMOOTH_IMMEDIATE = 999.0f;

        private float _masterDefaultDb = 0;
        private float _BGMDefaultDb = 0;
        private float _SFXDefaultDb = 0;
        private float _muteDb = -80;
        private float _softDb = -16;

		private int MASK_MUSIC = 0x01;
		private int MASK_SFX = 0x02;
		private int _audioMuteMask = -1;
		private string PREF_NAME_MUTE_MASK = "prefClimberMuteMask";

		protected AudioMixerController()
		{
		}

		private int AudioMuteMask
		{
			get
			{
				if (_audioMuteMask < 0)
				{
					_audioMuteMask = PlayerPrefs.GetInt(PREF_NAME_MUTE_MASK, -1);  
					if (_audioMuteMask < 0)
					{
						_audioMuteMask = MASK_MUSIC | MASK_SFX;
						PlayerPrefs.SetInt(PREF_NAME_MUTE_MASK, _audioMuteMask);
						PlayerPrefs.Save();
					}
				}
				return _audioMuteMask;
			}
		}


	    void Start()
	    {
			DoInStart();
			if (!_initInstanceDone)
			{
				_initInstanceDone = true;
				DoOnceInBeginingOfEachScene();
			}
		} // void Start()

		// develop mode control
		private static bool _initInstanceDone = false;
		private ObscuredInt _qaCount01 = 0;
		private ObscuredInt _qaCount02 = 0;
		void OnLevelWasLoaded()
		{
			DoOnceInBeginingOfEachScene();
		}

		void DoOnceInBeginingOfEachScene()
		{
			ApplyCurrentMuteMask();
			// develop mode control
			_qaCount01 = 0;
			_qaCount02 = 0;
		}



		public bool IsMusicOn()
		{
			return (AudioMuteMask & MASK_MUSIC) != 0;
		} // public bool IsMusicOn()

		public bool IsSFXOn()
		{
			return (AudioMuteMask & MASK_SFX) != 0;
		} // public bool IsSFXOn()

		public void ResetPersistance()
		{
			PlayerPrefs.DeleteKey(PREF_NAME_MUTE_MASK);
		} // public void ResetPersistance()

		public void OnTriggerMusicOnOff(bool isOn)
		{
			if (isOn)
			{
				MusicVolumeSoft(true);
			}
			else
			{
				MusicVolumeMute(SMOOTH_MEDIUM);
			}
			SetMaskHelper(isOn, MASK_MUSIC);
			QAButtonOne();
		} // public void OnTriggerMusicOnOff(bool isOn)

		public void OnTriggerSFXOnOff(bool isOn)
		{
			if (isOn)
			{
				SFXVolumeSoft(true);
			}
			else
			{
				SFXVolumeMute(SMOOTH_MEDIUM);
			}
			SetMaskHelper(isOn, MASK_SFX);
			QAButtonTwo();
		} // public void OnTriggerSFXOnOff(bool isOn)

		private void SetMaskHelper(bool isOn, int inMask)
		{
			bool needSave = false;
			if (((_audioMuteMask & inMask) != 0) != isOn)
			{
				needSave = true;
			}
			if (isOn)
			{
				_audioMuteMask = AudioMuteMask | inMask;
			}
			else
			{
				_audioMuteMask = AudioMuteMask & ~inMask;
			}
			if (needSave)
			{
				PlayerPrefs.SetInt(PREF_NAME_MUTE_MASK, _audioMuteMask);
				PlayerPrefs.Save();
			}
		}

		public void ApplyCurrentMuteMask()
		{
			float transitTime = _FADE_TIME_SHORT;
			if (IsMusicOn())
			{
				if (IsSFXOn())
				{
					snapshotAllOn11.TransitionTo(transitTime);
				}
				else
				{
					snapshotSFXOff01.TransitionTo(transitTime);
				}
			}
			else
			{
				if (IsSFXOn())
				{
					snapshotBGMOff10.TransitionTo(transitTime);
				}
				else
				{
					snapshotAllOff00.TransitionTo(transitTime);
				}
			}
		} // public void ApplyCurrentMuteMask()

		#region
        [Obsolete("Use MusicVolumeMute() and SFXVolumeMute() instead.")]
        public void MasterVolumeMute(float smooth)
        {
            StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_MASTER_VOL, _masterDefaultDb, _muteDb, smooth));
        }

        [Obsolete("Use MusicVolumeReset() and SFXVolumeReset() instead.")]
        public void MasterVolumeReset(float smooth)
        {
            float currentData;
            masterMixer.GetFloat(_PRAM_NAME_MASTER_VOL, out currentData);
            StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_MASTER_VOL, currentData, _masterDefaultDb, smooth));
        }
        #endregion

        #region // BGMVolume 個別の volume を操作する場合
        public void MusicVolumeMute(float smooth)
        {
            StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_BGM_VOL, _BGMDefaultDb, _muteDb, smooth));
        }
		public void MusicVolumeSoft(bool force)
		{
			float currentData;
			masterMixer.GetFloat(_PRAM_NAME_BGM_VOL, out currentData);
			if (!force && currentData <= _softDb)
				return;
			StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_BGM_VOL, _BGMDefaultDb, _softDb, SMOOTH_FAST));
		}
		public void MusicVolumeReset()
        {
            masterMixer.ClearFloat(_PRAM_NAME_BGM_VOL); // remove override. get back to original
        }
        #endregion

        #region // SFXVolume 個別の volume を操作する場合
        public void SFXVolumeMute(float smooth)
        {
            StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_SFX_VOL, _SFXDefaultDb, _muteDb, smooth));
        }
		public void SFXVolumeSoft(bool force)
		{
			float currentData;
			masterMixer.GetFloat(_PRAM_NAME_SFX_VOL, out currentData);
			if (!force && currentData <= _softDb)
				return;
			StartCoroutine(VolumeLerpHelperCoroutine(masterMixer, _PRAM_NAME_SFX_VOL, _SFXDefaultDb, _softDb, SMOOTH_FAST));
		}
		public void SFXVolumeReset()
        {
            masterMixer.ClearFloat(_PRAM_NAME_SFX_VOL); // remove override. get back to original
        }
        #endregion

        // The newest fade of each parameter; an older one still running stops at its next step.
        readonly Dictionary<string, int> _volumeLerpTurns = new Dictionary<string, int>();

        IEnumerator VolumeLerpHelperCoroutine(AudioMixer mixer, string paramName, float startVol, float targetVol, float smooth)
        {
            int turn = _volumeLerpTurns[paramName] = (_volumeLerpTurns.TryGetValue(paramName, out int last) ? last : 0) + 1;
            mixer.GetFloat(paramName, out startVol);
            float t0 = Time.realtimeSinceStartup, t1 = t0;
            float delta = 0, weight = 0;
            while (weight < 1.0f && _volumeLerpTurns[paramName] == turn)
            {
                t1 = Time.realtimeSinceStartup;
                delta = t1 - t0;
                t0 = t1;
                weight += delta * smooth;
                mixer.SetFloat(paramName, Mathf.Lerp(startVol, targetVol, weight));
                yield return new WaitForEndOfFrame();
            }
        }



		// develop mode control
		private readonly ObscuredInt _qaMagic01 = 5;
		private readonly ObscuredInt _qaMagic02 = 4;
		void QAButtonOne()
		{
			if (_qaCount01 == _qaMagic01)
			{
				_qaCount02++;
			}
			else
			{
				_qaCount01 = 0;
				_qaCount02 = 0;
			}
		}
		void QAButtonTwo()
		{
			if (_qaCount01 == _qaMagic01 && _qaCount02 == _qaMagic02)
			{
				SRDebug.Instance.IsTriggerEnabled = true;
				_qaCount01 = 0;
				_qaCount02 = 0;
			}
			else
			{
				_qaCount01++;
				_qaCount02 = 0;
				SRDebug.Instance.IsTriggerEnabled = false;
			}
		}

	}
	

}
