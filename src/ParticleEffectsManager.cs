/*
 * Simulates and draws a fixed pool of 300 particles. Live particles occupy the first
 * m_numActiveParticles slots: AddParticle fills the next free slot, and Tick ages and moves
 * particles, then swaps dead ones to the end. DrawParticles runs through the node's AdHocDraw hook
 * with a custom shader and draws one quad batch per texture. Init must run before any Add call,
 * because it creates the random source and textures. Deinit releases GPU resources and unhooks
 * drawing. The effect helpers choose a texture, colour and rotation range, and pick upward (smoke,
 * birds) or downward (kill bursts) motion.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Xml.Linq;
using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
	public class ParticleEffectsManager : Node
	{

		#region Settings

		/// <summary>
		/// Start and end colours are blended linearly over a particle's life when isColourChanger
		/// is set.
		/// </summary>
		private static Vector4 SMOKE_START_COLOUR = new Vector4(0.05f,0f,0.05f,1);
		private static Vector4 SMOKE_END_COLOUR = new Vector4(0.5f,0f,0.5f,1);

		private static Vector4 BIRDS_START_COLOUR = new Vector4(0f,0f,0f,1);
		private static Vector4 BIRDS_END_COLOUR = new Vector4(0.05f,0f,0.05f,1);

		/// <summary>
		/// Pooled, mutable particle; slots are reused, and AddParticle resets only some fields, so
		/// isColourChanger, colours and floorHeight keep earlier values unless the caller sets
		/// them.
		/// </summary>
		public class Particle
		{
			public Vector2 position;
			public float rotation;
			public Vector2 velocity;
			public Vector2 friction;
			public Vector4 color;
			public float time;
			public float lifetime;
			public Vector2 size;
			public float gravity;
			public float floorHeight;

			public TextureInfo texture;

			public bool isColourChanger;
			public Vector4 start_colour;
			public Vector4 end_colour;

			public Particle ()
			{
				
			}
		}

		/// <summary>
		/// Field order matches the Float2, Float2, Float4 vertex format and the shader attribute
		/// bindings 0, 1 and 2.
		/// </summary>
		public struct VertexData {
			public Vector2 position;
			public Vector2 uv;
			public Vector4 color;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Each falling particle bounces at 30 ± 40, i.e. somewhere between -10 and 70.
		/// </summary>
		private const int FLOOR_HEIGHT = 30;
		private const float FLOOR_HEIGHT_DIFF = 80.0f;

		/// <summary>
		/// Also the capacity of the quad buffer, so one batch can hold every particle.
		/// </summary>
		private const uint MAX_PARTICLES = 300;
		private Particle[] m_particles;
		/// <summary>
		/// Slots [0, m_numActiveParticles) are live; slots beyond that are idle particles kept for
		/// reuse.
		/// </summary>
		private int m_numActiveParticles;
		
		private ShaderProgram m_shader;

		private TextureInfo m_killedTexture;
		private TextureInfo m_birdsTexture;
		private TextureInfo m_smokeTexture;
		
		private TextureInfo[] m_textures;
		private ImmediateModeQuads<VertexData> m_immQuads;

		private Random m_random;

		public static ParticleEffectsManager Instance;

		private bool m_initialised;
		#endregion

		#region Public
		
		public ParticleEffectsManager ()
		{
			m_initialised = false;
			
		}

		/// <summary>
		/// Resources are created and the draw hook is attached only on the first call after
		/// construction or Deinit; later calls just empty the pool.
		/// </summary>
		public void Init()
		{
			if (!m_initialised)
			{
				m_particles = new Particle[MAX_PARTICLES];
				for (int i = 0; i < MAX_PARTICLES; ++i)
				{
					m_particles[i] = new Particle();
				}

				m_shader = new ShaderProgram("/Application/shaders/pfx.cgx");
				
				m_killedTexture = new TextureInfo(new Texture2D("/Application/Content/Particles/enemy_killed.png", false));
				m_birdsTexture = new TextureInfo(new Texture2D("/Application/Content/Particles/birds.png", false));
				m_smokeTexture = new TextureInfo(new Texture2D("/Application/Content/Particles/smoke.png", false));
				
				m_textures = new TextureInfo[3] { 
						m_killedTexture,
						m_birdsTexture,
						m_smokeTexture
					};
				
				// Sized for MAX_PARTICLES quads per batch.
				m_immQuads = new ImmediateModeQuads<VertexData>(Director.Instance.GL, MAX_PARTICLES, new VertexFormat[3] { 
						VertexFormat.Float2,
						VertexFormat.Float2,
						VertexFormat.Float4});
				
				
				m_random = new Random();
				  
				AdHocDraw += DrawParticles;
			}
			m_numActiveParticles = 0;
			m_initialised = true;
		}
		
		/// <summary>
		/// Disposes both the Texture2D and its TextureInfo for each texture, then clears the flag
		/// so the next Init rebuilds everything.
		/// </summary>
		public void Deinit()
		{
			m_particles = null;

			if (m_shader != null)
			{
				m_shader.Dispose();
				m_shader = null;
			}
			
			if (m_killedTexture != null)
			{
				m_killedTexture.Texture.Dispose();
				m_killedTexture.Dispose();
				m_killedTexture = null;
			}
			if (m_birdsTexture != null)
			{
				m_birdsTexture.Texture.Dispose();
				m_birdsTexture.Dispose();
				m_birdsTexture = null;
			}
			if (m_smokeTexture != null)
			{
				m_smokeTexture.Texture.Dispose();
				m_smokeTexture.Dispose();
				m_smokeTexture = null;
			}
			
			m_textures = null;
			
			if (m_immQuads != null)
			{
				m_immQuads.Dispose();
				m_immQuads = null;
			}
			
			m_random = null;
			
			// Detaches drawing so DrawParticles stops running once its resources are gone.
			AdHocDraw -= DrawParticles;
			
			m_initialised = false;
		}

		/// <summary>
		/// Movement is applied per call, not scaled by dt, while aging uses dt. Aging speeds up as
		/// the pool fills: with 150 of 300 active, time grows by 1.5·dt, so a 1 s lifetime ends
		/// after about 0.67 s.
		/// </summary>
		public void Tick(float dt)
		{
			//manageParticles
			float filledFraction = m_numActiveParticles/((float)MAX_PARTICLES);

			for (int i = 0; i < m_numActiveParticles; ++i)
			{
				Particle p = m_particles[i];
				
				p.position += p.velocity;
				// Constant leftward drift plus a vertical pull of gravity·0.5: falling particles
				// (gravity 1) lose 0.5 per tick, and rising ones (gravity -0.7) gain 0.35.
				p.velocity += new Vector2(-0.3f, p.gravity * -0.5f);
				p.velocity *=	p.friction;
				p.time += dt;
				p.time += dt*filledFraction;

				
				// Life fraction; it can exceed 1 on the last tick, before the removal pass.
				float t = p.time/p.lifetime;

				if(p.isColourChanger)
				{
					p.color = (1-t) * p.start_colour + t * p.end_colour;
				}
				// Alpha fades linearly to zero over the lifetime, overriding any colour alpha.
				p.color.A = 1-t;
				
				
				// Only falling particles bounce. Vertical speed is reversed and halved, horizontal
				// speed keeps 75%, and an extra step moves the particle back up.
				if(p.gravity > 0 && p.position.Y < p.floorHeight)
				{
					p.velocity.Y *= -0.5f;
					p.velocity.X *= 0.75f;
					p.position += p.velocity;
				}
			}

			//remove dead particles
			for (int i = 0; i < m_numActiveParticles; ++i)
			{
				Particle p = m_particles[i];
				if (p.time >= p.lifetime)
				{
					// Swapping with the last live slot keeps live particles contiguous and keeps
					// every Particle object in the array, but the order of particles changes.
					m_particles[i] = m_particles[m_numActiveParticles - 1];
					m_particles[m_numActiveParticles - 1] = p;

					--m_numActiveParticles; //decrease the total count
					--i; //use the same index again to avoid skipping a particle
				}
			}
			
		}

		/// <summary>
		/// For each texture, scans all live particles and adds quads only for those using it. Each
		/// batch reserves room for every live particle, even when fewer match.
		/// </summary>
		public void DrawParticles()
		{
			if (m_shader != null)
			{
				Director.Instance.GL.ModelMatrix.Push();
				// With an identity model matrix, the uploaded MVP applies only view and
				// projection, so particle positions are used as given.
				Director.Instance.GL.ModelMatrix.SetIdentity();
				
				var mvp = Director.Instance.GL.GetMVP();
				m_shader.SetUniformValue(m_shader.FindUniform("MVP"), ref mvp);
				
				m_shader.SetAttributeBinding(0, "iPosition");
				m_shader.SetAttributeBinding(1, "iUV");
				m_shader.SetAttributeBinding(2, "iColor");
				
				Director.Instance.GL.Context.SetShaderProgram (m_shader);
				
				
				
				foreach(TextureInfo texInfo in m_textures)
				{
					Director.Instance.GL.Context.SetTexture(0, texInfo.Texture);
					
					m_immQuads.ImmBeginQuads((uint) m_numActiveParticles);
					
					for (int i = 0; i < m_numActiveParticles; ++i)
					{
						Particle p = m_particles[i];
						
						if(p.texture == texInfo)
						{
							// Corner offsets are rotated around the origin and then added to
							// position, so each quad pivots on its bottom-left corner.
							Vector2 bottomleft = Vector2.Zero.Rotate(p.rotation);
							Vector2 bottomright = new Vector2(p.size.X, 0).Rotate(p.rotation);
							Vector2 topleft = new Vector2(0, p.size.Y).Rotate(p.rotation);
							Vector2 topright = new Vector2(p.size.X, p.size.Y).Rotate(p.rotation);
							
							// V runs from 1 at the bottom edge to 0 at the top edge, which flips
							// the texture vertically to match texture row order.
							m_immQuads.ImmAddQuad(
								new VertexData {
									position = p.position +bottomleft,
									uv = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math._01,
									color = p.color,
								},
								new VertexData {
									position = p.position +bottomright,
									uv = Vector2.One,
									color = p.color,
								},
								new VertexData {
									position = p.position +topleft,
									uv = Vector2.Zero,
									color = p.color,
								},
								new VertexData {
									position = p.position+topright,
									uv = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math._10,
									color = p.color,
								});
						}
					}
					
					m_immQuads.ImmEndQuads();
					
				}
				
				// Clears the shader, vertex buffer and model matrix so later drawing starts from
				// the earlier state.
				Director.Instance.GL.Context.SetShaderProgram(null);
				Director.Instance.GL.Context.SetVertexBuffer (0, null);
				Director.Instance.GL.ModelMatrix.Pop();
			}
		}
		
		


		/// <summary>
		/// Spawns up to count falling particles at random spots in the bounds, with any rotation
		/// and a fixed colour; any past the pool limit are dropped.
		/// </summary>
		public void AddEnemyKilledEffect(int count, Bounds2 position, Vector4 color)
		{
			for (int i = 0; i < count; ++i)
			{
				Particle p = AddDownwardParticle (m_killedTexture, position, color, 0, 360);
				if(p != null)
				{
					p.isColourChanger = false;
				}
			}
		}
		/// <summary>
		/// Zero bounds and colour, with a 0.01 s lifetime, so the particle is removed on the first
		/// Tick whose dt reaches it.
		/// </summary>
		public void AddSingleEnemyKilledParticle()
		{
			var p = AddDownwardParticle (m_killedTexture, Bounds2.Zero, Vector4.Zero, 0, 360);
			if(p != null)
			{
				p.lifetime = 0.01f;
			}
		}

		public void AddProjectileKilledEffect(int count, Bounds2 position)
		{
			AddEnemyKilledEffect(count, position, SMOKE_END_COLOUR);
		}

		public void AddBirds(int count, Bounds2 position)
		{
			for (int i = 0; i < count; ++i)
			{
				// Birds rise with only a slight tilt of 5–30 degrees.
				Particle p = AddUpwardParticle(m_birdsTexture, position, BIRDS_START_COLOUR, 5, 30);
				if(p != null)
				{
					p.isColourChanger = true;
					p.start_colour = BIRDS_START_COLOUR;
					p.end_colour = BIRDS_END_COLOUR;
				}
			}
		}

		public void AddSmoke(int count, Bounds2 position)
		{
			for (int i = 0; i < count; ++i)
			{
				// Smoke rises with a tilt of 0–70 degrees.
				Particle p = AddUpwardParticle(m_smokeTexture, position, SMOKE_START_COLOUR, 0, 70);
				if(p != null)
				{
					p.isColourChanger = true;
					p.start_colour = SMOKE_START_COLOUR;
					p.end_colour = SMOKE_END_COLOUR;
				}

			}
		}

		public void AddProjectileEscapeEffect(int count, Bounds2 position)
		{
			AddSmoke(count, position);
		}
		#endregion
		
		#region Private

		/// <summary>
		/// Falling particle with a random floor height, used for bouncing.
		/// </summary>
		public Particle AddDownwardParticle(TextureInfo texture, Bounds2 position, Vector4 color, int rotationStart = 0, int rotationEnd = 0)
		{
			Particle p = AddParticle (texture, position, color, rotationStart, rotationEnd);
			if (p != null)
			{
				p.gravity = 1;
				p.floorHeight = FLOOR_HEIGHT + (m_random.NextFloat()*FLOOR_HEIGHT_DIFF - (FLOOR_HEIGHT_DIFF/2));
			}
			return p;
		}
		
		/// <summary>
		/// Rising particle. Negative gravity never meets the bounce check, so floorHeight is left
		/// unchanged.
		/// </summary>
		public Particle AddUpwardParticle(TextureInfo texture, Bounds2 position, Vector4 color, int rotationStart = 0, int rotationEnd = 0)
		{
			Particle p = AddParticle (texture, position, color, rotationStart, rotationEnd);
			if (p != null)
			{
				p.gravity = -0.7f;
			}
			return p;
		}
		
		/// <summary>
		/// Returns null when the pool is full. Rotation maps a random fraction of the degree range
		/// to radians: 0.5 over 0–360 gives 180°, or π. Initial velocity is component-wise random
		/// times (3, 10), so it always starts up and to the right. Size is the texture's pixel size
		/// times the screen scaling.
		/// </summary>
		public Particle AddParticle(TextureInfo texture, Bounds2 position, Vector4 color, int rotationStart = 0, int rotationEnd = 0) {

			if (m_numActiveParticles >= MAX_PARTICLES)
				return null;
			
			var p = m_particles[m_numActiveParticles];
			
			p.position = m_random.NextVectorInBounds(position);
			p.rotation = (((m_random.NextFloat() * (rotationEnd-rotationStart))+rotationStart)/360) * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.TwicePi;
			p.velocity = new Vector2(0.3f, 1) * m_random.NextVector2() * 10;
			p.texture = texture;
			p.friction = Vector2.One;
			p.color = color;
			p.time = 0;
			p.lifetime = 1f;
			p.size.X = p.texture.TextureSizef.X * Game.Instance.ProportionalScreenSizeScaling;
			p.size.Y = p.texture.TextureSizef.Y * Game.Instance.ProportionalScreenSizeScaling;
			
			++m_numActiveParticles;
			
			return p;
		}
		
		#endregion

	}
}
