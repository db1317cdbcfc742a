/*
 * Keeps a fixed pool of AudioSource channels, laid out in contiguous blocks per sub-group, and
 * plays BGM and sound effects on them by their row index in SnkpSndData's sound table. Every play
 * request goes through SetChannel. SetChannel asks GetUnusedChannel for a channel, weighing the
 * limit on copies of one sound, priority, guarantee time and the overwrite mode. It then loads the
 * clip, pitch, pan, loop and volume settings and finally writes SoundCode, which is what marks a
 * channel as busy. Update runs once per frame: it restarts buffered requests or frees channels
 * whose source has stopped, enforces loop markers and loop counts, steps fades, and recomputes
 * each source volume from master, parent-group, sub-group and channel volume. _bgmCh names the one
 * channel treated as the current BGM, and StopSource clears that marker and resets the channel.
 * Start must have built the channel list before any play or stop call indexes into it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton component: Awake keeps the first instance in Instance and destroys the GameObject of
/// any later one.
/// </summary>
public class LanritecSndChannel : LanritecSingletonMonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; a second instance finds it non-null and destroys its own
    /// GameObject.
    /// </summary>
    public static LanritecSndChannel Instance;

    /// <summary>
    /// Per-channel state around one AudioSource; a channel counts as free while SoundCode is empty,
    /// and GetUnusedChannel and Update both rely on that test.
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// A deferred play request queued on a busy channel when the overwrite mode is First;
        /// Update plays it on that channel once the channel's source has stopped.
        /// </summary>
        public class ChannelBuff
        {
            public int Index;
            public string SoundCode;
            /// <summary>
            /// Time.realtimeSinceStartup when the request was queued; Update uses the gap to now as
            /// the start offset into the clip.
            /// </summary>
            public float SetTime;
            public LanritecSndGroup.eSubGroup SubGrp;

            public ChannelBuff(int i, string c, float t, LanritecSndGroup.eSubGroup sg)
            {
                Index = i;
                SoundCode = c;
                SetTime = t;
                SubGrp = sg;
            }
        }

        /// <summary>
        /// The channel's own index in _channelInfoList, written by SetChannel and reset to -1 by
        /// Init; GetUnusedChannel uses it to turn a filtered ChannelInfo back into an index.
        /// </summary>
        public int ChannelID;
        /// <summary>
        /// Non after Init; ChangeChannelVolume ignores channels whose sub-group is Non, and Update
        /// uses this value to index SubGroupList.
        /// </summary>
        public LanritecSndGroup.eSubGroup SubGroup;

        /// <summary>
        /// Set only by the string overloads after a successful play; used for logging and Release
        /// when Name is Non.
        /// </summary>
        public string fileName;
        public LanritecSndEnum.eName Name;

        /// <summary> ＳＥの再生開始時刻 </summary>
        public float StartTime;

        /// <summary>
        /// One AudioSource added to this GameObject in Start and reused for the channel's whole
        /// lifetime; only its settings change between sounds.
        /// </summary>
        public readonly AudioSource Source;
        /// <summary>
        /// Current channel volume (0 to 1), moved towards TargetVol by FadeSlope per second in
        /// Update and multiplied into Source.volume.
        /// </summary>
        public float Vol;
        /// <summary>
        /// Volume change per second; 0 makes Update jump straight to TargetVol, a negative value
        /// fades down, and Update resets it to 0 once the target is reached.
        /// </summary>
        public float FadeSlope;
        /// <summary>
        /// When true, a downward fade that ends at exactly 0 makes Update stop the source and free
        /// the channel; false keeps it playing silently.
        /// </summary>
        public bool FadeOutStop;
        public float TargetVol;
        /// <summary>
        /// From the table: 1 plays once with Unity looping off; 0 wraps between the markers
        /// forever; n above 1 wraps n-1 times and stops on the n-th reach of LoopEnd; a negative
        /// value stops at the first LoopEnd.
        /// </summary>
        public int LoopCount;
        /// <summary>
        /// Loop markers in seconds of clip time; SetChannel refuses a looping sound unless LoopEnd
        /// is greater than LoopStart.
        /// </summary>
        public float LoopStart;
        public float LoopEnd;
        /// <summary>
        /// Seconds after StartTime during which GetUnusedChannel will not take this channel for a
        /// sound of equal priority; a negative table value is replaced by the clip length.
        /// </summary>
        public float Guarantee;
        /// <summary>
        /// Compared with the incoming sound's priority in GetUnusedChannel; a channel holding the
        /// lowest value in the sub-group is the one chosen for takeover.
        /// </summary>
        public int Priority;
        /// <summary>
        /// The table Code of the sound on this channel; empty means free. GetUnusedChannel also
        /// compares it to count copies of the same sound.
        /// </summary>
        public string SoundCode;

        /// <summary>
        /// Requests waiting for this channel; Update consumes at most one entry each time the
        /// source stops, and Init does not clear it.
        /// </summary>
        public List<ChannelBuff> BuffList;

        /// <summary>
        /// Calls Init at once, so every new channel starts in the free state; the source must exist
        /// because Init writes to it.
        /// </summary>
        public ChannelInfo(AudioSource source)
        {
            Source = source;
            BuffList = new List<ChannelBuff>();
            Init();
        }

        /// <summary>
        /// Returns the channel to the free state and clears the clip, pan and play position. It
        /// does not stop the source, so StopSource stops it before calling here.
        /// </summary>
        public void Init()
        {
            ChannelID = -1;
            SubGroup = LanritecSndGroup.eSubGroup.Non;
            Name = LanritecSndEnum.eName.Non;
            fileName = string.Empty;
            StartTime = 0f;
            Source.clip = null;
            Source.panStereo = 0f;
            Source.time = 0.0f;
            Vol = 1f;
            FadeSlope = 0f;
            FadeOutStop = true;
            TargetVol = 1f;
            LoopCount = 0;
            LoopStart = 0.0f;
            LoopEnd = 0.0f;
            Guarantee = 0f;
            Priority = 0;
            SoundCode = string.Empty;
        }
    }

    /// <summary>
    /// Used in GetUnusedChannel. Off never takes a busy channel. First queues the request on the
    /// chosen channel's BuffList and returns -1. Last hands back the chosen busy channel so that
    /// SetChannel plays over it.
    /// </summary>
    public enum eOverWrite
    {
        Off,
        First,
        Last,
    }

    /// <summary>
    /// What PlayBGM does when another BGM is current: DontPlay refuses the new one, Stop stops the
    /// old one at once, and Fade fades the old one to 0 while the new one starts.
    /// </summary>
    public enum eSwicthBgm
    {
        DontPlay,
        Fade,
        Stop,
    }
    
	/// <summary>
	/// Inspector value, copied into the static _defaultSlope in Awake; PlayBGM uses it as the
	/// fade-out rate (volume per second) when Fade is requested with a slope of 0.
	/// </summary>
	[SerializeField]
    private float _defaultSlopeValue = 1.0f;
    private static float _defaultSlope;

    /// <summary>
    /// Time.deltaTime cached once per Update and used for every channel's fade step.
    /// </summary>
    private float _deltaTime;
    /// <summary>
    /// Grid on which SetChannel picks random pitches.
    /// </summary>
    private float _pitchStep = LanritecSndGroup.PitchStep;

    /// <summary>
    /// Channel of the current BGM, or -1 when there is none; PlayBGM sets it, StopSource and the
    /// fade-out stop path in Update clear it.
    /// </summary>
    private int _bgmCh = -1;
    private float _masterVol = 1f;
    /// <summary>
    /// How many channels in one sub-group may carry the same SoundCode before GetUnusedChannel
    /// switches to its overload rules.
    /// </summary>
    private const int _maxSoundNum = 5;

    /// <summary>
    /// One entry per channel, in sub-group order, so a sub-group's channels are TopChannelPos up to
    /// TopChannelPos + ChannelNum - 1.
    /// </summary>
    private List<ChannelInfo> _channelInfoList = new List<ChannelInfo>();

    private string _tagLog;




	/// <summary>
	/// The first instance registers itself and seeds the static default slope; any later duplicate
	/// is logged and destroyed, and it does not touch the shared state.
	/// </summary>
	void Awake ()
    {
        if (Instance != null)
        {
            LanritecDebug.LogError("シングルトン二重起動", "?");
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        _defaultSlope = _defaultSlopeValue;

        _tagLog = this.GetType().Name;
    }

    /// <summary>
    /// Builds the channels block by block: for sub-groups with ChannelNum 2 and 3, TopChannelPos
    /// becomes 0 and 2, and the channels are 0–1 and 2–4. Looping is left to SetChannel, and
    /// FinishInitialize runs only after the whole list exists.
    /// </summary>
    void Start ()
    {
        int ch = 0;
        for (int i = 0; i < LanritecSndGroup.SubGroupList.Length; i++)
        {
            LanritecSndGroup.SubGroupList[i].TopChannelPos = ch;
            for (int j = 0; j < LanritecSndGroup.SubGroupList[i].ChannelNum; j++)
            {
                _channelInfoList.Add(new ChannelInfo(gameObject.AddComponent<AudioSource>()));
                _channelInfoList[ch].Source.playOnAwake = false;
                _channelInfoList[ch].Source.loop = false;

                ch++;
            }
        }
        FinishInitialize();
    }

    /// <summary>
    /// Per-frame driver for every busy channel: end-of-play handling, the buffer restart, loop
    /// markers, fade stepping, and finally the volume written to the source.
    /// </summary>
    void Update ()
    {
        _deltaTime = Time.deltaTime;

        for (int i = 0; i < _channelInfoList.Count; i++)
        {
            // Free channels need no work.
            if (_channelInfoList[i].SoundCode == string.Empty)
                continue;

            // A stopped source means the sound ended or has not started yet; the clip's load state
            // decides which.
            if (_channelInfoList[i].Source.isPlaying == false)
            {
                switch (_channelInfoList[i].Source.clip.loadState)
                {
                    case AudioDataLoadState.Loaded:
                        // A request was queued on this channel while it was busy, so it takes the
                        // channel now instead of freeing it.
                        if (_channelInfoList[i].BuffList.Count != 0)
                        {
                            // Delay since the request was queued: queued at 10.0 and handled at
                            // 10.3 gives 0.3, so playback starts 0.3 s in. The comparison below
                            // uses the length of the clip still on the channel.
                            float buffTime = Time.realtimeSinceStartup - _channelInfoList[i].BuffList[0].SetTime;
                            // 再生開始が遅れた場合に、オーバーライド開始からの経過時間分を飛ばして再生
                            if (buffTime < _channelInfoList[i].Source.clip.length)
                            {
                                // Passing i as the target channel skips GetUnusedChannel and loads
                                // the buffered sound onto this channel.
                                if (SetChannel(_channelInfoList[i].BuffList[0].Index, _channelInfoList[i].BuffList[0].SubGrp, i) == -1)
                                {
                                    // バッファから再生できるようにバッファに残しておく。
                                    continue;
                                }
                                _channelInfoList[i].Source.Play();
                                _channelInfoList[i].Source.time = buffTime;
                                // Only the request just played is removed; any later ones wait for
                                // the next stop.
                                _channelInfoList[i].BuffList.RemoveRange(0, 1);
                            }
                            else
                            {
                                // The request is older than the clip's length, so the channel is
                                // freed and every queued request is dropped.
                                StopSource(i);
                                _channelInfoList[i].BuffList.Clear();
                                continue;
                            }
                        }
                        else
                        {
                            // Normal end of a sound with nothing queued: release it and reset the
                            // channel.
                            StopSource(i);
                            continue;
                        }
                        // The restarted sound continues into the loop and fade handling below in
                        // this same frame.
                        break;
                    case AudioDataLoadState.Loading:
                        // Still loading: nothing more is done for this channel this frame.
                        continue;

                    case AudioDataLoadState.Unloaded:
                        LanritecDebug.LogWarning("サウンドループ処理:ロード失敗[" + i + "]", _tagLog);
                        StopSource(i);
                        continue;

                    case AudioDataLoadState.Failed:
                        LanritecDebug.LogErrorContinue("サウンドループ処理:再生準備失敗[" + i + "]", _tagLog);
                        StopSource(i);
                        continue;
                }
            }


            // Source.loop only makes Unity wrap at the clip end; this check enforces the earlier
            // LoopEnd marker. With LoopStart 2, LoopEnd 10 and time 10.05, the new time is 10.05 -
            // 10 + 2 = 2.05, so the overshoot is kept.
            if ((_channelInfoList[i].Source.loop == true) && (_channelInfoList[i].Source.time >= _channelInfoList[i].LoopEnd))
            {
                if (_channelInfoList[i].LoopCount > 1)
                {
                    _channelInfoList[i].Source.time = _channelInfoList[i].Source.time - _channelInfoList[i].LoopEnd + _channelInfoList[i].LoopStart;
                    _channelInfoList[i].LoopCount--;
                }
                else if (_channelInfoList[i].LoopCount == 1)
                {
                    StopSource(i);
                    continue;
                }
                else if (_channelInfoList[i].LoopCount == 0)
                {
                    _channelInfoList[i].Source.time = _channelInfoList[i].Source.time - _channelInfoList[i].LoopEnd + _channelInfoList[i].LoopStart;
                }
                else
                {
                    StopSource(i);
                    continue;
                }
            }

            // With no slope the volume snaps to the target; otherwise it moves by slope times the
            // frame time and is clamped once it passes the target.
            if (_channelInfoList[i].FadeSlope == 0f)
            {
                _channelInfoList[i].Vol = _channelInfoList[i].TargetVol;
            }
            else
            {
                // For example, Vol 1, slope -0.5 and a 0.1 s frame give 0.95, so the fade reaches
                // 0 after 2 s.
                _channelInfoList[i].Vol += _deltaTime * _channelInfoList[i].FadeSlope;
                if (_channelInfoList[i].FadeSlope > 0.0f)
                {
                    if (_channelInfoList[i].Vol >= _channelInfoList[i].TargetVol)
                    {
                        _channelInfoList[i].Vol = _channelInfoList[i].TargetVol;
                        _channelInfoList[i].FadeSlope = 0f;
                    }
                }
                else
                {
                    if (_channelInfoList[i].Vol <= _channelInfoList[i].TargetVol)
                    {
                        _channelInfoList[i].Vol = _channelInfoList[i].TargetVol;
                        _channelInfoList[i].FadeSlope = 0f;

                        // Clamping sets Vol to exactly TargetVol, so this equality holds whenever
                        // a fade aimed at 0 completes.
                        if ((_channelInfoList[i].Vol == 0f) && (_channelInfoList[i].FadeOutStop == true))
                        {
                            // This path stops and clears the channel without StopSource or Init,
                            // so ChannelID, SubGroup, Priority, the loop settings and BuffList
                            // keep their values until the next SetChannel.
                            _channelInfoList[i].Source.Stop();

                            if (_channelInfoList[i].Name != LanritecSndEnum.eName.Non)
                            {
                                LanritecDebug.Log("停止:フェードアウト完了[" + _channelInfoList[i].Name + "]", false, true, _tagLog);

                                // The clip is released only for sub-groups that both load on every
                                // play and release automatically.
                                if (LanritecSndGroup.SubGroupList[(int) _channelInfoList[i].SubGroup].EveryLoadFlag
                                    && LanritecSndGroup.SubGroupList[(int) _channelInfoList[i].SubGroup].AutoReleaseFlag)
                                {
                                    SnkpSndData.Instance.Release(_channelInfoList[i].Name);
                                }
                            }
                            else
                            {
                                LanritecDebug.Log("停止:フェードアウト完了[" + _channelInfoList[i].fileName + "]", false, true, _tagLog);

                                if (LanritecSndGroup.SubGroupList[(int)_channelInfoList[i].SubGroup].EveryLoadFlag
                                    && LanritecSndGroup.SubGroupList[(int)_channelInfoList[i].SubGroup].AutoReleaseFlag)
                                {
                                    SnkpSndData.Instance.Release(_channelInfoList[i].fileName);
                                }
                            }

                            // Clearing SoundCode below frees the channel for GetUnusedChannel, and
                            // the BGM marker is dropped if this was the BGM.
                            _channelInfoList[i].Source.clip = null;
                            if (i == _bgmCh)
                            {
                                _bgmCh = -1;
                            }
                            _channelInfoList[i].Name = LanritecSndEnum.eName.Non;
                            _channelInfoList[i].fileName = string.Empty;
                            _channelInfoList[i].SoundCode = string.Empty;
                            _channelInfoList[i].StartTime = 0f;
                            continue;
                        }
                    }
                }
			}
			// Final volume, rebuilt every frame so group and master changes apply on the next
			// frame: master 0.8, parent 1, group 0.5 and Vol 0.5 give 0.2.
			_channelInfoList[i].Source.volume = _masterVol * LanritecSndGroup.SubGroupList[(int) _channelInfoList[i].SubGroup].GetParentVol()
				* LanritecSndGroup.SubGroupList[(int) _channelInfoList[i].SubGroup].GrpVol * _channelInfoList[i].Vol;
		}
	}

    /// <summary>
    /// Core BGM start by table index. It handles a current BGM according to overlap, gets a channel
    /// from SetChannel, starts it at full table volume, and makes it the current BGM. It returns
    /// the channel or -1.
    /// </summary>
    int PlayBGM(int index, eSwicthBgm overlap, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non, float fadeslope = 0.0f)
    {
        int targerCh;

        if (index < 0)
        {
            LanritecDebug.LogErrorContinue("BGM再生:リソース指定が不正", "?");
            return -1;
        }

        if (_bgmCh != -1)
        {
            // The same sound is already the current BGM, so nothing changes and -1 is returned.
            if (_channelInfoList[_bgmCh].SoundCode == SnkpSndData.Instance.SoundInfoData.param[index].Code)
            {
                LanritecDebug.Log("BGM再生:同じBGM再生中のため再生しない[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + "]", false, true, _tagLog);
                return -1;
            }

            switch (overlap)
            {
                case eSwicthBgm.DontPlay:
                    LanritecDebug.Log("BGM再生:別BGM再生中のため再生しない[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + "]", false, true, _tagLog);
                    return -1;
                case eSwicthBgm.Stop:
                    StopChannel(_bgmCh);
                    LanritecDebug.Log("BGM再生:現在のBGMを停止して再生[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + "]", false, true, _tagLog);
                    break;
                case eSwicthBgm.Fade:
                    // A slope of 0 means the Inspector default; it is negated below because the
                    // old BGM fades down.
                    if (fadeslope == 0.0f)
                    {
                        fadeslope = _defaultSlope;
                    }

                    LanritecDebug.Log("BGM再生:現在のBGMをフェードアウトして再生[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + "]", false, true, _tagLog);
                    // The fade is set while the old channel is still _bgmCh. After _bgmCh moves,
                    // ChangeChannelVolume refuses further changes on a BGM-parent channel that is
                    // already fading down.
                    ChangeChannelVolume(_bgmCh, 0f, -1f * fadeslope);
                    break;

                default:
                    LanritecDebug.LogErrorContinue("PlayBGM:謎のoverlapオプション " + overlap, _tagLog);
                    return -1;
            }
        }

        // The old BGM, stopped or fading, is looked up and started before the new channel is
        // chosen; a fading one still counts as busy here.
        targerCh = SetChannel(index, subGrp);
        if (targerCh == -1)
        {
            return -1;
        }

        // Vol and TargetVol both take the table volume, so the new BGM starts at full level with
        // no fade-in.
        _channelInfoList[targerCh].Vol = SnkpSndData.Instance.SoundInfoData.param[index].Volume;
        _channelInfoList[targerCh].TargetVol = SnkpSndData.Instance.SoundInfoData.param[index].Volume;
        _channelInfoList[targerCh].Source.time = 0.0f;
        // Volume is set before Play so the first audio frame uses the right level before Update
        // recomputes it.
        _channelInfoList[targerCh].Source.volume = _masterVol * LanritecSndGroup.SubGroupList[(int) _channelInfoList[targerCh].SubGroup].GetParentVol()
		 	* LanritecSndGroup.SubGroupList[(int) _channelInfoList[targerCh].SubGroup].GrpVol * _channelInfoList[targerCh].Vol;
        _channelInfoList[targerCh].Source.Play();

        // The new channel becomes the current BGM; a fading old channel is no longer tracked and
        // frees itself when its fade ends.
        _bgmCh = targerCh;

        LanritecDebug.Log("BGM再生: [" + targerCh + "ch:" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + "]", _tagLog);

        return targerCh;
    }

    /// <summary>
    /// ＢＧＭを再生する。
    /// </summary>
    /// <param name="filename">再生するＢＧＭのファイル名(拡張子は付けない)。</param>
    /// <param name="overlap">すでに　ＢＧＭ再生中だった場合の動作の指定。</param>
    /// <param name="subGrp">このオーディオが属するサブグループ名。</param>
    /// <param name="fadeslope">上記で、フェードアウトを指定した場合の、その時の傾き。</param>
    /// <returns>同時発声のチャンネル番号</returns>
    public int PlayBGM(string filename, eSwicthBgm overlap, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non, float fadeslope = 0.0f)
    {
        // The filename is turned into a table row; a negative result is logged and rejected inside
        // PlayBGM(int). fileName is written afterwards because SetChannel clears it.
        int targerCh = PlayBGM(SnkpSndData.Instance.GetSndInfoIndex(filename), overlap, subGrp, fadeslope);

        if (targerCh >= 0)
        {
            _channelInfoList[targerCh].fileName = filename;
        }

        return targerCh;
    }

    /// <summary>
    /// ＢＧＭを再生する。
    /// </summary>
    /// <param name="sndName">再生するＢＧＭのeNameの値。</param>
    /// <param name="overlap">すでに　ＢＧＭ再生中だった場合の動作の指定。</param>
    /// <param name="subGrp">このオーディオが属するサブグループ名。</param>
    /// <param name="fadeslope">上記で、フェードアウトを指定した場合の、その時の傾き。</param>
    /// <returns>同時発声のチャンネル番号</returns>
    public int PlayBGM(LanritecSndEnum.eName sndName, eSwicthBgm overlap, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non, float fadeslope = 0.0f)
    {
        // The enum value is used directly as the table row index. Name is written after success
        // because SetChannel resets it to Non.
        int targerCh = PlayBGM((int)sndName, overlap, subGrp, fadeslope);

        if (targerCh >= 0)
        {
            _channelInfoList[targerCh].Name = sndName;
        }

        return targerCh;
    }

    /// <summary>
    /// Unlike PlayBGM there is no same-sound check and no _bgmCh update; how many copies may play
    /// is settled in GetUnusedChannel. Returns the channel or -1.
    /// </summary>
    int PlaySE(int index, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non)
    {
        if (index < 0)
        {
            LanritecDebug.LogErrorContinue("SE再生:リソース指定が不正", "?");
            return -1;
        }

        int targerCh = SetChannel(index, subGrp);
        if (targerCh == -1)
        {
            return -1;
        }

        _channelInfoList[targerCh].Vol = SnkpSndData.Instance.SoundInfoData.param[index].Volume;
        _channelInfoList[targerCh].TargetVol = SnkpSndData.Instance.SoundInfoData.param[index].Volume;
        _channelInfoList[targerCh].Source.volume = _masterVol * LanritecSndGroup.SubGroupList[(int) _channelInfoList[targerCh].SubGroup].GetParentVol()
			* LanritecSndGroup.SubGroupList[(int) _channelInfoList[targerCh].SubGroup].GrpVol * _channelInfoList[targerCh].Vol;
        _channelInfoList[targerCh].Source.Play();

        return targerCh;
    }

    /// <summary>
    /// ＳＥを再生する。
    /// </summary>
    /// <param name="filename">再生するＳＥのファイル名(拡張子は付けない)。</param>
    /// <param name="subGrp">このオーディオが属するサブグループ名。</param>
    /// <returns>同時発声のチャンネル番号</returns>
    public int PlaySE(string filename, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non)
    {
        // Same pattern as the BGM overload: resolve the row, play, then record the filename on
        // success.
        int targerCh = PlaySE(SnkpSndData.Instance.GetSndInfoIndex(filename), subGrp);

        if (targerCh >= 0)
        {
            _channelInfoList[targerCh].fileName = filename;
        }

        return targerCh;
    }

    /// <summary>
    /// ＳＥを再生する。
    /// </summary>
    /// <param name="sndName">再生するＳＥのeNameの値。</param>
    /// <param name="subGrp">このオーディオが属するサブグループ名。</param>
    /// <returns>同時発声のチャンネル番号</returns>
    public int PlaySE(LanritecSndEnum.eName sndName, LanritecSndGroup.eSubGroup subGrp = LanritecSndGroup.eSubGroup.Non)
    {
        // The enum value is the table row; Name is set after SetChannel, which resets it.
        int targerCh = PlaySE((int)sndName, subGrp);

        if (targerCh >= 0)
        {
            _channelInfoList[targerCh].Name = sndName;
        }

        return targerCh;
    }

    /// <summary>
    /// Prepares a channel for table row index. Without targerCh it asks GetUnusedChannel for one;
    /// Update passes its own channel when replaying a buffered request. It stops the source,
    /// applies clip, pitch, pan, priority, guarantee, volume and loop data, and writes SoundCode
    /// last, so a channel only counts as busy once every check has passed.
    /// </summary>
    int SetChannel(int index, LanritecSndGroup.eSubGroup subGrp, int targerCh = -1)
    {
        // Non means use the sub-group given in the sound table.
        if (subGrp == LanritecSndGroup.eSubGroup.Non)
        {
            subGrp = SnkpSndData.Instance.SoundInfoData.param[index].SubGroup;
        }

        if (targerCh == -1)
        {
            targerCh = GetUnusedChannel(index, subGrp);

            if (targerCh == -1)
            {
                return -1;
            }
        }

        // The clip for this row must already be loaded in SnkpSndData.
        if (SnkpSndData.Instance.AudioClipList[index] == null)
        {
            LanritecDebug.LogErrorContinue("音素材が未ロード:" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + " (実機で起きた場合は要確認！)", _tagLog);
            return -1;
        }

        _channelInfoList[targerCh].Source.Stop();
        _channelInfoList[targerCh].Source.loop = false;

        _channelInfoList[targerCh].ChannelID = targerCh;
        _channelInfoList[targerCh].SubGroup = subGrp;
        _channelInfoList[targerCh].Name = LanritecSndEnum.eName.Non;
        _channelInfoList[targerCh].fileName = string.Empty;
        // Real time, not game time, so the playable-time and guarantee checks ignore the time
        // scale.
        _channelInfoList[targerCh].StartTime = Time.realtimeSinceStartup;

        _channelInfoList[targerCh].Source.clip = SnkpSndData.Instance.AudioClipList[index];

        float pitchMin = SnkpSndData.Instance.SoundInfoData.param[index].PitchMin;
        float pitchMax = SnkpSndData.Instance.SoundInfoData.param[index].PitchMax;
        // Any minimum below 0.1 refuses the sound; the two branches differ only in the warning
        // text.
        if (pitchMin < 0.1f)
        {
            // ピッチの最小値が0.1未満の場合は再生しない
            if (pitchMin > 0f)
            {
                LanritecDebug.LogWarning("再生:ピッチの最小値が0.1未満[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + ": min= " + pitchMin + ", max= " + pitchMax + "]", _tagLog);
                return -1;
            }
            LanritecDebug.LogWarning("再生:ピッチの最小値が0以下[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + ": min= " + pitchMin + ", max= " + pitchMax + "]", _tagLog);
            return -1;
        }

        if (pitchMin < pitchMax)
        {
            // Pitches are picked on the _pitchStep grid: with step 0.25, min 0.5 and max 1.5 the
            // indices are 2–6, giving 0.5, 0.75, 1.0, 1.25 or 1.5. Bounds that are off the grid
            // are truncated down to it.
            int minIndex = (int)(pitchMin / _pitchStep);
            int maxIndex = (int)(pitchMax / _pitchStep);

            // Random.Range with int arguments excludes the upper bound, hence maxIndex + 1.
            _channelInfoList[targerCh].Source.pitch = (Random.Range(minIndex, maxIndex + 1)) * _pitchStep;
        }
        else if (pitchMin == pitchMax)
        {
            // Equal bounds give that exact pitch, off the grid.
            _channelInfoList[targerCh].Source.pitch = pitchMin;
        }
        else
        {
            LanritecDebug.LogErrorContinue("再生:ピッチの範囲指定が不正[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + ": min= " + pitchMin + ", max= " + pitchMax + "]", _tagLog);
            return -1;
        }

        _channelInfoList[targerCh].Source.panStereo = SnkpSndData.Instance.SoundInfoData.param[index].Pan;

        _channelInfoList[targerCh].Priority = SnkpSndData.Instance.SoundInfoData.param[index].Priority;
        _channelInfoList[targerCh].Guarantee = SnkpSndData.Instance.SoundInfoData.param[index].Guarantee;
        // A negative table guarantee means the sound is protected for its whole clip length.
        if (_channelInfoList[targerCh].Guarantee < 0.0f)
        {
            // 指定がなければ音の長さを保証期間とする
            _channelInfoList[targerCh].Guarantee = _channelInfoList[targerCh].Source.clip.length;
        }

        // Slope 0 sets TargetVol with no fade and turns FadeOutStop off. This only works because
        // SubGroup was set above, since ChangeChannelVolume skips channels in sub-group Non.
        ChangeChannelVolume(targerCh, SnkpSndData.Instance.SoundInfoData.param[index].Volume, 0);

        _channelInfoList[targerCh].LoopCount = SnkpSndData.Instance.SoundInfoData.param[index].LoopNum;

        // 音の長さにピッタリあったループ区間指定をしていた場合、高速で数回ループしてしまっていたので、マーカーのみBGMループか否かで分けるしか... orz
        if (_channelInfoList[targerCh].LoopCount == 1)
        {
            _channelInfoList[targerCh].Source.loop = false;
        }
        else
        {
            // Any count other than 1 needs the markers, which Update checks against Source.time
            // each frame.
            _channelInfoList[targerCh].Source.loop = true;
            _channelInfoList[targerCh].LoopStart = SnkpSndData.Instance.SoundInfoData.param[index].LoopStartTime;
            _channelInfoList[targerCh].LoopEnd = SnkpSndData.Instance.SoundInfoData.param[index].LoopEndTime;
            if (_channelInfoList[targerCh].LoopEnd <= _channelInfoList[targerCh].LoopStart)
            {
                LanritecDebug.LogErrorContinue("PlayBGM:ループ終了時間がループ開始時間以下 開始:" + _channelInfoList[targerCh].LoopStart + ", 終了:" + _channelInfoList[targerCh].LoopEnd, _tagLog);
                return -1;
            }
        }

        // Writing SoundCode marks the channel busy for Update and GetUnusedChannel.
        _channelInfoList[targerCh].SoundCode = SnkpSndData.Instance.SoundInfoData.param[index].Code;

        return targerCh;
    }

    /// <summary>
    /// Chooses a channel within the sub-group's block, or returns -1. Several checks run in turn:
    /// the playable-time check on copies of the same sound, then the limit of _maxSoundNum copies,
    /// then a free channel, and finally a takeover by priority and guarantee governed by the
    /// overwrite mode.
    /// </summary>
    int GetUnusedChannel(int index, LanritecSndGroup.eSubGroup subGrp)
    {
        if (index < 0)
        {
            LanritecDebug.LogErrorContinue("再生:名前不正", _tagLog);
            return -1;
        }

        if (LanritecSndGroup.CheckRangeSubGroup(subGrp) == false)
        {
            LanritecDebug.LogErrorContinue("再生:サブグループ名が不正[" + SnkpSndData.Instance.SoundInfoData.param[index].SrcName + ":" + subGrp + "]", _tagLog);
            return -1;
        }

        int startCh = LanritecSndGroup.SubGroupList[(int)subGrp].TopChannelPos;
        int endCh = startCh + LanritecSndGroup.SubGroupList[(int)subGrp].ChannelNum;

        int emptyCh = -1;
        // Copies of the same sound are recognised by table Code, not by row index.
        string name = SnkpSndData.Instance.SoundInfoData.param[index].Code;
        int hitCount = 0;
        // Starts at now, so only copies started strictly earlier replace it; it ends up as the
        // oldest copy of this sound and its channel.
        float overLoadStart = Time.realtimeSinceStartup;
        int overLoadCh = -1;
        float playableTime = SnkpSndData.Instance.SoundInfoData.param[index].PlayableTime;
        float priority = SnkpSndData.Instance.SoundInfoData.param[index].Priority;
        // Only busy channels lower this, so it is the lowest priority found in the sub-group.
        int minPriority = 255;

        for (int i = startCh; i < endCh; i++)
        {
            if (_channelInfoList[i].SoundCode != string.Empty)
            {
                if (_channelInfoList[i].SoundCode == name)
                {
                    // プレイアブルタイムのチェック
                    if (playableTime < 0f || Time.realtimeSinceStartup - _channelInfoList[i].StartTime < playableTime)
                    {
                        return -1;
                    }

                    // 現フレームで一番最初に再生されたのはどれか
                    if (overLoadStart > _channelInfoList[i].StartTime)
                    {
                        overLoadStart = _channelInfoList[i].StartTime;
                        overLoadCh = i;
                    }

                    hitCount++;
                }

                // ③
                if (minPriority > _channelInfoList[i].Priority)
                {
                    minPriority = _channelInfoList[i].Priority;
                }
            }
            else if (emptyCh < 0)
            {
                // 空チャンネル
                emptyCh = i;
            }
        }

        // 多重起動上限をオーバーしている場合
        if (hitCount >= _maxSoundNum)
        {
            // ⑤ 現フレームで最初に起動されたチャンネルがGuarantee期間外か
            if ((Time.realtimeSinceStartup - overLoadStart) >= _channelInfoList[overLoadCh].Guarantee)
            {
                switch (SnkpSndData.Instance.SoundInfoData.param[index].OverWrite)
                {
                    case eOverWrite.Off:
                        // 再生しない
                        return -1;
                    case eOverWrite.First:
                        // バッファに登録、再生しない
                        if (_channelInfoList[overLoadCh].BuffList.Count < LanritecSndGroup.SubGroupList[(int)subGrp].ChannelBuffer)
                        {
                            LanritecDebug.Log("チャンネル取得:先着優先、バッファに登録", false, true, _tagLog);
                            ChannelInfo.ChannelBuff b = new ChannelInfo.ChannelBuff(index, name, Time.realtimeSinceStartup, subGrp);
                            _channelInfoList[overLoadCh].BuffList.Add(b);
                        }
                        return -1;
                    case eOverWrite.Last:
                        // 上書き再生する
                        return overLoadCh;
                }
            }
            else
            {
                // Guarantee期間内なら⑤
                return -1;
            }
        }

        // 空いているチャンネルがあった場合は、その番号を返す
        if (emptyCh >= 0)
        {
            return emptyCh;
        }

        // 空きチャンネルがなく、読み込み優先フラグがfalseだった場合は何もしない
        if (SnkpSndData.Instance.SoundInfoData.param[index].OverWrite == eOverWrite.Off)
        {
            return -1;
        }
        // ③ 空きチャンネルは無い場合
        // 空きチャンネルがない場合は、プライオリティを参照し、上書きする

        int targetCh = -1;

        // 最小プライオリティが優先度より低い（値に差がある）場合
        // ④
        if (minPriority < priority)
        {
            // 最小優先度と同じ優先度を持っているチャンネルをリストにする
            List<ChannelInfo> list = _channelInfoList.FindAll(delegate(ChannelInfo ci)
            {
                // FindAll scans every channel, so the SubGroup test keeps the choice inside this
                // sub-group.
                return ci.Priority == minPriority && ci.SubGroup == subGrp;
            });

            // ⑤ Guarantee期間外のチャンネルを見つける
            List<ChannelInfo> guaranteeOutList = list.FindAll(delegate(ChannelInfo ci)
            {
                return (Time.realtimeSinceStartup - ci.StartTime) >= ci.Guarantee;
            });

            // ⑤ Guarantee期間外のチャンネルがある場合は優先削除
            if (guaranteeOutList.Count > 0)
            {
                // 最も前に開始された音を一覧から探す
                guaranteeOutList.Sort(delegate(ChannelInfo a, ChannelInfo b)
                {
                    // Sorting by start time puts the oldest channel first.
                    return (int)Mathf.Sign(a.StartTime - b.StartTime);
                });
                // ChannelID maps the chosen ChannelInfo back to its index.
                targetCh = guaranteeOutList[0].ChannelID;
            }

            // ④ 全てのチャンネルがGuarantee期間+プライオリティが最も低いチャンネル
            else
            {
                // 最も前に開始された音を一覧から探す
                list.Sort(delegate(ChannelInfo a, ChannelInfo b)
                {
                    return (int)Mathf.Sign(a.StartTime - b.StartTime);
                });
                // Every candidate is still inside its guarantee, but the higher-priority request
                // overrides that and takes the oldest one.
                targetCh = list[0].ChannelID;
            }
        }
        // 最小プライオリティのチャンネルに対して、多重起動オーバーしている場合は何もしない
        // ⑤
        else if (minPriority == priority)
        {
            // 最小優先度と同じ優先度を持っているチャンネルをリストにする
            List<ChannelInfo> list = _channelInfoList.FindAll(delegate (ChannelInfo ci)
            {
                return ci.Priority == minPriority && ci.SubGroup == subGrp;
            });

            // ⑤ Guarantee期間外のチャンネルを見つける
            List<ChannelInfo> guaranteeOutList = list.FindAll(delegate (ChannelInfo ci)
            {
                return (Time.realtimeSinceStartup - ci.StartTime) >= ci.Guarantee;
            });

            // ⑤ Guarantee期間外のチャンネルがある場合は優先削除
            if (guaranteeOutList.Count > 0)
            {
                // 最も前に開始された音を一覧から探す
                guaranteeOutList.Sort(delegate (ChannelInfo a, ChannelInfo b)
                {
                    return (int)Mathf.Sign(a.StartTime - b.StartTime);
                });
                targetCh = guaranteeOutList[0].ChannelID;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }

        // 上書きしたい方に対して、上書き設定によって振り分ける
        switch (SnkpSndData.Instance.SoundInfoData.param[index].OverWrite)
        {
            case eOverWrite.First:
                // バッファに登録、再生しない
                if (_channelInfoList[targetCh].BuffList.Count < LanritecSndGroup.SubGroupList[(int)subGrp].ChannelBuffer)
                {
                    ChannelInfo.ChannelBuff b = new ChannelInfo.ChannelBuff(index, name, Time.realtimeSinceStartup, subGrp);
                    _channelInfoList[targetCh].BuffList.Add(b);
                }
                return -1;
            default:
                return targetCh;
        }
    }

    /// <summary>
    /// 全ての音を停止する。
    /// </summary>
    public void StopAll()
    {
        LanritecDebug.Log("サウンド一括停止", _tagLog);

        for (int i = 0; i < _channelInfoList.Count; i++)
        {
            StopSource(i);
        }
    }

    /// <summary>
    /// このメイングループの音を停止する。
    /// </summary>
    /// <param name="mainGroup">音のメイングループ名。
    public void StopMainGroup(LanritecSndGroup.eMainGroup mainGroup)
    {
        if (LanritecSndGroup.CheckRangeMainGroup(mainGroup) == false)
        {
            LanritecDebug.LogErrorContinue("サウンドのメイングループ停止:グループが不正[" + mainGroup + "]", _tagLog);
            return;
        }

        LanritecDebug.Log("サウンドのメイングループ停止[" + mainGroup + "]", _tagLog);

        foreach (LanritecSndGroup.SubGroup subgrp in LanritecSndGroup.SubGroupList)
        {
            if (subgrp.ParentGrp == mainGroup)
            {
                StopSubGroup(subgrp.Name);
            }
        }
    }

    /// <summary>
    /// 現在のＢＧＭを任意の時間でフェードアウトさせて止める。
    /// </summary>
    /// <param name="sec">フェードアウトさせて止めるのにかける時間。</param>
    public void StopCurrentBgm(float sec)
    {
        if (_bgmCh == -1)
        {
            return;
        }

        float vol = _channelInfoList[_bgmCh].Vol;

        Instance.ChangeChannelVolume(Instance.CurrentBgmChannel, 0f, -1f * vol / sec);
    }

    /// <summary>
    /// このサブグループの音を停止する。
    /// </summary>
    /// <param name="subGroup">音のサブグループ名。
    public void StopSubGroup(LanritecSndGroup.eSubGroup subGroup)
    {
        if (LanritecSndGroup.CheckRangeSubGroup(subGroup) == false)
        {
            LanritecDebug.LogErrorContinue("サウンドのサブループ停止:グループが不正[" + subGroup + "]", _tagLog);
            return;
        }

        LanritecDebug.Log("サウンドのサブグループ停止:[" + subGroup + "]", _tagLog);

        int grpStartCh = LanritecSndGroup.SubGroupList[(int)subGroup].TopChannelPos;
        int grpEndCh = grpStartCh + LanritecSndGroup.SubGroupList[(int)subGroup].ChannelNum;
        for (int i = grpStartCh; i < grpEndCh; i++)
        {
            StopSource(i);
        }
    }
    
    /// <summary>
    /// 指定のチャンネルで発声中の音を停止する。
    /// </summary>
    /// <param name="channel">音を停止させたいチャンネルに何番をセットしてきたか。
    public void StopChannel(int channel)
    {
        LanritecDebug.Log("指定チャンネル停止:[" + channel + "ch]", _tagLog);

        StopSource(channel);
    }

    /// <summary>
    /// Frees one channel in a fixed order: clear the BGM marker, stop the source, release the clip
    /// if the sub-group asks for it, then Init. BuffList is left as it is.
    /// </summary>
    void StopSource(int channel)
    {
        if (CheckRangeChannel(channel) == false)
        {
            LanritecDebug.LogErrorContinue("StopSource:チャンネル範囲外[" + channel + "]", _tagLog);
            return;
        }

        ChannelInfo targetSound = _channelInfoList[channel];

        // 空のチャンネルだった場合
        if (targetSound.SoundCode == string.Empty)
        {
            return;
        }

        // BGM登録を抹消
        if (channel == _bgmCh)
        {
			if (targetSound.Name != LanritecSndEnum.eName.Non)
			{
				LanritecDebug.Log("StopSource:BGM_チャンネル指定[" + targetSound.Name + ":" + channel + "ch]", _tagLog);
			}
			else
			{
            	LanritecDebug.Log("StopSource:BGM_チャンネル指定[" + targetSound.fileName + ":" + channel + "ch]", _tagLog);
            }
            _bgmCh = -1;
        }

        // 再生停止
        targetSound.Source.Stop();

        // 初期化
        if (LanritecSndGroup.SubGroupList[(int) _channelInfoList[channel].SubGroup].EveryLoadFlag && LanritecSndGroup.SubGroupList[(int) _channelInfoList[channel].SubGroup].AutoReleaseFlag)
        {
			if (targetSound.Name != LanritecSndEnum.eName.Non)
			{
				// A sound named bgm_002 is stopped here but never passed to Release.
				if (targetSound.Name != LanritecSndEnum.eName.bgm_002)
				{
					SnkpSndData.Instance.Release(targetSound.Name);
				}
			}
			else
			{
				SnkpSndData.Instance.Release(targetSound.fileName);
            }
        }
        // Init clears SoundCode, which makes the channel free again.
        targetSound.Init();
    }

    /// <summary>
    /// 全ての音のマスター音量を変更する。
    /// </summary>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <returns>変更前に設定されていた値(0～1)。</returns>
    public float SetMasterVolume(float vol)
    {
        float currentVol = _masterVol;

        if (CheckRangeVolume(vol) == false)
        {
            LanritecDebug.LogErrorContinue("マスター音量の設定:音量値が0～1の範囲外[" + vol + "]", _tagLog);
            return currentVol;
        }

        _masterVol = vol;
        return currentVol;
    }

    /// <summary>
    /// このメイングループの音のグループ音量を変更する。
    /// </summary>
    /// <param name="mainGrp">音のメイングループ名。</param>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <returns>変更前に設定されていた値(0～1)。</returns>
    public float SetMainGroupVolume(LanritecSndGroup.eMainGroup mainGrp, float vol)
    {
        float currentVol = _masterVol;

        if (LanritecSndGroup.CheckRangeMainGroup(mainGrp) == false)
        {
            LanritecDebug.LogErrorContinue("メイングループ音量の設定:グループが不正[" + mainGrp + "]", _tagLog);
            return currentVol;
        }

        currentVol = LanritecSndGroup.MainGroupVolume[(int)mainGrp];

        if (CheckRangeVolume(vol) == false)
        {
            LanritecDebug.LogErrorContinue("グループ一時音量の設定:音量値が0～1の範囲外[" + vol + "]", _tagLog);
            return currentVol;
        }

        LanritecSndGroup.MainGroupVolume[(int)mainGrp] = vol;
        return currentVol;
    }

    /// <summary>
    /// このサブグループの音のグループ音量を変更する。
    /// </summary>
    /// <param name="subGrp">音のサブグループ名。</param>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <returns>変更前に設定されていた値(0～1)。</returns>
    public float SetSubGroupVolume(LanritecSndGroup.eSubGroup subGrp, float vol)
    {
        float currentVol = _masterVol;

        if (LanritecSndGroup.CheckRangeSubGroup(subGrp) == false)
        {
            LanritecDebug.LogErrorContinue("サブグループ音量の設定:グループが不正[" + subGrp + "]", _tagLog);
            return currentVol;
        }

        currentVol = LanritecSndGroup.SubGroupList[(int) subGrp].GrpVol;

        if (CheckRangeVolume(vol) == false)
        {
            LanritecDebug.LogErrorContinue("サブグループ音量の設定:音量値が0～1の範囲外[" + vol + "]", _tagLog);
            return currentVol;
        }

        LanritecSndGroup.SubGroupList[(int) subGrp].GrpVol = vol;
        return currentVol;
    }

    /// <summary>
    /// このメイングループで現在再生中の音の音量を任意の時間で変更する。
    /// </summary>
    /// <param name="mainGrp">音のメイングループ名。</param>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <param name="slope">変更の時の変化の傾き。</param>
    /// <param name="fadeStop">フェードアウト時に0になっても再生を継続する場合はfalse。</param>
    public void ChangeMainGroupVolume(LanritecSndGroup.eMainGroup mainGrp, float vol, float slope, bool fadeStop = true)
    {
        if (LanritecSndGroup.CheckRangeMainGroup(mainGrp) == false)
        {
            LanritecDebug.LogErrorContinue("メイングループ音量の設定:グループが不正[" + mainGrp + "]", _tagLog);
            return;
        }

        foreach (LanritecSndGroup.SubGroup subgrp in LanritecSndGroup.SubGroupList)
        {
            if (subgrp.ParentGrp == mainGrp)
            {
                ChangeSubGroupVolume(subgrp.Name, vol, slope, fadeStop);
            }
        }
    }

    /// <summary>
    /// このサブグループで現在再生中の音の音量を任意の時間で変更する。
    /// </summary>
    /// <param name="subGroup">音のサブグループ名。</param>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <param name="slope">変更の時の変化の傾き。</param>
    /// <param name="fadeStop">フェードアウト時に0になっても再生を継続する場合はfalse。</param>
    public void ChangeSubGroupVolume(LanritecSndGroup.eSubGroup subGroup, float vol, float slope, bool fadeStop = true)
    {
        if (LanritecSndGroup.CheckRangeSubGroup(subGroup) == false)
        {
            LanritecDebug.LogErrorContinue("サウンドのサブループ停止:グループが不正[" + subGroup + "]", _tagLog);
            return;
        }

        int grpStartCh = LanritecSndGroup.SubGroupList[(int) subGroup].TopChannelPos;
        int grpEndCh = grpStartCh + LanritecSndGroup.SubGroupList[(int) subGroup].ChannelNum;
        for (int i = grpStartCh; i < grpEndCh; i++)
        {
            ChangeChannelVolume(i, vol, slope, fadeStop);
        }
    }

    /// <summary>
    /// 指定のチャンネルで現在再生中の音の音量を任意の時間で変更する。
    /// </summary>
    /// <param name="channel">音を停止させたいチャンネルに何番をセットしてきたか。</param>
    /// <param name="vol">変更後の値(0～1)。</param>
    /// <param name="slope">変更の時の変化の傾き。</param>
    /// <param name="fadeStop">フェードアウト時に0になっても再生を継続する場合はfalse。</param>
    public void ChangeChannelVolume(int channel, float vol, float slope, bool fadeStop = true)
    {
        if (CheckRangeVolume(vol) == false)
        {
            LanritecDebug.LogErrorContinue("チャンネル音量の設定:音量値が0～1の範囲外[" + vol + "]", _tagLog);
            return;
        }

        if (CheckRangeChannel(channel) == false)
        {
            LanritecDebug.LogErrorContinue("チャンネル音量の設定:チャンネル範囲外[" + channel + "]", _tagLog);
            return;
        }

        if (_channelInfoList[channel].SubGroup == LanritecSndGroup.eSubGroup.Non)
        {
            return;
        }

        // BGM以外のＢＧＭを、フェードアウトで音量調整しようとしても受け付けない。
        if (LanritecSndGroup.SubGroupList[(int)_channelInfoList[channel].SubGroup].IsParentBGM()
            && _bgmCh != channel
            && _channelInfoList[channel].FadeSlope < 0f)
        {
            return;
        }

        _channelInfoList[channel].TargetVol = vol;
        _channelInfoList[channel].FadeSlope = slope;
        // FadeOutStop only matters for downward fades; any other slope turns it off.
        if (slope < 0.0f)
        {
            _channelInfoList[channel].FadeOutStop = fadeStop;
        }
        else
        {
            _channelInfoList[channel].FadeOutStop = false;
        }
    }

    /// <summary>
    /// 指定のチャンネルで現在再生中の音のパンを変更する。
    /// </summary>
    /// <param name="channel">音を停止させたいチャンネルに何番をセットしてきたか。</param>
    /// <param name="pan">変更後のパン(-1～1 to 左～右)。</param>
    public void ChangePan(int channel, float pan)
    {
        if (CheckRangeChannel(channel) == false)
        {
            LanritecDebug.LogErrorContinue("パンの変更:チャンネル範囲外[" + channel + "]", _tagLog);
            return;
        }

        _channelInfoList[channel].Source.panStereo = pan;
    }

    /// <summary>
    /// 指定のチャンネルで現在再生中の音のピッチを変更する。
    /// </summary>
    /// <param name="channel">音を停止させたいチャンネルに何番をセットしてきたか。</param>
    /// <param name="pitch">変更後のピッチ</param>
    public void ChangePitch(int channel, float pitch)
    {
        if (CheckRangeChannel(channel) == false)
        {
            LanritecDebug.LogErrorContinue("ピッチの変更:チャンネル範囲外[" + channel + "]", _tagLog);
            return;
        }

        _channelInfoList[channel].Source.pitch = pitch;
    }

    // ユーティリティ
    bool CheckRangeChannel(int channel)
    {
        if ((channel < 0) || (channel >= _channelInfoList.Count))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Inclusive range: both 0 and 1 are accepted.
    /// </summary>
    bool CheckRangeVolume(float vol)
    {
        if ((vol < 0.0f) || (vol > 1.0f))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 現在のＢＧＭのeNameの値を返す。
    /// </summary>
    /// <returns>現在のＢＧＭのeNameの値を返す。ＢＧＭを再生していない場合はNonを返す。</returns>
    public LanritecSndEnum.eName GetCurrentBgm()
    {
        if (_bgmCh == -1)
        {
            return LanritecSndEnum.eName.Non;
        }

        return _channelInfoList[_bgmCh].Name;
    }

    /// <summary>
    /// 現在のＢＧＭのファイルネームを返す。
    /// </summary>
    /// <returns>現在のＢＧＭのファイルネームを返す。ＢＧＭを再生していない場合はstring.Emptyを返す。</returns>
    public string GetCurrentBgmName()
    {
        if (_bgmCh == -1)
        {
            return string.Empty;
        }

        return _channelInfoList[_bgmCh].fileName;
    }

    /// <summary>
    /// 現在のＢＧＭが何チャンネルに積まれてるか
    /// </summary>
    public int CurrentBgmChannel
    {
        get
        {
            return _bgmCh;
        }
    }
}
