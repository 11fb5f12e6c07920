/*
 * Shot holds the state of one projectile or particle drawn with a tiled sprite and reused. The
 * constructor loads the sprite hidden, and Init resets every motion and timing field and shows it,
 * so Init is needed before each use. The trail methods use interCount to space out particle spawns
 * through the board's ShotManager. Where a living crystal is set, they turn rotation toward it and
 * then rebuild velocity from rotation.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace PuzzleGameDemo
{
	public class Shot
	{
		public Node node;
		public SpriteTile st;
		public BlendMode blend;
		public Vector2 position, velocity, friction;
		public Vector4 color, color_delta;
		public float time,lifetime;
		public Vector2 size;
		public int hitSize;
		public Vector2 size_delta;
		public float gravity;
		public float rotation;          // 自転
		public int burst;               // 分裂
		public int tile;
		public int anm;
		public bool hitFlag=false;
		public delegateAction effect;
		public int interCount;
		public int anmNow;
		public Crystal crystal;
		public Crystal meCrystal;
		public Sample.SampleSprite sprite;
		
		/// <summary>
		/// The sprite comes from an 8 by 10 tile sheet and starts hidden at half scale. burst is
		/// set to -1 here as well as in Init.
		/// </summary>
		public Shot (Node n)
		{
			st = ClassTool.TiledSpriteFromFile ("/Application/assets/shot.png", 8,10);
			st.BlendMode = BlendMode.Normal;
			st.CenterSprite ();
			st.Visible = false;
			st.Scale = new Vector2(0.5f,0.5f);

			node = n;
			burst = -1;
		}
		
		public void Init ()
		{
			anm=0;
			anmNow = 0;

			st.Visible = true;
			st.Quad.S = new Vector2 (32.0f, 32.0f);

			position = Vector2.Zero;
			velocity = Vector2.Zero;
			friction = Vector2.One;
			blend = BlendMode.Additive;
			color_delta = ClassTool.Color (0, 0, 0, 0);
			crystal=null;
			time = 0.0f;
			lifetime = 1.0f;
			hitSize = 5;
			hitFlag=false;
			size = Vector2.One;
			size_delta = new Vector2 (0.0f);
			gravity = 0.0f;
			burst = -1;
			rotation = 0.0f;
			meCrystal = null;
			tile = 0;
			effect = null;
			interCount=0;
		}

		public void Smook(){
			// Init leaves interCount at 0, so the first call only counts down to -1 and the second
			// call spawns a puff and resets to 5. After that a puff spawns every 6 calls, and
			// every 7 calls in Smook2.
			if(interCount<0){
				Game.Instance.Board.ShotManager.AddParticleSmook(position+
				                                                 Game.Instance.Random.NextVector2()*2f-velocity,
					-velocity/10.0f, ClassTool.Color(192,192,220,155), 0.2f, null);
				interCount=5;
			}
			interCount--;
			// Steering stops once time reaches 4.5 or the target dies, and then the shot flies
			// straight. velocity is rebuilt from rotation on every call, so any earlier velocity
			// is overwritten.
			if(crystal!=null && crystal.life>0 && time<4.5f){
				rotation += ClassTool.Sabun(rotation,ClassTool.GetArrow(position,crystal.pos) ,0.05f);
			}
			velocity = ClassTool.AddArrow (rotation,1.2f);
			//行き過ぎの軌道修正済みのトレイル勿論移動も
		}
		public void Smook2(){
			//普通の煙トレイル
			if(interCount<0){
				Game.Instance.Board.ShotManager.AddParticleSmook(position+
				                                                 Game.Instance.Random.NextVector2()*2f-velocity*2f,
					-velocity, ClassTool.Color(192,192,220,155), 1f, null);
				interCount=6;
			}
			interCount--;
			if(crystal!=null && crystal.life>0){
				rotation += ClassTool.Sabun(rotation,ClassTool.GetArrow(position,crystal.pos) ,0.039f);
			}
			velocity = ClassTool.AddArrow (rotation,0.6f);
			//行き過ぎの軌道修正済みのトレイル勿論移動も
		}
		public void Photon(){
			//ホーミング素粒子
			if(interCount<0){
				Game.Instance.Board.ShotManager.AddParticlePhotonEf(position+
				                                                    Game.Instance.Random.NextVector2()*2f,
					-velocity/10.0f, ClassTool.Color(192,192,220,155), 2, null);
				interCount=5;
			}

			interCount--;
			// Steering starts only after 0.2. Between 0.2 and 0.5 velocity is zero, so the shot
			// turns in place before moving off.
			if(crystal!=null && crystal.life>0 && time>0.2f ){
				rotation += ClassTool.Sabun(rotation,ClassTool.GetArrow(position,crystal.pos) ,0.1f);
			}
			if(time<0.2f || time>0.5f){
				velocity = ClassTool.AddArrow (rotation,2000.0f/1000.0f);
			}else{
				velocity = Vector2.Zero;
			}
			//行き過ぎの軌道修正済みのトレイル勿論移動も
		}
		public void RandomRotation(){
			// When Next returns a non-negative value, this adds a whole number from -5 to 4.
			rotation += Game.Instance.Random.Next()%10-5;
		}

		public void MiniExp(){
			// interCount counts up from 0, so the puff spawns once per Init, on the second call,
			// and only while size.X is positive.
			if( interCount==1 && size.X >0.0f ){
				Game.Instance.Board.ShotManager.AddParticleMiniExp(position+
				                                                   Game.Instance.Random.NextVector2()*size.X*10, -velocity/10.0f, ClassTool.Color(192,192,220,155), size.X);
			}
				interCount++;
		}
		public void Blood(){
			if( interCount==1 && size.X >0.0f ){
				Game.Instance.Board.ShotManager.AddParticleBlood(position, ClassTool.AddArrow( rotation + ClassTool.Rnd(0.4f)-0.2f,(velocity/(1.0f+1.0f/1000.0f)).Length()), ClassTool.Color(192,192,220,155), size.X);
			}
			interCount++;
		}
	}
}
