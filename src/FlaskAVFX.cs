/*
 * Places and plays a particle effect for a set time, and scales it uniformly.
 */
using UnityEngine;
using DG.Tweening;

public class FlaskAVFX : MonoBehaviour
{
    public Transform trans_parent;
    public ParticleSystem ps;

    /// <summary>
    /// Each call schedules its own stop through a sequence that is not kept, so a stop still
    /// pending from an earlier call fires anyway and can end a later play early.
    /// </summary>
    public void Play(Vector3 _pos, float _time)
    {
        trans_parent.position = _pos;
        ps.Play();
        
        DOTween.Sequence().AppendInterval(_time).AppendCallback(
            delegate ()
            {
                ps.Stop();
            });
    }

    public void SetScale(float _s)
    {
        trans_parent.localScale = new Vector3(_s, _s, _s);
        ps.transform.localScale = new Vector3(_s, _s, _s);

        // Only direct children are scaled; deeper descendants keep their own scale.
        for (int a = 0; a < ps.transform.childCount; a++)
        {
            ps.transform.GetChild(a).localScale = new Vector3(_s, _s, _s);
        }
    }

    public void addListeners()
    {
    }

    public void removeListeners()
    {
    }

    // Use this for initialization
    void Awake()
    {
    }

    private void Start()
    {
        addListeners();
    }

    private void OnDestroy()
    {
        removeListeners();
    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Debug")]
    void d_debug()
    {

    }
}
