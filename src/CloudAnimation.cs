/*
 * Tints every live front cloud particle each frame with the sky's current front cloud tint.
 * ExecuteInEditMode makes this also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CloudAnimation : MonoBehaviour
{
    public UIGradientAnimation sky;
    public ParticleSystem ps_front;
    [Space(20)]
    public Color currentTint, currentTint_front;
    
    private ParticleSystem.Particle[] m_particles_front;
    
    
    public void addListeners() {}
    public void removeListeners() {}
    void Awake() {}
    void Start() { addListeners(); }
    void OnDestroy() { removeListeners(); }
    
    void Update() {
        // The buffer is only reallocated when it is missing or smaller than maxParticles, so most
        // frames reuse it.
        if (m_particles_front == null || m_particles_front.Length < ps_front.maxParticles) m_particles_front = new ParticleSystem.Particle[ps_front.maxParticles];
        currentTint_front = sky.currentCloudTint_front;
        // _i is the number of live particles copied in, so only that many are recoloured and
        // written back.
        int _i = ps_front.GetParticles(m_particles_front);
        for (int i = 0; i < _i; i++) m_particles_front[i].startColor = currentTint_front;
        ps_front.SetParticles(m_particles_front, _i);
    }
    
    [ContextMenu("Debug")]
    void d_debug() {}
}
