// Stand-in for the Unity engine: ParticleSystem, a component that keeps the particles it is given; nothing is drawn.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// One particle's state.
		public struct Particle
		{
			private Vector3 m_vPosition;
			private float m_fRotation;
			private float m_fSize;
			private float m_fLifetime;
			private Color32 m_color;

			public Vector3 position
			{
				get { return m_vPosition; }
				set { m_vPosition = value; }
			}

			// Degrees.
			public float rotation
			{
				get { return m_fRotation; }
				set { m_fRotation = value; }
			}

			public float size
			{
				get { return m_fSize; }
				set { m_fSize = value; }
			}

			// Seconds left to live.
			public float lifetime
			{
				get { return m_fLifetime; }
				set { m_fLifetime = value; }
			}

			public Color32 color
			{
				get { return m_color; }
				set { m_color = value; }
			}
		}

		private Particle[] m_aParticles = new Particle[0];

		// The number of live particles.
		public int particleCount
		{
			get { return m_aParticles.Length; }
		}

		// Replaces the live particles by the first size entries of particles.
		public void SetParticles(Particle[] particles, int size)
		{
			size = Math.Max(0, Math.Min(size, particles.Length));
			m_aParticles = new Particle[size];
			Array.Copy(particles, m_aParticles, size);
		}
	}
}
