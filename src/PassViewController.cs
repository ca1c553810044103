/*
 * Shows items passed between players' boards in survival play. Each pass event picks a start point
 * and an end point from the local tile view or from a ghost tile view. It then takes the next
 * PassView from a round-robin pool, sets its sprite by pass type, and queues a DOTween sequence
 * tagged "pass" that shows the view, plays it and hides it again. When the game leaves the playing
 * state, Reset kills those sequences and hides the whole pool. The subscriptions follow the
 * component's enabled state.
 */
using Ixnonia;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PassViewController : MonoBehaviour
{
    //  Properties

    public GameController m_gc { get { return GameController.Instance; } }

    //  Inspector Variables
    public List<PassView> l_pool;
    /// <summary>
    /// Index of the next pooled view to hand out. It advances modulo the pool size after each pass,
    /// so with 4 views the order runs 0, 1, 2, 3, 0.
    /// </summary>
    public int i_pool_index;

    public Sprite spr_b;
    public Sprite spr_s;

    //  Outer Variables
    private List<Sequence> l_seq = new List<Sequence>();

    //  Public Methods

    public void Reset()
    {
        // Only live sequences tagged "pass" are killed. Kill(false) stops them without running
        // their remaining callbacks, which is why the loop below hides the views directly.
        for (int i = 0; i < l_seq.Count; i++)
        {
            if (l_seq[i] != null && l_seq[i].IsActive() && l_seq[i].id == (object)"pass")
            {
                l_seq[i].Kill(false);
            }
        }
        // The list is emptied as a whole, so entries that had already finished are dropped too.
        l_seq.Clear();

        for (int a = 0; a < l_pool.Count; a++)
        {
            l_pool[a].gameObject.SetActive(false);
        }
    }

    //  Events

    #region Event Handlers

    public void addListeners ()
    {
        // These are static events, so removeListeners must run to stop a disabled controller from
        // being called.
        GC.GC_Survival.OnReceivePass += _OnReceivePassStone;
        GameController.OnStateChange += _OnStateChange;
    }

    public void removeListeners ()
    {
        GC.GC_Survival.OnReceivePass -= _OnReceivePassStone;
        GameController.OnStateChange -= _OnStateChange;
    }

    public void _OnStateChange(GameState _from, GameState _to)
    {
        // Any change that ends in a non-playing state cancels the animations; the _from and _to
        // arguments are not read.
        if (!GameController.Instance.IsPlaying)
        {
            Reset();
        }
    }

    public void _OnReceivePassStone (PassState _pass)
    {
        Vector3 _from = Vector3.zero;
        Vector3 _to = Vector3.zero;
        Vector3 _from_scale = Vector3.one;
        Vector3 _to_scale = Vector3.one;

        // The start point for the local player is the hole's center when the item leaves through
        // the hole, which also plays the hole animation. Otherwise it is the tile at x_from,
        // y_from.
        if (_pass.s_from == m_gc.gc_multiplayer.s_selfID)
        {
            if (_pass.b_hole)
            {
                _from = ViewController.Instance.tileView_self.holeView.trans_center.position;
                ViewController.Instance.tileView_self.holeView.Play();
            }
            else
            {
                _from = ViewController.Instance.tileView_self.trans_tile(_pass.x_from, _pass.y_from).position;
            }
            _from_scale = Vector3.one;
        }
        else
        {
            // A sender with no ghost board ends the handler before any pool slot is taken or any
            // sequence is made.
            if (!ViewController.Instance.d_tileView_ghost.ContainsKey(_pass.s_from)) return;

            if (_pass.b_hole)
            {
                _from = ViewController.Instance.d_tileView_ghost[_pass.s_from].holeView.trans_center.position;
                ViewController.Instance.d_tileView_ghost[_pass.s_from].holeView.Play();
            }
            else
            {
                _from = ViewController.Instance.d_tileView_ghost[_pass.s_from].trans_tile(_pass.x_from, _pass.y_from).position;
            }
            // Items that start on a ghost board begin at 0.38 scale, while items on the local
            // board use 1.
            _from_scale = new Vector3(0.38f, 0.38f, 0.38f);
        }

        // The end point uses the same choice between self and ghost, but it always targets a tile,
        // never the hole.
        if (_pass.s_to == m_gc.gc_multiplayer.s_selfID)
        {
            _to = ViewController.Instance.tileView_self.trans_tile(_pass.x_to, _pass.y_to).position;
            _to_scale = Vector3.one;
        }
        else
        {
            // Returning here still leaves any hole animation started above running.
            if (!ViewController.Instance.d_tileView_ghost.ContainsKey(_pass.s_to)) return;

            _to = ViewController.Instance.d_tileView_ghost[_pass.s_to].trans_tile(_pass.x_to, _pass.y_to).position;
            _to_scale = new Vector3(0.38f, 0.38f, 0.38f);
        }

        int i_index = i_pool_index;
        PassView _view = l_pool[i_index];
        // Remaining flight time is the configured pass duration minus the time already elapsed on
        // the pass, with a floor of 0.1 s. A duration of 1.2 with a timer of 0.4 gives 0.8, and a
        // timer of 1.5 gives 0.1.
        float f_duration = Mathf.Max(0.1f, DebugSettings.Instance.f_surv_pass_duration - _pass.timer);
        i_pool_index = (i_pool_index + 1) % l_pool.Count;
        // Set for the three flask types so that the show callback plays the flask sound.
        bool b_flask = false;

        // A bomb shows its bar only when it is not new; every other listed type hides the bar. A
        // type not listed here keeps the sprite and bar left from the view's previous use.
        if (_pass.type == PassState.Type.Bomb)
        {
            _view.spr_b.sprite2D = ResourceController.Instance.GetBombSprite(ThemeController.Instance.s_theme, _pass.s_bID);
            _view.go_bar.SetActive(!_pass.b_new);
        }
        else if (_pass.type == PassState.Type.Stone)
        {
            _view.spr_b.sprite2D = ResourceController.Instance.GetStoneSprite(ThemeController.Instance.s_theme, _pass.belong);
            _view.go_bar.SetActive(false);
        }
        else if (_pass.type == PassState.Type.Flask_A)
        {
            b_flask = true;
            _view.spr_b.sprite2D = ResourceController.Instance.GetFlaskASprite(_pass.belong);
            _view.go_bar.SetActive(false);
        }
        else if (_pass.type == PassState.Type.Flask_B)
        {
            b_flask = true;
            _view.spr_b.sprite2D = ResourceController.Instance.GetFlaskBSprite(_pass.belong);
            _view.go_bar.SetActive(false);
        }
        else if (_pass.type == PassState.Type.Flask_C)
        {
            b_flask = true;
            _view.spr_b.sprite2D = ResourceController.Instance.GetFlaskCSprite(_pass.belong);
            _view.go_bar.SetActive(false);
        }

        // Resizes the sprite to the native size of the image just assigned.
        _view.spr_b.MakePixelPerfect();

        Sequence _seq = DOTween.Sequence();
        // This id is what lets Reset pick these sequences out of l_seq.
        _seq.SetId("pass");
        l_seq.Add(_seq);

        // An s_bID of -1 takes the plain path. Otherwise a new item waits 0.5 s before it appears.
        if (_pass.s_bID != -1)
        {
            if (_pass.b_new)
            {
                // Both the tween length and the hide time leave out the 0.5 s wait, so the item
                // still arrives when the remaining time ends. For example, an f_duration of 0.8
                // gives a 0.3 s flight, visible from 0.5 s to 0.8 s.
                _seq.AppendInterval(0.5f).AppendCallback(() =>
                {
                    _view.gameObject.SetActive(true);
                    if (b_flask)
                    {
                        AudioSet.playSFX("mp_flask");
                    }
                    _view.Play(DebugSettings.Instance.f_surv_pass_duration - 0.5f - _pass.timer, _from, _to, _from_scale, _to_scale);
                }).AppendInterval(f_duration - 0.5f).AppendCallback(() =>
                {
                    // Hiding the view and removing the sequence at the end keeps l_seq limited to
                    // sequences still running.
                    _view.gameObject.SetActive(false);
                    l_seq.Remove(_seq);
                });
            }
            else
            {
                _seq.AppendCallback(() =>
                {
                    _view.gameObject.SetActive(true);
                    if (b_flask)
                    {
                        AudioSet.playSFX("mp_flask");
                    }
                    _view.Play(DebugSettings.Instance.f_surv_pass_duration - _pass.timer, _from, _to, _from_scale, _to_scale);
                }).AppendInterval(f_duration).AppendCallback(() =>
                    {
                        _view.gameObject.SetActive(false);
                        l_seq.Remove(_seq);
                    });

                // The bar is switched off 0.1 s in, so a bomb that is not new shows its bar only
                // at the very start of its flight.
                _seq.InsertCallback(0.1f, () =>
                {
                    _view.go_bar.SetActive(false);
                });
            }
        }
        else
        {
            // Here the sound plays before the view is activated; the timing otherwise matches the
            // branch for items that are not new.
            _seq.AppendCallback(() =>
            {
                if (b_flask)
                {
                    AudioSet.playSFX("mp_flask");
                }
                
                _view.gameObject.SetActive(true);
                _view.Play(DebugSettings.Instance.f_surv_pass_duration - _pass.timer, _from, _to, _from_scale, _to_scale);
            }).AppendInterval(f_duration).AppendCallback(() =>
            {
                _view.gameObject.SetActive(false);
                l_seq.Remove(_seq);
            });
        }
    }

    #endregion

    //  Miscellaneous

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        addListeners();
    }

    private void OnDisable()
    {
        removeListeners();
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
    }

    [ContextMenu("Debug")]
    private void d_debug()
    {
    }
}
