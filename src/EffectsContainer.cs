/*
 * Pools the game's visual effects, each pool a serializable list of pre-placed objects plus a
 * cursor that steps through them in turn. A new play reuses the next instance rather than creating
 * one. The cursor wraps with modulo Count, so every list a pool plays from needs at least one
 * entry. EffectsController in src/EffectsController.cs calls Coin.Init once, and calls
 * Bloom.Update, Coin.UpdateCleanup and Rocket.Update every frame. Every other pool is
 * fire-and-forget: hiding and resetting happen in DOTween callbacks or in the effect components.
 */
using GC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class EffectsContainer : MonoBehaviour {
    /// <summary>
    /// Plays a tween animation at a world position, then puts the used instance back at its
    /// parent's origin once that animation's duration has passed. The timing runs through a small
    /// table of cleanup slots.
    /// </summary>
    [System.Serializable]
    public class Coin {
        /// <summary>
        /// Five fixed cleanup slots; a slot is free while its timer is 0 or less. If all five are
        /// busy, ScheduleCleanup drops the request, and that play's instance is not moved back.
        /// </summary>
        private List<Cleanup> l_cleanup = new List<Cleanup>
        {
            new Cleanup(),
            new Cleanup(),
            new Cleanup(),
            new Cleanup(),
            new Cleanup()
        };
        /// <summary>
        /// Index of the next l_vfx instance to play; it wraps to 0 after the last one.
        /// </summary>
        public int i_index;
        public List<UITweenerAnimation> l_vfx;
        /// <summary>
        /// _index points into l_vfx. _timer starts at -1, so every slot begins free.
        /// </summary>
        public class Cleanup {
            public int _index;
            public float _timer = -1f;
        }
        /// <summary>
        /// idx is captured before the cursor moves, so the cleanup targets the instance just
        /// played. Example with 3 instances and i_index 2: l_vfx[2] plays and is scheduled, then
        /// i_index becomes (2+1)%3 = 0.
        /// </summary>
        public void Play(Vector3 _pos) {
            var idx = i_index;
            var vfx = l_vfx[idx];
            vfx.transform.position = _pos;
            vfx.gameObject.SetActive(true);
            vfx.Play("Play", true, true);
            ScheduleCleanup(vfx.Duration("Play"), idx);
            i_index = (i_index + 1) % l_vfx.Count;
        }
        /// <summary>
        /// The inner loop never uses j. Each instance's init() runs once per entry of its own
        /// l_animations, and an instance with an empty l_animations is never initialised.
        /// </summary>
        public void Init() {
            for(int i=0; i<l_vfx.Count; ++i) {
                for(int j=0; j<l_vfx[i].l_animations.Count; ++j) {
                    l_vfx[i].init();
                }
            }
        }
        /// <summary>
        /// Counts down only the slots whose timer is positive. When a timer crosses to 0 or below,
        /// that instance's localPosition is zeroed and its slot is free again; the object stays
        /// active. Example: a 0.5 s timer at 0.016 s per frame fires after about 32 frames.
        /// </summary>
        public void UpdateCleanup () {
            for(int i=0; i<l_cleanup.Count; ++i) {
                if(l_cleanup[i]._timer > 0f) {
                    l_cleanup[i]._timer -= Time.deltaTime;
                    if(l_cleanup[i]._timer <= 0f) {
                        l_vfx[l_cleanup[i]._index].transform.localPosition = Vector3.zero;
                    }
                }
            }
        }
        /// <summary>
        /// Takes the first free slot. A duration of 0 or less is stored but still counts as free,
        /// so it never triggers a reset.
        /// </summary>
        public void ScheduleCleanup (float _timer, int _index) {
            for(int i=0; i<l_cleanup.Count; ++i) {
                if(l_cleanup[i]._timer <= 0f) {
                    l_cleanup[i]._timer = _timer;
                    l_cleanup[i]._index = _index;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Keeps interval and timer settings and an AudioSource; Play and Update have empty bodies, so
    /// calling them does nothing.
    /// </summary>
    [System.Serializable]
    public class ScoreSFX {
        public float f_delay_interval = 0.15f;
        public float f_interval = 0.45f;
        public float f_delay_timer = 0f;
        public float f_timer = 0f;
        public AudioSource sfx;
        public void Play() {
            
        }
        public void Update() {
            
        }
    }
    /// <summary>
    /// Drives the bloom image effect from the brightness of the local board's sky colour, tuned by
    /// DebugSettings values.
    /// </summary>
    [System.Serializable]
    public class Bloom {
        public BloomOptimized bloom;
        public float v = 0f;
        /// <summary>
        /// Resolved through the ViewController singleton on every access, so that singleton must
        /// exist before Update runs.
        /// </summary>
        public UIGradientAnimation sky {
            get {
                return ViewController.Instance.tileView_self.sky;
            }
        }
        /// <summary>
        /// The HSV value (0..1) of the sky colour becomes the threshold, clamped to at least
        /// f_bloomThreshold and at most 1. Example: value 0.4 with a minimum of 0.6 gives 0.6.
        /// Bloom turns off when quality is disabled or the threshold is above 0.9, and on when
        /// quality is enabled and it is below 0.9. At exactly 0.9 neither branch runs, so the
        /// previous state holds.
        /// </summary>
        public void Update() {
            // The local v shadows the field; the next line copies it into the field.
            float h, s, v;
            Color.RGBToHSV(sky.currentBlend, out h, out s, out v);
            this.v = v;
            bloom.threshold = Mathf.Clamp(v, DebugSettings.Instance.f_bloomThreshold, 1f);
            bloom.intensity = DebugSettings.Instance.f_bloomIntensity;
            bloom.blurSize = DebugSettings.Instance.f_bloomSize;
            bloom.blurIterations = DebugSettings.Instance.i_bloomIteration;
            if((!PlayerData.Instance.b_quality) || (bloom.threshold > 0.9f)) {
                if(bloom.enabled) {
                    bloom.enabled = false;
                }
            } else if(PlayerData.Instance.b_quality && (bloom.threshold < 0.9f) && (!bloom.enabled)) {
                bloom.enabled = true;
            }
        }
    }
    /// <summary>
    /// Holds one particle system per relative player index rather than a rotating pool, so
    /// _relativeIndex picks the board's own system.
    /// </summary>
    [System.Serializable]
    public class Bomb {
        public List<ParticleSystem> ps_bombs;
        public void Play (int _relativeIndex, Vector3 _pos) {
            ps_bombs[_relativeIndex].transform.position = _pos;
            ps_bombs[_relativeIndex].Play(true);
        }
    }
    [System.Serializable]
    public class StoneMinus {
        public int i_index;
        public List<StoneMinusVFX> l_vfx;
        /// <summary>
        /// The lambda captures _vfx, not i_index, so the callback hides the instance played here
        /// even after the cursor has moved. Resetting "Play" after the tween lets the next reuse
        /// start from the beginning.
        /// </summary>
        public void Play (int _i, Transform _trans) {
            var _vfx = l_vfx[i_index];
            _vfx.transform.position = _trans.position;
            _vfx.gameObject.SetActive(true);
            _vfx.lbl.text = _i.ToString();
            DOTween.Sequence().Append(_vfx.anim.DOPlayTweenAnimation("Play", true, true, false)).AppendCallback(() => {
                _vfx.gameObject.SetActive(false);
                _vfx.anim.Reset("Play", false);
            });
            i_index = (i_index + 1) % l_vfx.Count;
        }
    }
    /// <summary>
    /// Same logic as StoneCombine2 but with its own pool. Each play sets the instance's tran_target
    /// and starts its particle system with children.
    /// </summary>
    [System.Serializable]
    public class StoneCombine {
        public int i_index;
        public List<StoneReduceVFX> l_vfx;
        public void Play (Transform _trans) {
            l_vfx[i_index].tran_target = _trans;
            l_vfx[i_index].ps.Play(true);
            i_index = (i_index + 1) % l_vfx.Count;
        }
    }
    [System.Serializable]
    public class StoneCombine2 {
        public int i_index;
        public List<StoneReduceVFX> l_vfx;
        public void Play (Transform _pos) {
            l_vfx[i_index].tran_target = _pos;
            l_vfx[i_index].ps.Play(true);
            i_index = (i_index + 1) % l_vfx.Count;
        }
    }
    [System.Serializable]
    public class Combine {
        public int i_index;
        public List<UITweenerAnimation> l_vfx;
        /// <summary>
        /// _vfx is captured before the cursor moves, so the callback deactivates this instance once
        /// its tween completes.
        /// </summary>
        public void Play (Transform _target) {
            l_vfx[i_index].gameObject.SetActive(true);
            l_vfx[i_index].transform.position = _target.position;
            var _vfx = l_vfx[i_index];
            DOTween.Sequence().Append(l_vfx[i_index].DOPlayTweenAnimation("Play", true, true, false)).AppendCallback(() => {
                _vfx.gameObject.SetActive(false);
            });
            i_index = (i_index + 1) % l_vfx.Count;
        }
    }
    /// <summary>
    /// Plays one effect on the centre tile from ps_flaskA_self and one on each surrounding position
    /// from ps_flaskA. The two pools advance their cursors separately.
    /// </summary>
    [System.Serializable]
    public class FlaskA {
        public List<FlaskAVFX> ps_flaskA;
        public List<FlaskAVFX> ps_flaskA_self;
        public int i_index = 0;
        public int i_index_self = 0;
        public void Play(int _relativeIndex, Vector3 _pos, float _duration, List<Vector3> _other_pos) {
            // Relative index 0 (the local player's board) plays at full size; every other board
            // plays at 0.38.
            var scale = 1f;
            if(_relativeIndex != 0) {
                scale = 0.38f;
            }
            {
                var ps = ps_flaskA_self[i_index_self];
                i_index_self += 1;
                i_index_self %= ps_flaskA_self.Count;
                ps.SetScale(scale);
                ps.Play(_pos, _duration);
            }
            // Each neighbour advances i_index. For example, 8 neighbours with a pool of 5 reuse
            // instances 0-2 within the same call.
            for(var i=0; i<_other_pos.Count; ++i) {
                var ps = ps_flaskA[i_index];
                i_index += 1;
                i_index %= ps_flaskA.Count;
                ps.SetScale(scale);
                ps.Play(_other_pos[i], _duration);
            }
        }
    }
    [System.Serializable]
    public class FlaskB {
        public int i_index;
        public List<FlaskBVFX> ps_flaskB;
        /// <summary>
        /// Scales by board (1 or 0.38), moves trans_parent to the tile, then plays the particle
        /// system with children.
        /// </summary>
        public void Play (int _relativeIndex, Transform _pos, int _type) {
            if(_relativeIndex == 0) {
                ps_flaskB[i_index].SetScale(1f);
            } else {
                ps_flaskB[i_index].SetScale(0.38f);
            }
            ps_flaskB[i_index].trans_parent.position = _pos.position;
            ps_flaskB[i_index].ps.Play(true);
            i_index = (i_index + 1) % ps_flaskB.Count;
        }
    }
    [System.Serializable]
    public class FlaskC {
        public int i_index;
        public List<FlaskCVFX> ps_flaskC;
        /// <summary>
        /// Same sequence as FlaskB: scale by board, move trans_parent to the tile, play the
        /// particle system.
        /// </summary>
        public void Play (int _relativeIndex, Transform _pos) {
            if(_relativeIndex == 0) {
                ps_flaskC[i_index].SetScale(1f);
            } else {
                ps_flaskC[i_index].SetScale(0.38f);
            }
            ps_flaskC[i_index].trans_parent.position = _pos.position;
            ps_flaskC[i_index].ps.Play(true);
            ps_flaskC[i_index].trans_parent.GetComponentsInChildren<ParticleSystem>();
            i_index = (i_index + 1) % ps_flaskC.Count;
        }
    }
    /// <summary>
    /// Small rockets use one Animator per relative board index 0-3, with the state name built from
    /// a prefix and the direction. Big rockets use a rotating pool, each hidden after 3 s by a
    /// DOTween sequence with an ID. f_timer keeps as_rocket enabled while small rockets fly.
    /// </summary>
    [System.Serializable]
    public class Rocket {
        public List<Animator> rocket_big;
        public List<UI2DSprite> spr_rocket_big;
        public int i_index_big;
        public AudioSource as_rocket;
        public float f_timer = 0f;
        public List<Animator> rocket_small;
        /// <summary>
        /// An _index outside 0-3 plays no animation but still plays the sound and extends the
        /// timer. The timer only grows: at speed 1.333 it becomes at least 9 s, at speed 0.667 at
        /// least 18 s.
        /// </summary>
        public void Play(bool _cw, int _index, float _speed = 1f) {
            if(_index == 0) {
                rocket_small[0].speed = _speed;
                rocket_small[0].Play("rocket_self_" + (_cw?"CW":"CCW"), 0, 0f);
            } else if(_index == 1) {
                rocket_small[1].speed = _speed;
                rocket_small[1].Play("rocket_A_" + (_cw?"CW":"CCW"), 0, 0f);
            } else if(_index == 2) {
                rocket_small[2].speed = _speed;
                rocket_small[2].Play("rocket_B_" + (_cw?"CW":"CCW"), 0, 0f);
            } else if(_index == 3) {
                rocket_small[3].speed = _speed;
                rocket_small[3].Play("rocket_C_" + (_cw?"CW":"CCW"), 0, 0f);
            }
            AudioSet.playSFX("mp_rocket");
            f_timer = Mathf.Max(f_timer, 12f / _speed);
        }
        /// <summary>
        /// _index chooses the sprite; the slot comes from i_index_big. Killing the slot's ID first
        /// cancels any earlier pending hide, so reusing a slot within 3 s does not hide the new
        /// rocket early. _index_off holds the slot for the callback, because i_index_big advances
        /// before the callback runs.
        /// </summary>
        public void PlayBig(int _index, bool _cw, float _speed = 1f) {
            rocket_big[i_index_big].gameObject.SetActive(true);
            spr_rocket_big[i_index_big].sprite2D = ResourceController.Instance.GetRocketSpriteBig(_index);
            rocket_big[i_index_big].speed = _speed;
            rocket_big[i_index_big].Play(_cw?"rocket_big_CW":"rocket_big_CCW", 0, 0f);
            var _index_off = i_index_big;
            DOTween.Kill("rocket_big_" + i_index_big, false);
            DOTween.Sequence().AppendInterval(3f).AppendCallback(() => {
                rocket_big[_index_off].gameObject.SetActive(false);
            }).SetId("rocket_big_" + i_index_big);
            i_index_big = (i_index_big + 1) % rocket_big.Count;
            AudioSet.playSFX("mp_rocketcover");
        }
        /// <summary>
        /// Zeroing f_timer makes the next Update disable the audio. Killing the pending hide
        /// sequences keeps big rockets active while they play their stop state. Null entries are
        /// skipped, and small entries past index 3 get no stop state.
        /// </summary>
        public void Stop () {
            f_timer = 0f;
            for(int i=0; i<rocket_small.Count; i+=1) {
                if(rocket_small[i] == null) {
                    continue;
                }
                var _i = i;
                if(_i == 0) {
                    rocket_small[0].speed = 1f;
                    rocket_small[0].Play("rocket_self_stop", 0, 0f);
                } else if(_i == 1) {
                    rocket_small[1].speed = 1f;
                    rocket_small[1].Play("rocket_A_stop", 0, 0f);
                } else if(_i == 2) {
                    rocket_small[2].speed = 1f;
                    rocket_small[2].Play("rocket_B_stop", 0, 0f);
                } else if(_i == 3) {
                    rocket_small[3].speed = 1f;
                    rocket_small[3].Play("rocket_C_stop", 0, 0f);
                }
            }
            for(int i=0; i<rocket_big.Count; i+=1) {
                if(rocket_big[i] == null) {
                    continue;
                }
                DOTween.Kill("rocket_big_" + i, false);
                rocket_big[i].speed = 1f;
                rocket_big[i].Play("rocket_big_stop", 0, 0f);
            }
        }
        /// <summary>
        /// f_timer keeps falling below zero. Play takes the Max, so a leftover of -5 does not
        /// shorten a new 12 s run.
        /// </summary>
        public void Update() {
            if(as_rocket == null)
                return;
            f_timer -= Time.deltaTime;
            if(f_timer <= 0f) {
                if(as_rocket.enabled) {
                    as_rocket.enabled = false;
                }
            } else {
                if(!as_rocket.enabled) {
                    as_rocket.enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Unity serializes these pool instances, so their lists and settings come from the scene or
    /// prefab.
    /// </summary>
    public Coin coin;
    public ScoreSFX scoreSFX;
    public Bloom bloom;
    public Bomb bomb;
    public StoneMinus stoneMinus;
    public StoneCombine stoneCombine;
    public StoneCombine2 stoneCombine2;
    public Combine combine;
    public FlaskA flaskA;
    public FlaskB flaskB;
    public FlaskC flaskC;
    public Rocket rocket;
    public void addListeners() {

    }
    public void removeListeners() {

    }
    void Awake() {
        
    }
    /// <summary>
    /// addListeners and removeListeners are both empty here, so this pair subscribes to nothing.
    /// </summary>
    void Start() {
        addListeners();
    }
    void OnDestroy() {
        removeListeners();
    }
    void Update() {
    }
    [ContextMenu("Debug")]
    void d_debug () {
    }
}
