/*
 * Keeps a fixed pool of 268 Shot objects that serve both as damaging projectiles and as purely
 * visual effects. Each shot is backed by one sprite in a shared tiled sprite list, which is
 * clipped to the screen. Each Add method claims the first idle slot, resets it with Init and sets
 * its motion, lifetime, size change, tile, animation count, per-frame effect and a burst code;
 * when the pool is full the request is dropped. Tick runs every frame: it moves and ages live
 * shots, hit-tests those whose burst is not -1 against the board's crystals, applies the burst's
 * damage and effects, and returns finished shots to the pool. DrawParticles, hooked to AdHocDraw,
 * copies each live shot's tile, angle, screen position and scale onto its sprite.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	/// <summary>
	/// Scene node owning the shot pool. Particles[0..ActiveParticles-1] are the live shots and the
	/// rest are idle. Add methods append at index ActiveParticles, and Tick removes a shot by
	/// swapping it with the last live entry, so the order of live shots changes over time.
	/// </summary>
	public class ShotManager : Node
	{
		/// <summary>
		/// The pool itself. Its count stays at max_particles after construction, and only the first
		/// ActiveParticles entries are processed or drawn.
		/// </summary>
		public List<Shot> Particles;
		/// <summary>
		/// Number of live shots at the front of Particles, which is also the index of the next slot
		/// an Add method claims.
		/// </summary>
		public int ActiveParticles;
		/// <summary>
		/// Fixed pool capacity. Once this many shots are live, every Add call returns without
		/// spawning anything.
		/// </summary>
		int max_particles { get { return 268; } }
		public VertexData[] VertexDataArray;
		/// <summary>
		/// One sprite list holds every shot's sprite, so all shots share its texture and blend
		/// mode. The per-shot blend field set by some Add methods is not read in this class.
		/// </summary>
		public SpriteList SpriteList;
		/// <summary>
		/// Clips the sprite list to the screen rectangle.
		/// </summary>
		private ScissorNode ScissorNode;

		public ShotManager ()
		{
			Particles = new List<Shot> ();
			// The sheet is cut into 8 columns and 10 rows, giving tiles 0 to 79 as DrawParticles
			// maps them.
			SpriteList = ClassTool.TiledSpriteListFromFile ("/Application/assets/shot.png", 8, 10);

			// Every sprite is created up front and stays a child of the list for the pool's whole
			// life. Idle sprites get a zero-size quad so they draw nothing.
			for (int i = 0; i < max_particles; i++) {
				Particles.Add (new Shot(this));
				Shot x = Particles[i];
				SpriteList.AddChild (x.st);
				x.st.Quad.S = Vector2.Zero;
			}

			ScissorNode = new ScissorNode(0,0,AppMain.rectScreen.Width,AppMain.rectScreen.Height);
			ScissorNode.AddChild (SpriteList);

			SpriteList.BlendMode = BlendMode.Multiplicative;
			AddChild (ScissorNode);

			// Runs Tick for this node on every frame (interval 0).
			Scheduler.Instance.Schedule( this, Tick, 0, false );

			// Sprite state is written in DrawParticles during this node's ad hoc draw, apart from
			// the simulation in Tick.
			AdHocDraw += DrawParticles;
		}

		/// <summary>
		/// Advances every live shot by one frame, then resolves hits and retires finished shots.
		/// Movement and size change are applied once per call and are not scaled by dt; only the
		/// age uses dt. Nothing happens while Board.pauseFlag is set.
		/// </summary>
		public void Tick (float dt) {
			if (Board.pauseFlag) return;

			// This is the pool's load factor, computed once per call. With 134 of 268 shots live
			// it is 0.5, so each shot ages by dt * 1.5 this frame. A full pool makes every shot
			// age twice as fast as dt alone.
			float particle_speed = (float)ActiveParticles / (float)Particles.Count;
			for (int i = 0; i < ActiveParticles; i++) {
				Shot p = Particles[i];
				// Friction multiplies each component after the move. Every Add method here sets it
				// to one, so velocity stays constant unless an effect changes it.
				p.position += p.velocity;
				p.velocity *= p.friction;
				
				p.time += dt;
				p.time += dt * particle_speed;

				// A shrinking shot is retired in the second loop as soon as either size component
				// reaches zero, which can happen before its lifetime ends. For example,
				// AddParticle at scale 1 loses 1/24 per frame and reaches zero after 24 frames.
				p.size += p.size_delta;

				// Per-shot behaviour chosen by the Add method, such as RandomRotation, MiniExp or
				// Smook2; null means plain motion.
				if (p.effect != null) p.effect();

				// A negative alpha forces expiry, but the shot is only removed in the second loop.
				if (p.color.A < 0) p.time = p.lifetime;
			}
			
			// Second pass: hit tests, hit effects and removal. The loop bound is re-read on each
			// iteration, so shots spawned by hit effects during this pass are examined here in the
			// same frame, without having moved or aged.
			for (int i = 0; i < ActiveParticles; i++) {
				Shot p = Particles[i];
				Crystal cry = null;

				// A zero or negative size component ends the shot.
				if (p.size.X <= 0 || p.size.Y <= 0) p.time=p.lifetime;

				// Burst -1 marks shots that never collide. Collision is chosen by burst alone;
				// hitFlag is not read here.
				if( p.burst != -1 ) {
					{
						// Scans every crystal. When several overlap the shot, the last one in the
						// board's order is the one hit.
						foreach( Crystal v in Game.Instance.Board.Crystals ) {
							// A shot with a firer never hits that firer.
							if (v == p.meCrystal) continue;
							
							if (p.meCrystal != null) {
								// It also skips every crystal of the firer's Type, so a side does
								// not hit itself. Shots without a firer can hit any living
								// crystal.
								if (v.Type == p.meCrystal.Type) continue;
							}
							
							Vector2 vec = (v.pos - p.position);
							// Circle overlap test: the distance between centres must be below the
							// shot's hitSize plus the target ship's hitSize, and the target must
							// still have life.
							if( vec.Length() < p.hitSize + v.Ship.hitSize && v.life>0) {
								cry = v;
							}
						}
					}
				}

				// On a hit the shot is expired at once, and the burst code picks the effect, sound
				// and damage. Negative AddLife amounts are damage, and the shot's velocity and
				// firer are passed along.
				if (cry!=null)
				{
					p.time = p.lifetime;
					// A shot spawned through the overloads without a firing unit hits at level 0.
					int level = p.meCrystal != null ? p.meCrystal.Level : 0;

					switch (p.burst){
					case 0:	//赤小爆発
						Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (7, p.position, Vector2.UnitY * 0, ClassTool.Color (255, 155, 55, 128), 5f, 2f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// From here on, damage grows with the firing unit's level through integer
						// division; for example level 30 gives -50 - 15 = -65.
						cry.AddLife(-50-level/2, p.velocity, p.meCrystal);
						break;
					case 1: //エネルギー弾ヒット
						Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (2, p.position, Vector2.UnitY * 0, ClassTool.Color (255, 40, 55, 128), 3f, 1f);
						// Level 30 gives -8 - 4 = -12.
						cry.AddLife(-8-level/7, p.velocity, p.meCrystal);
						break;
					case 2: //新赤爆発
						AddParticleBomEf(p.position, Vector2.UnitY * 0, ClassTool.Color(255, 255, 255, 255),2.5f);
						ClassTool.SoundSystem.Instance.Play("bom35.wav");
						// Level 30 gives -43 - 6 = -49 on the direct target.
						cry.AddLife(-43-level/5, p.velocity, p.meCrystal);
						// Splash of 12 damage to every living crystal within 16 of the impact,
						// with no firer or Type filter. The direct target and nearby allies are
						// hit by it too.
						foreach( Crystal v in Game.Instance.Board.Crystals ) {
							if (v.life>0)
							{
								Vector2 vec = (v.pos - p.position);
								if (vec.Length()<16) v.AddLife(-12, p.velocity, p.meCrystal);
							}
						}
						break;
					case 3: //ミニミサイルヒット
						ClassTool.SoundSystem.Instance.Play("se_kid.wav");
						// Paralysis hit: deals no damage, but marks the target and resets its
						// ship's AttackCount2.
						cry.Para = true;
						cry.Ship.AttackCount2 = 0;
						break;
					case 4:
						Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (7, p.position, Vector2.UnitY * 0, ClassTool.Color (155, 105, 255, 128), 4f, 1f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// Level 30 gives -9 - 3 = -12.
						cry.AddLife(-9-level/10, p.velocity, p.meCrystal);
						break;
					case 5:
						AddParticleFlash(p.position, Vector2.UnitY * 0, ClassTool.Color(200, 200, 200, 255),5f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// Level 30 gives -40 - 7 = -47.
						cry.AddLife(-40-level/4, p.velocity, p.meCrystal);
						break;
					case 6:
						AddParticleFlash(p.position, Vector2.UnitY * 0, ClassTool.Color(200, 200, 250, 255),8f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// Fixed damage that does not scale with level.
						cry.AddLife(-32, p.velocity, p.meCrystal);
						break;
					case 7:	//ミサイルシャワー
						AddParticleStageEf(p.position, Vector2.UnitY * 0, ClassTool.Color(200, 200, 200, 255),6f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// Level 30 gives -80 - 15 = -95.
						cry.AddLife(-80-level/2, p.velocity, p.meCrystal);
						break;
					case 8: //青赤
						Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (7, p.position, Vector2.UnitY * 0, ClassTool.Color (155, 155, 255, 228), 10f, 2f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// Level 30 gives -70 - 7 = -77.
						cry.AddLife(-70-level/4, p.velocity, p.meCrystal);
						break;
					case 9: //エネルギー上位
						Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (2, p.position, Vector2.UnitY * 0, ClassTool.Color (255, 155, 55, 128), 3f, 2f);
						// Level 30 gives -11 - 3 = -14.
						cry.AddLife(-11-level/8, p.velocity, p.meCrystal);
						break;
					case 10: //風車
						AddParticleStageEf(p.position, Vector2.UnitY * 0, ClassTool.Color(200, 200, 200, 255),20f);
						Game.Instance.Board.ShotManager.AddParticleWind(p.position, Vector2.UnitY * 0, ClassTool.Color(255, 255, 255, 255),2.8f);
						ClassTool.SoundSystem.Instance.Play("se_expl.wav");
						// A fixed 4000 damage on the target, then a blast whose radius grows with
						// level.
						cry.AddLife(-4000, p.velocity, p.meCrystal);

						foreach( Crystal v in Game.Instance.Board.Crystals ) {
							if (v.life>0)
							{
								Vector2 vec = (v.pos - p.position);
								// Every living crystal within 128 + level takes 3000 more; at
								// level 20 that radius is 148. The direct target and same-side
								// crystals are included.
								if (vec.Length()<128+level) v.AddLife(-3000, p.velocity, p.meCrystal);
							}
						}
						break;
						}
					}

				// Hides a finished shot's sprite with a zero quad size and Visible false, and
				// resets its scale, so a reused slot stays hidden until DrawParticles sets it
				// again.
				if( p.time >= p.lifetime ) {
					p.st.Quad.S=Vector2.Zero;
					p.st.Visible=false;
					p.st.Scale = Vector2.One;
				}
				// Swap-remove: the last live shot moves into slot i and the finished one goes just
				// past the live range, then i steps back so the moved shot is processed at this
				// index. For example, with 5 live and the shot at i = 1 finished, slot 4 moves to
				// 1, ActiveParticles becomes 4 and slot 1 is checked again.
				if( p.time >= p.lifetime ) {
					Particles[i] = Particles[ActiveParticles-1];
					Particles[ActiveParticles-1] = p;
					ActiveParticles--;
					i--;
				}
			}
		}
		
		/// <summary>
		/// Copies simulation state onto the sprites of live shots only; idle sprites keep the zero
		/// size set when they were retired.
		/// </summary>
		public void DrawParticles()
		{

			for( int i = 0; i < ActiveParticles; i++ ) {
				Shot p = Particles[i];
				
                int tile=p.tile;
				// Animated shots cycle through anm consecutive tiles starting at tile, one step
				// per draw call rather than per Tick. With tile 8 and anm 8 the frames run 8 to 15
				// and then wrap. With anm 1 the tile never changes, because anmNow wraps back to 0
				// after every step.
				if (p.anm>0)
                {
					tile += p.anmNow;
					p.anmNow ++;
					if (p.anmNow>=p.anm)
					{p.anmNow=0;}
                }

                // Maps the tile number to a sheet cell: the column is tile % 8 and the row is
                // counted down from 9. Tile 0 maps to column 0, row 9; tile 59 to column 3, row 9
                // - 7 = 2; tile 79 to column 7, row 0.
                p.st.TileIndex2D =new Vector2i(tile % 8, 9 - tile / 8);
                
				// The stored rotation is offset by a quarter turn before it becomes the sprite
				// angle.
				p.st.Angle = p.rotation-FMath.PI / 2;
				// World position minus the board offset Board.Disp gives the sprite position.
				p.st.Position = p.position - Board.Disp; 
				
				// The size, changed each Tick by size_delta, becomes the sprite scale.
				p.st.Scale = p.size ;
			}
		}
		
		/// <summary>
		/// Spawns count plain particles around position. Each is offset by a random vector scaled
		/// by jitter and moves with velocity plus a random vector times a random float times 10.
		/// Each goes through AddParticle, so spawns stop having any effect once the pool is full.
		/// </summary>
		public void AddParticlesBurst( int count, 
			Vector2 position, 
			Vector2 velocity,
			Vector4 color,
			float jitter=0,
			float scale_multiplier=1) {
			
			for( int i = 0; i < count; i++ ) {
				Vector2 p = position + Game.Instance.Random.NextVector2()*jitter;
				Vector2 v = velocity + Game.Instance.Random.NextVector2()*Game.Instance.Random.NextFloat()*10;
				AddParticle(p, v, color, scale_multiplier);
			}
		}
		
		/// <summary>
		/// Spawns count plain particles, each placed at a random fraction along velocity from
		/// position. Each moves with velocity plus velocity rotated by a random angle. The random
		/// term is offset by spread * 0.5, so the angles are not centred on the base direction.
		/// </summary>
		public void AddParticlesCone( int count, 
			Vector2 position, 
			Vector2 velocity,
			Vector4 color,
			float spread,
			float scale_multiplier=1) {
			
			for( int i = 0; i < count; i++ ) {
				Vector2 p = position + velocity*Game.Instance.Random.NextFloat();
				Vector2 v = velocity + velocity.Rotate(Game.Instance.Random.NextSignedFloat()*spread + spread*0.5f);
				AddParticle(p, v, color, scale_multiplier);
			}
		}

		//ワープエネルギー伸びるやつ
		public void AddParticleWindEf( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier)
		{
			// This capacity check opens each Add method that claims a slot itself. A dropped
			// request gives the caller no signal.
			if( ActiveParticles >= Particles.Count )
				return;
			
			// Claims the first idle slot. Init resets it before the fields are set, and the
			// ActiveParticles++ at the end makes it visible to Tick and DrawParticles.
			Shot p = Particles[ActiveParticles];
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			// Next() % 10 gives a random whole-number starting angle.
			p.rotation = (Game.Instance.Random.Next () % 10);
			p.color = color;
			p.time = 0;
			// No burst is set here or in the other effect methods that leave it out, so whether
			// they take part in the hit test depends on the value Init leaves.
			p.lifetime = 8.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 5);
			p.size = Vector2.One * scale_multiplier;
			// At scale 1 the size reaches zero after 11 frames (1 / 0.09375 is about 10.7), well
			// before the 8.5 lifetime, so the size sets the real duration.
			p.size_delta = new Vector2(-0.09375f);
			p.gravity = 0f;
			p.tile = 60;
			p.effect = p.RandomRotation;
			ActiveParticles++;
		}

		//青赤ビーム爆発
		public void AddParticleBomEf( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			
			Shot p = Particles[ActiveParticles];
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = (Game.Instance.Random.Next () % 10);
			p.color = color;
			p.time = 0;
			// Burst 2 hits spawn this at scale 2.5, which shrinks to zero after about 27 frames.
			p.lifetime = 18.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 5);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.09375f);
			p.gravity = 0f;
			p.tile = 67;
			p.anm = 1;
			p.effect = p.RandomRotation;
			ActiveParticles++;
		}

		//タメ追跡中
		public void AddParticleTame( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			
			Shot p = Particles[ActiveParticles];
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = (Game.Instance.Random.Next () % 10);
			p.color = color;
			p.time = 0;
			p.lifetime = 18.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 5);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.15f);
			p.gravity = 0f;
			p.tile = 63;
			p.anm = 1;
			p.effect = p.RandomRotation;
			ActiveParticles++;
        }
			

		//恒星爆発
		public void AddParticleStageEf( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			
			Shot p = Particles[ActiveParticles];
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = (Game.Instance.Random.Next () % 10);
			p.color = color;
			p.time = 0;
			// Burst 7 hits spawn this at scale 6, which reaches zero in 24 frames at -0.25 per
			// frame. Burst 10 hits use scale 20, which lasts up to 80 frames unless the 3.5
			// lifetime ends it first.
			p.lifetime = 3.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 5);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.25f);
			p.gravity = 0f;
			p.tile = 3;
			p.effect = p.RandomRotation;
			ActiveParticles++;
		}


		public void AddParticle( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			// The heading comes from ClassTool.GetArrow on the velocity.
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
   			
			p.color = color;
			p.time = 0;
			p.lifetime = 1.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 7);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.041666668f);
			p.gravity = 0f;
			p.tile = 8;
			// Cycles through tiles 8 to 15.
			p.anm = 8;
			
			ActiveParticles++;
		}

		public void AddParticleLight( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			
			p.color = color;
			p.time = 0;
			p.lifetime = 1.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 7);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.041666668f);
			p.gravity = 0f;
			// Same settings as AddParticle, but with the fixed tile 17 and no animation.
			p.tile = 17;
			ActiveParticles++;
		}
		

		public void AddParticleWind( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
		p.friction = Vector2.One;
            p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);

			p.color = color;
			p.time = 0;
			p.lifetime = 1.9f;
            p.color_delta = ClassTool.Color(6, 1, 1, 7);
			p.size = Vector2.One * scale_multiplier;
			// Grows by 0.75 per frame instead of shrinking, so its size never ends it.
			p.size_delta = new Vector2(0.75f);
			p.gravity = 0f;
			p.tile = 56;
			ActiveParticles++;
		} //wind

		public void AddParticleMiniExp( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			
			p.color = color;
			p.time = 0;
			p.lifetime = 1.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 7);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.05357143f);
			p.gravity = 0f;
			// Per-frame behaviour comes from the shot's MiniExp effect.
			p.effect=p.MiniExp;
			p.tile = 39;
			ActiveParticles++;
		} 
		
		public void AddParticleBlood( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			// The heading is jittered by ClassTool.Rnd(46.2f) - 20.6f around the velocity
			// direction.
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero)+ClassTool.Rnd(46.2f)-20.6f;
			
			p.color = color;
			p.time = 0;
			p.lifetime = 0.2f;
			p.color_delta = ClassTool.Color(1, 1, 1, 7);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.05357143f);
			p.gravity = 0.25f;
			p.effect=p.Blood;
			p.tile = 63;
			ActiveParticles++;
		} //Blood

		public void AddParticleShot( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			// Overload with no firing unit; its hits count as level 0.
			AddParticleShot(position, velocity, color, scale_multiplier, crystal, null);
		}
		
		/// <summary>
		/// The firer me is stored as meCrystal. The hit test skips it and its Type, and its Level
		/// scales the burst damage. The crystal argument is stored on the shot but not read in this
		/// class.
		/// </summary>
		public void AddParticleShot( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.blend = BlendMode.Additive;
			p.crystal = crystal;
			p.hitFlag = true;
			p.time = 0;
			p.tile = 7;
			p.meCrystal = me;
			p.lifetime = 0.9f;
			p.size = Vector2.One * scale_multiplier;
			// Constant size, so only the 0.9 lifetime or a hit ends this shot.
			p.size_delta = new Vector2(0);
			p.burst = 0;	//赤爆発小
			p.gravity = 0;
			ActiveParticles++;
        }		//main Shot

		public void AddParticleBigShot( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.blend = BlendMode.Additive;
			p.hitFlag = true;
            p.meCrystal = me;
            p.crystal = crystal;
			p.time = 0;
			p.tile = 1;
			p.lifetime = 0.7f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
            // Uses burst 8 with tile 1 and a 0.7 lifetime, shorter than AddParticleShot's.
            p.burst = 8;	//青赤
			p.gravity = 0f;
			ActiveParticles++;
		}

		public void AddParticleGatling( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			// Overload without a firer: it hits at level 0 and has no own-side exclusion, so it
			// can hit any living crystal.
			AddParticleGatling(position, velocity, color, scale_multiplier, crystal, null);
		}
		
		public void AddParticleGatling( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {

			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.blend = BlendMode.Additive;
			p.crystal = crystal;
			p.meCrystal = me;
			p.time = 0;
			p.tile = 31;	//ガトリング
			p.lifetime = 0.3f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			// Burst 4 damage is 9 plus level / 10.
			p.burst = 4;	//小ミサイル
			p.gravity = 0f;
			ActiveParticles++;
		} //main Gatling
		
		public void AddParticleParalysisEf( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.rotation = (Game.Instance.Random.Next () % 10);
			p.color = color;
			p.time = 0;
			p.lifetime = 12.5f;
			p.color_delta = ClassTool.Color(1, 1, 1, 5);
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.09375f);
			p.gravity = 0f;
			p.tile = 24;
			// Cycles through tiles 24, 25 and 26.
			p.anm = 3;
			p.effect = p.RandomRotation;
			ActiveParticles++;
		}

		public void AddParticleParalysis ( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.crystal = crystal;
			p.anm=3;
			p.meCrystal = me;
			
			p.time = 0;
			p.tile = 24;
			p.lifetime = 1f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			// Burst 3 paralyses the target instead of dealing damage.
			p.burst = 3;	//麻痺爆発
			p.effect = p.RandomRotation;
			p.gravity = 0f;
			ActiveParticles++;
        }

		public void AddParticleBom( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal)
		{
			// Overload without a firer: level 0, and no own-side exclusion.
			AddParticleBom (position, velocity, color, scale_multiplier, crystal, null);
		}
		
		public void AddParticleBom( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);

			p.friction = Vector2.One;
			p.color = color;
			p.crystal = crystal;
			
			
			p.time = 0;
			p.tile = 28;
			
			// Here scale_multiplier is the lifetime, not the size; the sprite size is fixed at
			// 0.5.
			p.lifetime = scale_multiplier;
            p.meCrystal = me;
			p.size = Vector2.One * 0.5f;
			p.size_delta = new Vector2(0);
			// On a hit, Tick applies burst 2's direct damage plus its splash to nearby crystals.
			p.burst = 2;	//新小爆発
			p.effect = p.RandomRotation;
			ActiveParticles++;
        }

		public void AddParticleFlick( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.friction = Vector2.One;
			p.color = color;
			p.crystal = null;
			
			p.time = 0;
			p.tile = 58;
			p.hitFlag = false;	//すり抜け

			p.lifetime = 1.2f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.3f);
			// Burst -1 is what keeps this shot out of the hit test.
			p.burst = -1;
			p.effect = p.RandomRotation;
			
			ActiveParticles++;
        }

		public void AddParticleFlash( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
            p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.friction = Vector2.One;
			p.color = color;
			
			p.time = 0;
			p.tile = 16;
			
			p.lifetime = 12f;
			p.size = Vector2.One * scale_multiplier;
			// Size falls 0.3 per frame. At scale 5 (burst 5 hits) it lasts about 17 frames, and at
			// scale 8 (burst 6 hits) about 27, far less than the 12 lifetime.
			p.size_delta = new Vector2(-0.3f);
			p.burst = -1;
			
			ActiveParticles++;
        }

		public void AddParticleMiss( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
            p.meCrystal = me;
			p.color = color;
			p.effect=p.Smook;
			p.crystal = crystal;
			
			p.time = 0;
			p.tile = 4;
			p.anm=2;
			p.hitFlag = true;

			p.lifetime = 4.8f;
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			// Next() % 10 - 5 adds a whole-number offset to the heading.
			p.rotation += (Game.Instance.Random.Next() %10)-5;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.burst = 5;	//ミス爆発
			ActiveParticles++;
		} //miss

		//Torpedo
		public void AddParticleTorpedo( 
			Vector2 position, 
			float rotation,
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			// Velocity is not assigned, so the shot starts with whatever Init leaves; any movement
			// comes from that or from the Smook2 effect.
			p.position = position;
			p.friction = Vector2.One;
			p.color = color;
			p.effect=p.Smook2;
			p.crystal = crystal;
            p.meCrystal = me;
			
			p.time = 0;
			p.tile = 32;
			p.hitFlag = true;
			p.anm = 2;
			p.lifetime = 8.3f;
			p.rotation = rotation;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.burst = 7;	//トルピード大
			ActiveParticles++;
		} //Torpedo

		//核ミサイル
		public void AddParticleKaku( 
			Vector2 position, 
			float rotation,
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			p.position = position;
			p.friction = Vector2.One;
			p.color = color;
			p.effect=p.Smook2;
			p.crystal = crystal;
            p.meCrystal = me;
			
			p.time = 0;
			p.tile = 48;
			p.hitFlag = true;
			p.anm = 2;
			// The longest-lived shot in this class. A hit triggers the burst 10 blast with its
			// level-scaled radius.
			p.lifetime = 58.3f;	
			p.rotation = rotation;	
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.burst = 10;	//核爆発
			ActiveParticles++;
		}

		//photon
		public void AddParticlePhoton(
			Vector2 position, 
			Vector2 velocity,
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me)
		{
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.effect=p.Photon;
			p.crystal = crystal;
			
			p.time = 0;
			p.tile = 18;
			
			p.meCrystal = me;
			p.anm = 2;

			p.lifetime = 0.3f;	
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			// Next() % 10 - 5 adds a whole-number offset to the heading, as in AddParticleMiss.
			p.rotation+=(Game.Instance.Random.Next()%10)-5;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.burst = 6;	//極小爆発
			ActiveParticles++;
		}


		public void AddParticleLaser( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			
			p.color = color;
			p.crystal = crystal;
			
			p.time = 0;
			p.lifetime = 0.19f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.meCrystal = me;
			p.gravity = 0.0001f;
			// Burst 1 damage is 8 plus level / 7.
			p.burst = 1;	//レーザー爆発
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.tile = 59;
			ActiveParticles++;
		} //Laser

		//BaseLaser
		public void AddParticleBaseLaser( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.crystal = crystal;
			
			p.time = 0;
			
			p.lifetime = 0.2f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0);
			p.meCrystal = me;
			p.gravity = 0.0001f;
			// Burst 9 damage is 11 plus level / 8.
			p.burst = 9;	//ベースレーザー
			p.rotation = ClassTool.GetArrow(velocity, Vector2.Zero);
			p.tile = 0;
			ActiveParticles++;
		} //BaseLaser

		public void AddParticleSmook( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(1, 1, 1, 2);
			p.crystal = crystal;
			
			p.time = 0;
			p.blend = BlendMode.Normal;
			p.lifetime = 20f;
			// Starts at half the given scale and shrinks 0.03 per frame, so scale 2 gives size 1,
			// which lasts about 34 frames.
			p.size = Vector2.One * scale_multiplier/2f;
			p.size_delta = new Vector2(-0.03f);
			
			p.rotation = (Game.Instance.Random.Next () % 10);
			
			// Next() % 8 picks one of the eight tiles starting at 72, the sheet's last row.
			p.tile = 72+Game.Instance.Random.Next()%8;
			ActiveParticles++;
		} //Smook

		/// <summary>
		/// r is a fixed angle. With burst 4 and meCrystal set, this shot damages by 9 plus the
		/// firer's level / 10 and skips the firer's side.
		/// </summary>
		public void AddParticleBackfire( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			float r,
			Crystal me) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(1, 1, 1, 2);
            p.meCrystal = me;
			p.crystal = null;
			
			p.time = 0;
			p.blend = BlendMode.Normal;
			p.lifetime = 10f;
			p.size = Vector2.One * scale_multiplier/2f;
			p.size_delta = new Vector2(-0.03f);
			
			p.rotation = r;
			p.tile = 65;
			p.burst = 4;	//小ミサイル
			
			
			ActiveParticles++;
		} //Backfire

		public void AddParticlePhotonEf( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(1, 1, 1, 2);
			p.crystal = crystal;
			
			p.time = 0;
			p.lifetime = 20f;
			p.size = Vector2.One * scale_multiplier/2f;
			// Shrinks only 0.01 per frame, so at scale 2 (size 1) it lasts up to 100 frames,
			// unless the 20 lifetime ends it first.
			p.size_delta = new Vector2(-0.01f);
			
			p.rotation = (Game.Instance.Random.Next () % 10);
			
			p.tile = 19;
			
			ActiveParticles++;
		} //PhotonEf

		public void AddParticleShield( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			p.blend = BlendMode.Normal;
			
			p.color_delta = ClassTool.Color(0, 0, 0, 8);
			
			p.time = 0;
			
			p.lifetime = 0.8f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(0.2f);
			p.gravity = 0.0001f;
			// Burst -1, so this shot is never hit-tested.
			p.burst = -1;
			p.tile = 64;
			
			p.rotation = 0;
			
			ActiveParticles++;
		} //Shield

		public void AddParticleBoost( 
			Vector2 position, 
			float rotation,
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(8, 8, 8, 8);
			p.crystal = null;
			
			p.time = 0;
			
			// The only Add method here that sets hitSize. The others keep Init's value, which the
			// hit test adds to the target's radius.
			p.hitSize = 32;
			p.lifetime = 5.2f;
			p.size = Vector2.One * scale_multiplier;
			// Shrinks 0.6 per frame, so at scale 6 it is gone after 10 frames.
			p.size_delta = new Vector2(-0.6f);
			p.gravity = 0.0001f;
			// Boost uses burst 7, so it hits like a torpedo, but it never sets meCrystal. A hit
			// therefore counts as level 0.
			p.burst = 7;
			p.tile = 44;
			
			p.rotation = rotation;
			
			ActiveParticles++;
		} //Boost

		public void AddParticleCall( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(0, 0, 0, 7);
			
			p.time = 0;
			
			p.lifetime = 10f;
			p.size = Vector2.One * scale_multiplier;
			p.size_delta = new Vector2(-0.5f);
			p.gravity = 0.0001f;
			// Burst -1, so this shot is never hit-tested.
			p.burst = -1;
			p.tile = 6;
			
			p.rotation = 0;
			
			ActiveParticles++;
		} //Call

		public void AddParticleRepair( 
			Vector2 position, 
			Vector2 velocity, 
			Vector4 color,
			float scale_multiplier,
			Crystal crystal) {
			
			if( ActiveParticles >= Particles.Count )
				return;
			Shot p = Particles[ActiveParticles];	//待機中を取ってくる
			p.Init ();
			
			p.position = position;
			p.velocity = velocity;
			p.friction = Vector2.One;
			p.color = color;
			
			p.color_delta = ClassTool.Color(0, 0, 0, 7);
			
			p.time = 0;
			
			p.lifetime = 0.2f;
			p.size = Vector2.One * scale_multiplier;
			// Grows 0.5 per frame during its short 0.2 lifetime and is never hit-tested.
			p.size_delta = new Vector2(0.5f);
			p.gravity = 0.0001f;
			p.burst = -1;
			p.tile = 2;
			
			p.rotation = 0;
			
			ActiveParticles++;
		} //Recover

		/// <summary>
		/// Per-vertex layout of position, texture coordinate and RGBA colour; it is the element
		/// type of VertexDataArray.
		/// </summary>
		public struct VertexData
		{
			public Vector2 position;
			public Vector2 uv;
			public Vector4 color;
		}
	}
}
