/*
 * Models one combat unit on the board: a sprite with a life bar whose stats, weapons and animation
 * come from its Ship. RandomizeType spawns it. It copies Ship's stats, sets an 80-tick cooldown
 * and chains the movement handlers for Ship.movePattern into the action delegate. CpuTick runs
 * that chain once the cooldown is over and adds acc to pos. AttackTick fires through Ship.Action,
 * drops stale targets, clamps pos to the view and the ground, and counts the cooldown down.
 * AddLife applies damage; on death it pays the opposite side, spawns effects and calls Hidden,
 * which leaves the unit inert until the next RandomizeType.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Math = global::Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;

namespace PuzzleGameDemo{
	/// <summary>
	/// Fields are public and are read and written by other units directly; ActionTairetu, for
	/// example, copies lockonGear, AttackPos, WpnNo and r from a leader.
	/// </summary>
	public class Crystal:Node{
		public Label LifeLabel;
		public float Trun=0;
		public int life=0;
		public int Level=0;
		public int Type=0;
		public int WpnNo=0;
		public int Attack=0;
		public int SubType;
		public SpriteTile Sprite;
		public SpriteTile LifeBar;
		public SpriteTile LifeBarBack;
		public int FallQueue=0;
		public int ShuffleSteps=0;
		/// <summary>
		/// Current target. AttackTick clears it when the target dies, takes this unit's Type or
		/// leaves range. Most handlers pick a random weapon whenever they set it.
		/// </summary>
		public Crystal lockonGear;
		public Ship Ship;
		public float r=0f;
		public bool Shield=false;
		public int Amer;
		/// <summary>
		/// Red-flash countdown: AddLife flashes only while it is below zero and then sets it to 10,
		/// and InitColor decrements it and restores the side colour at 4 to 1.
		/// </summary>
		public int hitRed=0;
		public const int BUNKATU=8;
		public int interCount=0;
		public int backfireCount=0;
		/// <summary>
		/// Logical position moved by acc; the life bars follow Sprite.Position instead, which
		/// AutoMove and MoveTo drive.
		/// </summary>
		public Vector2 pos=Vector2.Zero;
		public Vector2 acc=Vector2.Zero;
		public int thinkCount=0;//行動カウンタ
		public int thinkPattern=0;//行動パターン
		public int anmNow=0;
		public int anmWaitNow=0;
		/// <summary>
		/// While above zero, damage is ignored and CpuTick skips action. AttackTick fires once it
		/// is 15 or less and decrements it every call, so after a spawn it keeps running into
		/// negative values.
		/// </summary>
		public int cannonCount=0;
		int no=0;//leder内での自分の番号
		public bool buy=false;
		public int ShipNo;
		public Vector2 goPos;
		public Vector2 AttackPos;
		public bool Para;
		public bool KaihiFlag=false;
		public bool OnGround=false;
		public int interKaihi=0;
		public int No=0;
		public int hitCount=0;
		public int hitTime=0;
		float bteen=0;
		
		/// <summary>
		/// Behaviour chain built by RandomizeType; the handlers run in the order they were added
		/// each time CpuTick invokes it.
		/// </summary>
		public delegateAction action;
		/// <summary>
		/// Unit this one follows: the formation leader in ActionTairetu, or the Type 2 unit chosen
		/// by ActionSupply.
		/// </summary>
		Crystal leder;

		/// <summary>
		/// LifeBar and LifeBarBack use rows 0 and 1 of the same two-tile sheet. The back bar loops
		/// forever: a 0.1 s tint to translucent red, then a 0.5 s return to a pale tint, both eased
		/// by sin(t·π/2).
		/// </summary>
		public Crystal(FontMap map){
			Sprite = ClassTool.TiledSpriteFromFile("/Application/assets/crystals.png", 8, 8); 
			SetType(0,0);
			Sprite.CenterSprite();
			LifeBar = ClassTool.TiledSpriteFromFile("/Application/assets/life.png", 1, 2); 
			LifeBarBack = ClassTool.TiledSpriteFromFile("/Application/assets/life.png", 1, 2);
			LifeBar.TileIndex2D = new Vector2i(0, 0);
			LifeBarBack.TileIndex2D = new Vector2i(0, 1);
			
			var tint0 = new TintTo(ClassTool.Color(250,0,2,155), 0.1f) {
				Tween = (t)=>FMath.Sin(t*Math.Pi*0.5f),
			};
			var tint1 = new TintTo(ClassTool.Color(250,200,210,255), 0.5f) {
				Tween = (t)=>FMath.Sin(t*Math.Pi*0.5f),
			};
			var sequence = new Sequence();
			sequence.Add(tint0);
			sequence.Add(tint1);
			var repeatForever = new RepeatForever {
				InnerAction = sequence,
			};
			LifeBarBack.RunAction(repeatForever);
			
			LifeLabel=new Label();
			LifeLabel.FontMap=map;
			LifeLabel.Position= new Vector2(100.0f,100.0f);
			LifeLabel.Color=ClassTool.Color(155,255,255,155);
			LifeLabel.HeightScale=1.0f;
		}
		
		/// <summary>
		/// Overload for hits with a known attacker. An idle, armed, moving unit locks onto a living
		/// attacker of another Type with a random weapon, then the damage is applied as usual.
		/// </summary>
		public void AddLife(int a ,Vector2 velocity,Crystal crystal){
			if(crystal!=null&&crystal.life>0 &&crystal.Type!=Type&&lockonGear==null&&Ship.WpnNo.Count>0 && Ship.movePattern!=MovePattern.NONE){
				WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
				lockonGear=crystal;
				this.Ship.Init();
			}
			AddLife(a,velocity);
		}
		
		public void AddLife(int a){
			AddLife(a,Vector2.Zero);
		}
		public void AddLife(int a,Vector2 velocity){
			// Dead units and units still in their cooldown ignore every change, including healing.
			if (life<=0 || cannonCount>0){
				return;
			}
			// Armor reduces each hit, but a hit always deals at least 1 unless Shield is on: a=-10
			// gives -7 with Armor 3 and -1 with Armor 12.
			if(a<0){
				if (Ship.Armor<-a){
					a+=Ship.Armor;
				}else{
					a=-1;
				}
				if (Shield){
					a=0;
				}
			}
			if (Board.amy[1].tagetCrystal==this){
				Game.Instance.Board.NextInfo3();
			}
			life+=a;
			LifeBar.Visible=true;
			LifeBarBack.Visible=true;
			// Bar width is life as a fraction of Ship.Life, so life 50 of 200 gives 0.25. Units
			// with 1000 or more Ship.Life get a bar twice as wide and four times as tall.
			if (Ship.Life>=1000){
				LifeBar.Scale = new Vector2((float)life/(float)Ship.Life*2,4);
				LifeBarBack.Scale = new Vector2(2,4);
			}else{
				LifeBar.Scale = new Vector2((float)life/(float)Ship.Life,1);
				LifeBarBack.Scale = new Vector2(1,1);
			}
			// hitCount counts hits in a burst; AttackTick clears it once about 30 calls pass
			// without a new hit.
			hitCount++;
			hitTime=30;
			if (life<=0){
				// Only Types 0 and 1 pay out. A fifth of Ship.Kane, at least 1, goes to the
				// opposite side (Kane 12 gives 2), and the full Kane is added to this side's
				// Songai.
				if (Type<2){
					int gold=Ship.Kane/5;
					if (gold<=0){
						gold=1;
					}
					int type=0;
					if(Type==0){type=1;}
					Board.amy[type].Gold+=gold;
					Game.Instance.Board.PlusScoreLabels[No].Set(gold.ToString(),Sprite.Position,Game.Instance.Board.ScoreLabel[type].Position);
					if(Game.vs){
						if(type==0){
							Game.Instance.Board.PlusScoreLabels[No].ScoreLabel.Angle=-FMath.PI/2;
						}else{
							Game.Instance.Board.PlusScoreLabels[No].ScoreLabel.Angle=FMath.PI/2;
						}
					}else{
						Game.Instance.Board.PlusScoreLabels[No].ScoreLabel.Angle=0;
					}
					ClassTool.SoundSystem.Instance.Play("se_bal.wav");
					Board.amy[Type].Songai+=Ship.Kane;
					Board.amy[Type].Limit=false;
				}
				Hidden();
				Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst(30, pos, Vector2.UnitY*0, ClassTool.Color(255,155,55,155),2,3);
				// Large units and either side's target crystal get the bigger wind and burst
				// effect; others get five blood particles in random directions.
				if(Ship.hitSize>48 || Board.amy[0].tagetCrystal==this || Board.amy[1].tagetCrystal==this){
					Game.Instance.Board.ShotManager.AddParticleWind(pos,Vector2.UnitY*0,ClassTool.Color(255,255,255,255),2.8f);
					Game.Instance.Board.ShotManager.AddParticlesBurst(30,pos, Vector2.UnitY*0, ClassTool.Color(255,140,140,255),15,5);
				}else{
					for(int i=0;i<5;i++){
						Game.Instance.Board.ShotManager.AddParticleBlood(pos,(Game.Instance.Random.NextVector2())*6, ClassTool.Color(255,0,20,255),2.2f);
					}
				}
				// Zeroing a skips the knockback below for the killing hit.
				a=0;
			}
			if(a<0){
				// Damage is capped at 200 for knockback. Only with Ship.hitBack and a velocity
				// whose X and Y are both nonzero is pos pushed along the shot's direction by a
				// quarter of the damage, e.g. 5 units for a=-20.
				if(a<-200){
					a=-200;
				}
				if(velocity.X!=0&&velocity.Y!=0 && Ship.hitBack){
					velocity=velocity.Normalize();
					pos-=velocity*a/4;
				}
			}
			// A new flash starts only once hitRed has counted below zero, about eleven InitColor
			// calls after the previous one.
			if(hitRed<0){
				Sprite.Color= ClassTool.Color(255,40,40,255);
				hitRed=10;
			}
		}
		/// <summary>
		/// With life at 0, CpuTick, the firing part of AttackTick and AddLife all stop for this
		/// unit until RandomizeType revives it.
		/// </summary>
		public void Hidden(){
			action=null;
			LifeBar.Visible=false;
			LifeBarBack.Visible=false;
			Sprite.Visible=false;
			LifeLabel.Visible=false;
			life=0;
			Reset();
		}
		
		/// <summary>
		/// Clearing action matters: RandomizeType's += calls rely on starting from an empty chain.
		/// hitRed=1 makes the next InitColor call replace the white colour with the side colour.
		/// </summary>
		public void Reset(){
			leder=null;
			no=0;
			lockonGear=null;
			Shield=false;
			Para=false;
			KaihiFlag=false;
			interKaihi=0;
			action=null;
			hitRed=1;
			hitCount=0;
			Sprite.Color= ClassTool.Color(255,255,255,255);
			Ship.Init();
		}
		public void RandomizeType(int type,int subtype){
			// Ship.Trun and Ship.Life are added to rather than set, so they grow by Level/100 and
			// Level on each call.
			Ship.Trun+=Level/100f;
			Trun=Ship.Trun;
			// (-Next()) % 10 - 2 gives a value from -11 to -2, since the remainder keeps the
			// dividend's sign.
			Attack=-Game.Instance.Random.Next()%10-2;
			SetType(type,subtype);
			Reset();
			WpnNo=0;
			// 80 ticks pass before handlers run or damage counts; BULLET sets it back to 0 below.
			cannonCount=80;
			Sprite.Visible = true;
			LifeBar.Visible=false;
			LifeBarBack.Visible=false;
			Ship.Life+=Level;
			life=Ship.Life;
			LifeLabel.Visible=false;
			LifeLabel.Text=life.ToString();
			LifeLabel.Color=ClassTool.Color(255,255,255,155);
			r=0f;
			acc=Vector2.Zero;
			Ship.SetAnm(0,0,50);
			// -1 makes the next Anm call show the first frame at once.
			anmWaitNow=-1;
			
			// Handlers run in the order added; JUMP, for example, applies ActionJump's thrust and
			// ActionG's gravity before ActionRun.
			switch (Ship.movePattern){
				case MovePattern.NONE:
					Ship.SetAnm(ClassTool.Rnd(2),0,50);
					break;
				case MovePattern.STOP:
					action += ActionNoMove;
					action += ActionStop;
					break;
				case MovePattern.CONTACT:
					action += ActionContact;
					action += ActionStop;
					break;
				case MovePattern.TAIRETU:
					action += ActionTairetu;
					break;
				case MovePattern.FLY:
					action += ActionFly;
					action += ActionScan;
					action += ActionAutoMove;
					break;
				case MovePattern.RUN:
					action += ActionRun;
					action += ActionScan;
					action += ActionAutoMove;
					break;
				case MovePattern.SENKAN:
					action += ActionSenkan;
					action += ActionScan;
					action += ActionAutoMove;
					break;
				case MovePattern.JUMP:
					action += ActionJump;
					action += ActionG;
					action += ActionRun;
					break;
				case MovePattern.G:action += ActionSupply;break;
				// BULLET replaces the chain with a single handler and acts at once.
				case MovePattern.BULLET:cannonCount=0;action=ActionBullet;break;
				// NONE and BOSS get no handlers, so CpuTick only adds acc to pos for them.
				case MovePattern.BOSS:
					break;
			}
			
		}
		/// <summary>
		/// Column is subtype/8 and the row is counted from the bottom: subtype 10 gives column 1,
		/// row 5.
		/// </summary>
		public void SetType(int type,int subtype){
			Type=type;
			SubType=subtype;
			Sprite.TileIndex2D = new Vector2i(subtype/8, 8-(subtype)%8-1);
		}
		/// <summary>
		/// Advances one frame every anmWait+1 calls; anmWait 0 freezes the frame. Index i =
		/// anmZero+anmStart+anmNow maps to column i%8 and row 7-i/8, so i=9 gives (1,6). anmNow
		/// wraps to 0 at anmEnd.
		/// </summary>
		public void Anm(){
			if(anmWaitNow<0 && Ship.anmWait!=0){
				if(anmNow>=Ship.anmEnd){
					anmNow=0;
				}
				Sprite.TileIndex2D = new Vector2i((Ship.anmZero+Ship.anmStart+anmNow)%8, 8-(Ship.anmZero+Ship.anmStart+anmNow)/8-1);
				anmNow++;
				anmWaitNow=Ship.anmWait;
			}
			anmWaitNow--;
		}

		/// <summary>
		/// acc is applied even during the cooldown, when movement is governed only by AttackTick's
		/// damping.
		/// </summary>
		public void CpuTick(){
			if (life<=0){return;}
			if(cannonCount<=0){
				if(action!=null){
					action();
				}
			}
			pos+=acc;
			LifeBar.Position=Sprite.Position+new Vector2(16,16);
			LifeBarBack.Position=Sprite.Position+new Vector2(16,16);
		}
		
		public void AttackTick(){
			if (cannonCount>0){
				// This damping comes before the life check, so it also applies to dead units.
				acc*=Ship.Gansoku;
			}
			if (life<=0){return;}
			// Below a third of Ship.Life it emits smoke every 36 calls, since interCount is reset
			// to 35 and counted past zero.
			if(life<Ship.Life/3){
				if(interCount<0){
					Game.Instance.Board.ShotManager.AddParticleSmook(pos+Game.Instance.Random.NextVector2()*20,new Vector2(0,0), ClassTool.Color(255,255,255,255),2,null);
					interCount=35;
				}
				interCount--;
			}
			// Backfire particles appear every 9 calls while more than 10 cooldown ticks remain.
			if(backfireCount<0 && cannonCount>10){
				Game.Instance.Board.ShotManager.AddParticleBackfire(pos+ClassTool.AddArrow(r,0), ClassTool.AddArrow(r,1), ClassTool.Color(255,255,255,255),4.5f,r,this);
				backfireCount=8;
			}
			backfireCount--;

			hitTime--;
			if(hitTime<0){
				hitCount=0;
			}
			// Ship.Action receives a copy of lockonGear by ref; a null result, together with the
			// checks below, decides whether the target is kept.
			if(cannonCount<=15){
				Crystal tempGear=lockonGear;
				Ship.Action(this,ref tempGear,WpnNo,AttackPos);
				if(tempGear==null){
					if(Ship.movePattern==MovePattern.NONE || Ship.movePattern==MovePattern.BULLET){
						lockonGear=null;
					}
				}
				if(tempGear==null && lockonGear!=null){
					if(lockonGear.life<=0 || lockonGear.Type==Type){
						lockonGear=null;
					}
				}
				// Reach grows with Level: Ship.Range 200 at Level 30 gives 220. It is measured
				// from a point range/2 ahead along r, the same rule Scan uses.
				float range=Ship.Range+Level-10;
				if(tempGear==null && lockonGear!=null){
					if((pos+ClassTool.AddArrow(r,range/2) - lockonGear.pos).Length()>range){
						lockonGear=null;
					}
				}
				// A kept target gets a fresh random weapon and Ship.Init each time Ship.Action
				// returns null.
				if(lockonGear!=null && tempGear==null && Ship.WpnNo.Count>0){
					WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
					this.Ship.Init();
				}
			}
			Sprite.Angle=r-FMath.PI/2;
			Anm();
			// pos stays 8 units inside the 960-wide view that starts at Board.Disp.X. Y stays
			// between Board.ZIMEN and 536, and reaching the ground sets OnGround and stops
			// vertical motion.
			if(pos.X < Board.Disp.X+8){
				pos.X = Board.Disp.X+8;
			}
			if(pos.X > Board.Disp.X+960-8){
				pos.X = Board.Disp.X+960-8;
			}
			
			if (pos.Y < Board.ZIMEN){
				OnGround=true;
				pos.Y = Board.ZIMEN;
				acc.Y=0;
			}
			if(pos.Y>536){
				pos.Y = 536;
			}
			cannonCount--;//小弾待ち
		}
		public void InitColor(){
			// While hitRed passes 4 to 1 this restores the side colour: white for Type 2, orange
			// for Type 0 and blue for any other.
			if(hitRed<5 && hitRed>0){
				if(Type==2){
					Sprite.Color= ClassTool.Color(255,255,255,255);
				}else if(Type==0){
					Sprite.Color= ClassTool.Color(255,185,130,255);
				}else{
					Sprite.Color= ClassTool.Color(110,165,255,255);
				}
			}
			hitRed--;
		}

		/// <summary>
		/// Eases Sprite.Position a tenth of the way to goPos per call.
		/// </summary>
		public void AutoMove(){
			Sprite.Position+=(goPos - Sprite.Position)/10;
		}

		public void MoveTo(Vector2 position, float duration)
		{
			// The scene-run MoveTo drives Sprite.Quad.T directly; FailMoveTo below is the same
			// with a Math.Impulse tween.
			var action = new MoveTo(position, duration);
			action.Set = (value) => Sprite.Quad.T=value;
			action.Get = () => Sprite.Quad.T;
			
			Game.Instance.GameScene.RunAction(action);
		}

		public void FailMoveTo(Vector2 position, float duration)
		{
			var action = new MoveTo(position, duration);
			action.Set = (value) => Sprite.Quad.T=value;
			action.Get = () => Sprite.Quad.T;
			action.Tween=(t)=>Math.Impulse(t,1);
			
			Game.Instance.GameScene.RunAction(action);
		}

		public void ScaleTo(float scale, float duration)
		{
		}

		public void QueueFallAction()
		{
			FallQueue++;
		}
		/// <summary>
		/// Colours for Types 0 to 6; any other Type gets pure red.
		/// </summary>
		public Vector4 GetTypeColor(){
			switch(Type){
				case 0:return ClassTool.Color(116,218,36,255);
				case 1:return ClassTool.Color(60,109,221,255);
				case 2:return ClassTool.Color(113,23,216,255);
				case 3:return ClassTool.Color(255,41,180,255);
				case 4:return ClassTool.Color(11,39,171,255);
				case 5:return ClassTool.Color(219,189,48,255);
				case 6:return ClassTool.Color(216,23,25,255);
			}
			return ClassTool.Color(255,0,0,255);
		}
		public void GoMove(Vector2 go,float lm){
			// A spring toward go, damped by twice the current acc and capped at lm: from rest 100
			// units away, acc becomes 10 before the cap.
			acc+=(go-pos-acc*2)/10;
			acc=ClassTool.Limit(acc,lm);
		}
		public void GoArrowMove(Vector2 go,float lm){
			// Steers r toward go by ClassTool.Sabun with a step of (Ship.Rot + Level/200)/2, then
			// sets acc to speed lm along the new heading.
			r+=ClassTool.Sabun(r,ClassTool.GetArrow(pos,go),(Ship.Rot+Level/200f)/2);
			acc=ClassTool.AddArrow(r,lm);
		}
		public void ThinkChange(int pt){
			// After every 331 calls it draws from Rnd(pt) up to four times and takes the first
			// value that differs from the current pattern; if all four match, the pattern stays.
			if(thinkCount>60*5+30){
				for(int i=0;i<4;i++){
					int temp=ClassTool.Rnd(pt);
					if(thinkPattern!=temp){
						thinkPattern=temp;
						break;
					}
				}
				thinkCount=0;
			}
			thinkCount++;
		}
		public void PlayerAction(){
			if(OnGround){
				Ship.SetAnm(4,4,50);
			}
		}
		public void Jump(){
			Ship.SetAnm(1,1,50);
			// Positive acc.Y moves up: ActionG subtracts from it as gravity, and the ground is the
			// lowest Y allowed.
			acc.Y=7;
			pos.Y+=1;
		}
		public void ActionAttack1(){
			ThinkChange(3);
		}
		public void ActionG(){
			// Gravity of 0.1 per call.
			acc.Y-=0.1f;
		}
		public void ActionBullet(){
			acc=Vector2.Zero;
			// A unit with no target and Ship.AttackCount 1 removes itself by zeroing life, which
			// skips AddLife's payout and effects. Otherwise it locks onto the other side's target
			// crystal.
			if(lockonGear == null && Ship.AttackCount==1){
				life=0;
				return;
			}
			if(Ship.WpnNo.Count>0 && lockonGear==null){
				WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
				if(Type==0){
					lockonGear=Board.amy[1].tagetCrystal;
				}else{
					lockonGear=Board.amy[0].tagetCrystal;
				}
				this.Ship.Init();
			}
		}
		public void ActionSupply(){
			if(cannonCount>0){return;}
			// The search repeats when cannonCount is a multiple of 50, which after a spawn happens
			// every 50 ticks as the count runs through negative values.
			if(cannonCount%50==0){
				leder=ScanStone(4000);
			}
			if(leder==null){return;}
			if((leder.pos-pos).Length()<40){
				// Within 40 units it drains 2 life and earns 1 gold every 170-2*Level counts of
				// Board.CommonCount (130 at Level 20), or every 70 above Level 50.
				if (Board.CommonCount%(Level>50?70:(170-Level*2))==0){
					leder.AddLife(-2);
					Board.amy[Type].Gold+=1;
				}
				Game.Instance.Board.NextInfo1();
				acc=Vector2.Zero;
				Ship.SetAnm(1,2,6);
			}else{
				Ship.SetAnm(0,1,50);
				goPos=leder.pos;
				GoArrowMove(goPos,Trun+ClassTool.Rnd(0.08f));
			}
		}
		public Crystal Scan(){
			return Scan(Ship.Range+Level-10);
		}
		/// <summary>
		/// Finds the nearest living unit of another Type that is not Type 2 and is out of its
		/// cooldown, within n of a point n/2 ahead along r. The second pass restarts at the full
		/// radius and overwrites the result, so units whose Ship.No is not 5 win over Ship.No 5
		/// ones.
		/// </summary>
		public Crystal Scan(float n){
			float temp;
			float length=n;
			Crystal retCrystal=null;
			foreach (var crystal in Game.Instance.Board.Crystals) {
				if (crystal.life>0 && crystal.Type!=Type && crystal.Type!=2 && crystal.Ship.No==5 && crystal.cannonCount<=0){
					temp=(pos+ClassTool.AddArrow(r,length/2)-crystal.pos).Length();
					if (temp<n){
						n=temp;
						retCrystal=crystal;
					}
				}
			}
			
			n=length;
			foreach (var crystal in Game.Instance.Board.Crystals) {
				if (crystal.life>0 && crystal.Type!=Type && crystal.Type!=2 && crystal.Ship.No!=5 && crystal.cannonCount<=0){
					temp=(pos+ClassTool.AddArrow(r,length/2)-crystal.pos).Length();
					if (temp<n){
						n=temp;
						retCrystal=crystal;
					}
				}
			}
			return retCrystal;
		}
		/// <summary>
		/// Same search with the preference reversed: any Ship.No 5 unit in range wins.
		/// </summary>
		public Crystal ScanNoumin(float n){
			float temp;
			float length=n;
			Crystal retCrystal=null;
			foreach (var crystal in Game.Instance.Board.Crystals) {
				if (crystal.life>0 && crystal.Type!=Type && crystal.Type!=2 && crystal.Ship.No!=5 && crystal.cannonCount<=0){
					temp=(pos+ClassTool.AddArrow(r,length/2)-crystal.pos).Length();
					if (temp<n){
						n=temp;
						retCrystal=crystal;
					}
				}
			}
			n=length;
			foreach (var crystal in Game.Instance.Board.Crystals) {
				if (crystal.life>0 && crystal.Type!=Type && crystal.Type!=2 && crystal.Ship.No==5 && crystal.cannonCount<=0){
					temp=(pos+ClassTool.AddArrow(r,length/2)-crystal.pos).Length();
					if (temp<n){
						n=temp;
						retCrystal=crystal;
					}
				}
			}
			return retCrystal;
		}
		/// <summary>
		/// Nearest living Type 2 unit within n, measured from pos itself.
		/// </summary>
		public Crystal ScanStone(float n){
			//たまごを探す
			float temp;
			Crystal retCrystal=null;
			foreach (var crystal in Game.Instance.Board.Crystals) {
				if (crystal.life>0 && crystal.Type==2){//ストックに
					temp=(pos-crystal.pos).Length();
					if (temp<n){
						n=temp;
						retCrystal=crystal;
					}
				}
			}
			return retCrystal;
		}

		/// <summary>
		/// Without a target it heads for the other side's target crystal. With one it turns toward
		/// it at Ship.Rot, except with LASER or MLASER, which keep their heading.
		/// </summary>
		public void ActionAutoMove(){
			if(cannonCount>0){return;}
			acc*=0.99f;
			if(lockonGear==null){
				if(Type==0){
					goPos=Board.amy[1].tagetCrystal.pos;
				}else{
					goPos=Board.amy[0].tagetCrystal.pos;
				}
				GoArrowMove(goPos,Trun);
			}else{
				switch(Ship.WpnNo[WpnNo]){
					case Weapon.LASER:break;
					case Weapon.MLASER:break;
					default:
						r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),Ship.Rot);
						break;
				}
			}
		}
		/// <summary>
		/// Defends by searching 400 units around its own side's target crystal; if nothing is found
		/// it circles, turning 0.01 per call at half speed.
		/// </summary>
		public void ActionBaseDef(){
			if(cannonCount>0){return;}
			acc*=0.99f;
			if(lockonGear == null){
				if (Type==0){
					lockonGear=Board.amy[0].tagetCrystal.Scan(400);
				}else{
					lockonGear=Board.amy[1].tagetCrystal.Scan(400);
				}
				if(lockonGear!=null){
					goPos=lockonGear.pos;
					GoArrowMove(goPos,Trun);
				}
				if(Ship.WpnNo.Count>0 && lockonGear!=null){
					WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
					this.Ship.Init();
				}
				if(lockonGear == null){
					r+=0.01f;
					acc=ClassTool.AddArrow(r,Trun/2);
				}
			}else{
				switch(Ship.WpnNo[WpnNo]){
					case Weapon.LASER:break;
					case Weapon.MLASER:break;
					default:
						r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.02f);
						break;
				}
			}
		}
		public void ActionScan(){
			if(lockonGear == null){
				lockonGear=Scan();
				if(Ship.WpnNo.Count>0 && lockonGear!=null){
					WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
					this.Ship.Init();
				}
			}
		}
		public void ActionJump(){
			// thinkCount is advanced by ActionRun's ThinkChange later in the JUMP chain.
			if(thinkCount%100==60){
				acc.Y=5;
			}
		}
		public void ActionBoss(){
			if(cannonCount>0){return;}
			// Cycles every 1000 counts. Below 660 it stands and locks the player; at 660 it jumps,
			// and the extra increment skips 661. Up to 759 it moves left at 1, then up to 999 it
			// moves right at 3 with weapon 0.
			if(thinkCount%1000==660){
				acc.Y=5;
				thinkCount++;
			}else if(thinkCount%1000<660){
				if(lockonGear == null && Ship.WpnNo.Count>0){
					WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
					lockonGear=Board.player;
				}
				acc.X=0;
				Ship.SetAnm(0,1,50);
			}else if(thinkCount%1000<760){
				acc.X=-1;
				Ship.SetAnm(0,2,50);
			}else{
				if(lockonGear == null && Ship.WpnNo.Count>0){
					WpnNo=0;
					lockonGear=Board.player;
				}
				acc.X=3;
				Ship.SetAnm(1,4,50);
			}
			thinkCount++;
		}
		public void ActionRun(){
			if(cannonCount>0){return;}
			ThinkChange(2);
			if(thinkPattern==0){
				// Eases acc.X by a fortieth of the gap toward +Trun or -Trun: Trun 2 from rest
				// gives 0.05 on the first call.
				acc.X+=(Trun-acc.X)/40;
			}else if(thinkPattern==1){
				acc.X+=(-Trun-acc.X)/40;
			}
			if(lockonGear!=null){
				r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.02f);
			}
		}
		public void ActionRun2(){
			ThinkChange(2);
			// At thinkCount 60 it picks a point 380 units from the player in a random direction.
			// Up to 130 it aims at the target at 0.12 and approaches at half speed. Beyond that it
			// charges along r while bteen is under 900.
			if(thinkCount==60){
				goPos=Board.player.pos+ClassTool.AddArrow(ClassTool.Rnd(ClassTool.wPi),380);
			}
			if(lockonGear == null && Ship.WpnNo.Count>0){
				WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
				lockonGear=Board.player;
			}
			if(thinkCount>60*2+10 && bteen<900){
				acc=ClassTool.AddArrow(r,Trun);
			}else if(thinkCount>60){
				if(lockonGear!=null){
					r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.12f);
				}
				GoArrowMove(goPos,Trun/2);
			}else{
				if(lockonGear!=null){
					r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.05f);
				}
				GoArrowMove(goPos,Trun);
			}
			acc.Y=0;
		}
		public void ActionFly(){
			if(cannonCount>0){return;}
			Ship.SetAnm(0,1,50);
			ThinkChange(2);
			// Moves only while locked, toward whatever goPos ActionAutoMove last set before the
			// lock was taken.
			if(lockonGear!=null){
				if(thinkPattern==0){
					r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.03f);
				}
				GoArrowMove(goPos,Trun);
			}
		}
		public void ActionSenkan(){
			if(cannonCount>0){return;}
			Ship.SetAnm(0,1,50);
			ThinkChange(2);
			if(lockonGear!=null){
				// Turns at 0.001 per call and leaves acc itself unchanged.
				r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.001f);
			}
		}
		public void ActionStop(){
			Crystal temp=Scan();
			if (temp!=null){
				// Locks a target only once it lies within 0.05 of the heading; until then an
				// unlocked unit turns toward it at 0.008 per call.
				if(FMath.Abs(ClassTool.Sabun(r,ClassTool.GetArrow(pos,temp.pos)))<0.05f){
					if(Ship.WpnNo.Count>0 && lockonGear==null){
						WpnNo=Game.Instance.Random.Next()%Ship.WpnNo.Count;
						lockonGear=temp;
						this.Ship.Init();
					}
				}else if(lockonGear==null){
					r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , temp.pos),0.008f);
				}
			}
			acc*=0.97f;
			Ship.SetAnm(0,1,50);
		}
		public void ActionNoMove(){
			if(lockonGear!=null){
				switch(Ship.WpnNo[WpnNo]){
					case Weapon.LASER:break;
					case Weapon.MLASER:break;
					default:
						r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.03f);
						break;
				}
			}
		}
		public void ActionContact(){
			if(cannonCount>0){return;}
			if(lockonGear!=null){
				switch(Ship.WpnNo[WpnNo]){
					// Laser weapons return here, before the thrust along r.
					case Weapon.LASER:return;
					case Weapon.MLASER:return;
					default:
						r+=ClassTool.Sabun(r ,ClassTool.GetArrow(pos , lockonGear.pos),0.03f);
						break;
				}
			acc=ClassTool.AddArrow(r,Trun);
			}else{
				ActionBaseDef();
			}
		}
		public void ActionTairetu(){
			Ship.SetAnm(0,0,50);
			if(cannonCount>0){return;}
			ThinkChange(2);
			// Every 20 cooldown counts it rescans the board in list order. The first living unit
			// of the same Ship.No and Type within 80 becomes leder, and no counts the matches
			// before this unit, so the leader gets 0.
			if(cannonCount%20==0){
				no=0;
				leder=null;
				foreach (var crystal in Game.Instance.Board.Crystals) {
					if (crystal.life>0 && Ship.No==crystal.Ship.No){
						if (Type==crystal.Type){
							if ((crystal.pos-pos).Length()<80){
								if (leder==null){leder=crystal;}
								if (crystal==this){break;}
								no++;
							}
						}
					}
				}
			}
			
			if(leder!=null){
				if (leder==this){
					acc=Vector2.Zero;
					ActionScan();
					ActionAutoMove();
					if(lockonGear!=null){
						// The leader strafes sideways at Trun/3, in a direction set by
						// thinkPattern.
						acc+=ClassTool.AddArrow(r+FMath.PI/2,(thinkPattern==0)?Trun/3:-Trun/3);
					}
					acc*=0.99f;
				}else{
					// A follower takes the leader's target, AttackPos and weapon index.
					if(lockonGear==null){
						lockonGear=leder.lockonGear;
						AttackPos=leder.AttackPos;
						this.Ship.Init();
						WpnNo=leder.WpnNo%Ship.WpnNo.Count;
					}
					Weapon weapon=Ship.WpnNo[WpnNo];
					if(weapon != Weapon.LASER && weapon != Weapon.MLASER){
						r=leder.r;
						// Odd slots sit 24, 48, ... units out along leader.r+pi/2-pi/10, and even
						// slots at -24, -48, ... along leader.r+pi/2+pi/10: no 1 gives 24, no 2
						// -24, no 3 48, no 4 -48.
						goPos=leder.pos+ClassTool.AddArrow(leder.r+ClassTool.pi/2-(ClassTool.pi/5)*(no%2)+ClassTool.pi/10,((no%2)*48-24)*((no-1)/2+1));
						GoMove(goPos,Ship.Trun);
					}else{
						acc=Vector2.Zero;
					}
				}
			}else{
				ActionStop();
			}
		}
		/// <summary>
		/// Predicts the target's pos after distance/12 steps of its acc and returns the bearing to
		/// that point: 120 units away looks 10 steps ahead. Without a target it returns r.
		/// </summary>
		public float Fcs(){
			float n=1;
			if(lockonGear != null){
				n=(pos-lockonGear.pos).Length()/12;
				Vector2 gaiten =lockonGear.pos+lockonGear.acc*(n);
				return ClassTool.GetArrow(pos , gaiten);
			}else{
				return r;
			}
		}
	}
}
