/*
 * Applies one uniform scale to a particle effect and to its parent transform.
 */
using UnityEngine;

public class FlaskBVFX : MonoBehaviour
{
    public Transform trans_parent;
    public ParticleSystem ps;

    public void SetScale(float _s)
    {
        trans_parent.localScale = new Vector3(_s, _s, _s);
        ps.transform.localScale = new Vector3(_s, _s, _s);

        // Only direct children of the particle system are scaled; deeper descendants keep their
        // own scale.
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
