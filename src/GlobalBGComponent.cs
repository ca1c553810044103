/*
 * Keeps the cloud particles' transparency in step with the background panel while it fades in or
 * out. Each live particle's alpha is rewritten from panel.alpha, and its colour channels are left
 * unchanged.
 */
using UnityEngine;

public class GlobalBGComponent : GenericMenuViewComponent
{
	[Space(20)]
	public UIPanel panel;

	public ParticleSystem ps_cloud;
	private ParticleSystem.Particle[] m_particles_cloud;

	private void LateUpdate()
	{
		if (!b_tweening && !b_tweeningReverse )
		{
			return;
		}

		// Code to force cloud alpha to be the same with panel alpha
		if (m_particles_cloud == null || m_particles_cloud.Length < ps_cloud.maxParticles)
			m_particles_cloud = new ParticleSystem.Particle[ps_cloud.maxParticles];

		int pNum = ps_cloud.GetParticles(m_particles_cloud);
		// The 0 to 1 panel alpha is scaled to a byte and truncated, so 0.5 gives 127.
		byte newAlpha = (byte)(panel.alpha * 255);
		for (int i = 0; i < pNum; i++)
			m_particles_cloud[i].startColor = new Color32(m_particles_cloud[i].startColor.r, m_particles_cloud[i].startColor.g, m_particles_cloud[i].startColor.b, newAlpha);
		ps_cloud.SetParticles(m_particles_cloud, pNum);
	}

	#region debug
	[ContextMenu("Debug")]
	void d_debug()
	{
	}
	#endregion
}
