/*
 * Runs the stage-select map: it builds the background, one Stage per Game.STAGE_COUNT in the
 * static Stages list, the score and message labels, a lock-on marker, a hint finger and a
 * ShotManager. Refresh places the stages and loads their enemy and encounter tables, then
 * SetButton installs the menu buttons. Each frame Tick either serves a modal message (when Message
 * is visible) or counts the displayed score toward Game.data.score, ticks every stage and passes
 * touches to UpdateInput. A tap on a stage leads to a purchase prompt, the board, or a notice,
 * depending on the stage lock and the ship list. Stages is static, so each new Map replaces the
 * list that Reset and StageDatas work on.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


using Sce.PlayStation.Core.Input;

namespace PuzzleGameDemo
{

	public class Map : Node
	{
		
		/// <summary>
		/// Touch state from the previous frame; a new press is IsTouch true while WasTouch is
		/// false. Both Tick's modal branch and UpdateInput shift these values.
		/// </summary>
		public bool WasTouch = false;
		public bool IsTouch = false;
		public Vector2 TouchStart;

		public SpriteTile Background;
		
		public ShotManager ShotManager;
		public SpriteTile Message;
		public SpriteTile CrystalLockon;
		public int ScoreCount;
		public int ScoreValue;

		public Label ScoreLabel;
		public Label NameLabel;
		
        public Crystal SelectedCrystal;
        public Vector2 StagesOffsetLeft = new Vector2(236, 96);
        public Vector2i BoardSize;
        /// <summary>
        /// Static and shared; the constructor replaces it, and Reset and StageDatas index into it.
        /// </summary>
        public static List<Stage> Stages;
        public Vector2i GridSize;
        public Stage SelectStage;

        /// <summary>
        /// The setter copies Seisan and Type of each entry into the stage of the same index.
        /// </summary>
        public static List<StageData> StageDatas {

            // Returns a fresh snapshot in list order, so editing the returned entries does not
            // change any stage.
            get {
				List<StageData> r = new List<StageData>();
				foreach (Stage ch in Stages){
					StageData d = new StageData(){
						Seisan = ch.Seisan,
						Type = ch.Type
					};
					r.Add(d);
				}
				return r;
			}
            // The entries are matched to stages by position. An input with more entries than
            // Stages makes the indexer throw, and stages past the input's end keep their values.
            set {
				int i = 0;
				foreach (StageData d in value){
					Stages[i].Seisan = d.Seisan;
					Stages[i].Type = d.Type;
					i++;
				}
            }
        }

		/// <summary>
		/// The on-screen score is Game.data.score minus this value, and Tick steps it toward zero.
		/// Starting at 35, the frames show 24, 13, 2, 1 and 0 (the first frame plays the coin sound
		/// because 25 % 25 == 0). Starting at -35, the frames show -24, -13, -2, -1 and 0.
		/// </summary>
		public int ScoreSabun = 0;
		



		public SpriteTile Finger;
      


		public Map (int size_x, int size_y)
		{
            BoardSize = new Vector2i(size_x, size_y);
            GridSize = new Vector2i(240, 160);
            
            CrystalLockon = ClassTool.TiledSpriteFromFile("/Application/assets/lockon.png", 1, 1);
            CrystalLockon.CenterSprite();
			
            Background = ClassTool.TiledSpriteFromFile("/Application/assets/boardMap.png", 1, 1);
			

			ScoreLabel = new Label(){ Text = "0" };
			ScoreLabel.FontMap = Game.UIFontMap;
			ScoreLabel.Position = new Vector2(710,376);
			ScoreLabel.Color = ClassTool.Color(236,216,255,255);
                
            ScoreLabel.HeightScale = 1.0f;

			Message = ClassTool.TiledSpriteFromFile("/Application/assets/boardMessage.png", 1, 1);
			Message.Position = new Vector2(480, 272);
			Message.CenterSprite();

			NameLabel = new Label(){Text = "0"};
			NameLabel.Color = ClassTool.Color(25,2,5,245);
			NameLabel.FontMap = Game.UIFontMap;
			NameLabel.Position = new Vector2(350,434);
			
			
			
			Finger = ClassTool.TiledSpriteFromFile("/Application/assets/finger.png", 1, 1);
			Finger.CenterSprite();
			Finger.Visible = false;
			Finger.Position = new Vector2(112,222);
			

			AddChild(Background);
			Stages = new List<Stage>();
			// Reset reads Stages[0..STAGE_COUNT-1], so this list has to be filled before Reset is
			// called below.
			for(int i  =0 ; i < Game.STAGE_COUNT ; i++){
				var s = new Stage();
                Stages.Add(s);
                AddChild(s.Sprite);
				AddChild(s.ScoreLabel);
                AddChild(s.Flag);
			}
			SelectStage = Stages[0];
			
			Reset();


			AddChild(CrystalLockon);
			AddChild(Message);
			AddChild(ScoreLabel);
			AddChild(NameLabel);
			AddChild(Finger);

            this.ShotManager = new ShotManager();
			AddChild(this.ShotManager);
			
			Finger.Scale = new Vector2(1.5f,1.5f);




			
			// The loop snaps the finger to scale 1.0 in 0.1s and then shrinks only X by 0.7 over
			// 0.7s, which gives a repeating horizontal pulse. The earlier 1.5 scale only lasts
			// until the first ScaleTo.
			Sequence seq = new Sequence();
			
            seq.Add(new ScaleTo(new Vector2(1.0f,1.0f),0.1f));
            seq.Add(new ScaleBy(new Vector2(0.7f,1.0f),0.7f));
            
            RepeatForever rep = new RepeatForever(){InnerAction = seq};
			Finger.RunAction(rep);
			
		}
		
		
		
		
		
		
		
		
		
		/// <summary>
		/// Stage i gets MaxSeisan and AddLife(i+1,0), so stage 0 gets 1 and stage 4 gets 5. Lock is
		/// set here only from index 7 upward, so stages 0 to 6 keep their previous Lock value.
		/// </summary>
		public static void Reset(){

			for(int i = 0 ; i < Game.STAGE_COUNT ; i++){
				Stages[i].Type = 1;
				Stages[i].MaxSeisan = i+1;
				Stages[i].AddLife(i+1,0);
                Stages[i].SetColor();
				Stages[i].ScoreSabun = 0;
			}
			
	        for(int i = 7 ; i < Game.STAGE_COUNT ; i++){
			  Stages[i].Lock = true;
			
	        }
		
		}
		
		
		/// <summary>
		/// pos holds 20 hard-coded points, so Stages needs at least 20 entries. Any entries past 20
		/// would stay at (0,0).
		/// </summary>
		public void Refresh(int level){
			
			
			int n7 = 0;
            
            
			CrystalLockon.Visible = false;
            Vector2[] pos = new Vector2[Stages.Count];
			
			pos[0] = new Vector2(x:80,y:300);
			pos[1] = new Vector2(x:120,y:380);
			pos[2] = new Vector2(x:130,y:270);
			pos[3] = new Vector2(x:210,y:290);
			pos[4] = new Vector2(x:250,y:380);
			pos[5] = new Vector2(x:280,y:180);
			pos[6] = new Vector2(x:345,y:140);
			pos[7] = new Vector2(x:362,y:206);
			pos[8] = new Vector2(x:382,y:308);
			pos[9] = new Vector2(x:411,y:478);
			pos[10] = new Vector2(x:472,y:464);
			pos[11] = new Vector2(x:504,y:348);
			pos[12] = new Vector2(x:652,y:269);
			pos[13] = new Vector2(x:669,y:356);
			pos[14] = new Vector2(x:706,y:243);
			pos[15] = new Vector2(x:724,y:408);
			
			pos[16] = new Vector2(x:750,y:296);
			pos[17] = new Vector2(x:812,y:369);
			pos[18] = new Vector2(x:822,y:209);
			pos[19] = new Vector2(x:852,y:329); 

			int no = 0;
            foreach (var c in Stages)
            {
                c.Sprite.Visible = true;
                // Y is stored top-down and flipped here. pos[0] (80,300) puts the sprite at
                // (80,244).
                c.Sprite.Position = new Vector2(x:pos[n7].X, y:544-pos[n7].Y);
				c.SetTile(n7);
				c.No = no;
				no++;


				c.ScoreLabel.Position = c.Sprite.Position;
				// The flag sits 32 units to the left of the stage sprite, and the score label sits
				// on top of it.
				c.Flag.Position = c.Sprite.Position + new Vector2(-32,0);
				c.SetColor();
                n7++;
            }

			
			Stages[0].SetEnemyShip(0,0,5,-1,-1,-1);
			Stages[0].SetSubEnemyShip(20,1,-1,-1,-1,-1);
			Stages[0].SetEncountList(0,0,0,0,0,0);
			Stages[0].Iwa = 3;
			
			
			Stages[1].SetEnemyShip(1,2,1,1,-1,-1);
			Stages[1].SetSubEnemyShip(8,20,1,2,-1,-1);
			Stages[1].SetEncountList(1,2,1,1,1,1);
			
			
			Stages[2].SetEnemyShip(12,0,1,2,-1,-1);
			Stages[2].SetSubEnemyShip(1,1,7,7,-1,-1);
			Stages[2].SetEncountList(12,0,1,2,1,1);
			Stages[2].Iwa = 1;
			
			Stages[3].SetEnemyShip(3,1,0,-1,-1,-1);
			Stages[3].SetSubEnemyShip(1,1,8,-1,-1,-1);
			Stages[3].SetEncountList(3,1,0,0,0,3);
			
			Stages[4].SetEnemyShip(0,2,1,6,-1,-1);
			Stages[4].SetSubEnemyShip(1,2,1,6,5,8);
			Stages[4].SetEncountList(0,2,6,6,0,12);
			
			Stages[0].Iwa = 7;
			
			Stages[5].SetEnemyShip(6,0,0,0,0,-1);
			Stages[5].SetSubEnemyShip(5,7,1,5,9,5);
			Stages[5].SetEncountList(4,4,6,4,11,3);
			
			Stages[6].SetEnemyShip(7,1,7,7,4,-1);
			Stages[6].SetSubEnemyShip(5,1,7,6,4,5);
			Stages[6].SetEncountList(0,0,6,6,0,12);
			
			Stages[7].SetEnemyShip(3,6,1,6,11,-1);
			Stages[7].SetSubEnemyShip(3,6,1,2,6,-1);
			Stages[7].SetEncountList(1,4,1,3,4,3);
			Stages[7].Iwa = 5;
			
			
			Stages[8].SetEnemyShip(1,7,1,11,7,3);
			Stages[8].SetSubEnemyShip(1,7,2,5,7,2);
			Stages[8].SetEncountList(2,0,2,10,0,0);
			
			Stages[9].SetEnemyShip(6,8,6,3,9,3);
			Stages[9].SetSubEnemyShip(6,8,6,3,9,3);
			Stages[9].SetEncountList(3,8,3,13,2,2);
			
			Stages[10].SetEnemyShip(7,7,1,3,7,4);
			Stages[10].SetSubEnemyShip(1,7,1,7,7,3);
			Stages[10].SetEncountList(8,8,3,3,4,8);
			Stages[10].Iwa = 1;
			
			Stages[11].SetEnemyShip(7,8,7,4,8,4);
			Stages[11].SetSubEnemyShip(7,7,8,4,8,4);
			Stages[11].SetEncountList(6,3,6,4,11,1);
			
			Stages[12].SetEnemyShip(0,4,10,11,9,10);
			Stages[12].SetSubEnemyShip(3,4,10,4,8,10);
			Stages[12].SetEncountList(10,11,1,8,6,1);
			
			
			
			

				// Stages 13 to 19 get only encounter lists and Iwa values here, with no
				// SetEnemyShip or SetSubEnemyShip calls.
				Stages[13].SetEncountList(3,3,3,3,13,6);
				

			
			Stages[14].SetEncountList(10,7,1,8,6,1);
			Stages[15].SetEncountList(0,0,2,2,6,1);
			Stages[16].SetEncountList(7,7,1,7,7,1);
			Stages[17].SetEncountList(9,9,1,12,6,1);
			Stages[18].SetEncountList(8,8,13,8,11,0);
			Stages[19].SetEncountList(10,11,7,1,1,1);
			

			Stages[13].Iwa = 1;
			Stages[16].Iwa = 3;
			Stages[17].Iwa = 6;
			Stages[19].Iwa = 6;
			
			
			SetButton();
			// Clearing StopFlag lets Tick and UpdateInput handle buttons and touches again.
			Game.StopFlag = false;
		}
		
		
		/// <summary>
		/// This restores the idle menu, and it is also the "back" target of every message dialog.
		/// The finger hint appears only while Info[2] is false, and the flag is then set, so the
		/// hint shows once per saved data.
		/// </summary>
		public void SetButton(){
			ClassTool.ClearButton(this);
			NameLabel.Visible = false;
			Message.Visible = false;
			Finger.Visible = false;
			
			if(Game.data.Info[2]==false){
				Finger.Visible = true;
				Game.data.Info[2] = true;
			}


            ClassTool.AddButton(this, Game.ButtonNo, 64, 64, 64, buttonShop, 0, 0, 0, Game.UIFontMap, Game.msg[0, Game.Lang], GamePadButtons.Circle);
            ClassTool.AddButton(this, Game.ButtonYes, 64, 64, 64, buttonPause, 0, 0, 0, Game.UIFontMap, Game.msg[18, Game.Lang], GamePadButtons.L);
		}

		/// <summary>
		/// The pause dialog replaces the menu with three buttons: give up (R), title (Circle) and
		/// back (Triangle).
		/// </summary>
		public void buttonPause(int index){
            ShowMessage(Game.msg[18,Game.Lang]);
            ClassTool.ClearButton(this);
			ClassTool.AddButton(this, Game.ButtonYes, 160, 64, 64, buttonGiveup, 0, 0, 0, Game.UIFontMap, Game.msg[20,Game.Lang], GamePadButtons.R);
            ClassTool.AddButton(this, 160+320, 160, 64, 64, buttonTitle, 0, 0, 0, Game.UIFontMap, Game.msg[22,Game.Lang], GamePadButtons.Circle);
            ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[3,Game.Lang], GamePadButtons.Triangle);

		}
		
		
		public void buttonGiveup(int index){
            ShowMessage(Game.msg[21, Game.Lang]);

			ClassTool.ClearButton(this);
			ClassTool.AddButton(this, Game.ButtonYes, 160, 64, 64, buttonGiveupOk, 0, 0, 0, Game.UIFontMap, Game.msg[20,Game.Lang], GamePadButtons.Circle);
			ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[3,Game.Lang], GamePadButtons.Triangle);
		}
		
		public void buttonTitle(int index)
		{
			Game.Instance.GoTitle(this);
		}
		
		/// <summary>
		/// This resets the score to 1000 and calls Game.Reset before returning to the title.
		/// </summary>
		public void buttonGiveupOk(int index){
			if(Game.SeFlag)ClassTool.SoundSystem.Instance.Play("noise_016.wav");
			
			Game.data.score = 1000;
			
			
			Game.Reset();
			Game.Instance.GoTitle(this);
		}
		
		

		
		public void buttonShop(int index){
			Game.Instance.GoShop(this);
		}


		
		public void buttonMessageOk(int index)
		{
			SetButton();
		}


		/// <summary>
		/// Only the flag is set; the message and its buttons stay as they are.
		/// </summary>
		public void buttonStore(int index)
		{
			
			AppMain.storeMode = true;
		}

		/// <summary>
		/// Setting Message.Visible is what switches Tick into its modal branch. The label is moved
		/// onto the message box because SetButton hides it, and ShowMessage reuses it.
		/// </summary>
		public void ShowMessage(string s)
		{
			Message.Visible = true;
			NameLabel.Position = new Vector2(180,234);

			
			NameLabel.Text = s;
			NameLabel.Visible = true;
		}
		




		
		/// <summary>
		/// In the modal branch, Tick returns early. While a message is shown, stages are not
		/// ticked, ScoreSabun does not change and map taps are ignored; only the dialog buttons
		/// respond.
		/// </summary>
		public void Tick(float dt){
			
			
			ClassTool.SoundSystem.Instance.Tick();
			
			
			if(Message.Visible){
				Input2.TouchData inputData = Input2.Touch00;
				
				WasTouch = IsTouch;
				IsTouch = inputData.Down;
				Vector2 pos = inputData.Pos;
				
				
				Vector2 position = Game.Instance.GameScene.Camera.NormalizedToWorld(pos);
				if(Game.StopFlag==false)ClassTool.UpdateButton((int)position.X, (int)position.Y, IsTouch, new GamePadData());
				ScoreLabel.Text = (Game.msg[1,Game.Lang].ToString()) + ":" + (Game.data.score - ScoreSabun).ToString();
				
				return;
			}
			
			
			// While the selected stage's ScoreSabun is negative, one light particle spawns near it
			// each frame, and the map's own ScoreSabun is not stepped.
			if( SelectStage != null && SelectStage.ScoreSabun < 0){
					var p = SelectStage.Sprite.Position + Board.Disp + Game.Instance.Random.NextVector2();
					var m = Game.Instance.Random.NextVector2() * Game.Instance.Random.NextFloat() * 10.0f;
					
					ShotManager.AddParticleLight(p, m, ClassTool.Color(255,255,255,255), 1.2f);					
			}else{
			
				// Steps larger than 10 move by 10 first; then one unit is taken from either side
				// (see ScoreSabun).
				if(ScoreSabun < -10)ScoreSabun += 10;
				if(ScoreSabun < 0)ScoreSabun ++;
				if(ScoreSabun > 10)ScoreSabun -= 10;
				
				if(ScoreSabun > 0){

					if((Game.SeFlag)&&((ScoreSabun % 25)==0))ClassTool.SoundSystem.Instance.Play("coin03.wav");
					
					ScoreSabun --;
				}
				
			}
			

			int su = 0;
            foreach (var c in Stages)
            {
				// Each stage is ticked on every non-modal frame, whichever branch ran above.
				c.Tick();
				if(c.Type==0)su+= c.Seisan;
			}
			

			
			ScoreLabel.Text = (Game.msg[1,Game.Lang].ToString()) + ":" + (Game.data.score - ScoreSabun).ToString();
			
			if(Game.StopFlag==false)UpdateInput(dt);
	        
			
		}
		
		/// <summary>
		/// Returns the stage whose sprite is nearest, but only within a distance of less than 50; a
		/// distance of exactly 50 misses. On ties the earlier stage in the list wins, and null
		/// means nothing is close enough.
		/// </summary>
		public Stage GetStageAtPosition(Vector2 position)
        {
			float leng = 50;
			Stage r = null;
            
            foreach(Stage c in Stages)
			{
				if(leng > (position - c.Sprite.Position).Length() ){
					
					leng = (position - c.Sprite.Position).Length();
					r = c;
				}
			}

			
			return r;
            
        }
		/// <summary>
		/// Stage selection reacts only to the frame a press begins, so holding a finger down does
		/// not retrigger it.
		/// </summary>
		public void UpdateInput(float dt)
        {

			Input2.TouchData inputData = Input2.Touch00;
			
			WasTouch = IsTouch;
			IsTouch = inputData.Down;
			Vector2 pos = inputData.Pos;
			
			
			Vector2 position = Game.Instance.GameScene.Camera.NormalizedToWorld(pos);
			var stage = GetStageAtPosition(position);
			

			GamePadData padInput = new GamePadData(); 

			if(IsTouch && (WasTouch == false)){
				if( stage != null){
					
					// Stages that are locked without the full version open a dialog with the store
					// button instead of the board.
					if( (Game.data.fullVersion == false)&&(stage.Lock == true)){
						
						ShowMessage(Game.msg[7,Game.Lang]);
						ClassTool.ClearButton(this);
						ClassTool.AddButton(this, Game.ButtonYes, 160, 64, 64, buttonStore, 0, 0, 0, Game.UIFontMap, Game.msg[9,Game.Lang], GamePadButtons.Circle);
						ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[3,Game.Lang], GamePadButtons.Triangle);
						return;
					}

					// kesai is true when at least one entry of Shop.MyShipList is non-null;
					// without one, the board is not entered.
					bool kesai = false;
					foreach (MyShip c in Shop.MyShipList){
						if(c!=null){
							kesai = true;
							break;
						}
					}
					
					
					if(kesai){
						SelectStage = stage;
						CrystalLockon.Position = SelectStage.Sprite.Position;

						CrystalLockon.Visible = true;
						CrystalLockon.Scale = new Vector2 ( 1.5f , 1.5f );
						
						// The marker shrinks from 1.5 to 0.75 over 0.7s and then hides itself.
						// GoBoard is called right away, not after the animation.
						var sc = new Sequence();
						
						sc.Add(new ScaleBy(new Vector2(0.5f , 0.5f ) , 0.7f));
						sc.Add(new CallFunc(()=>{CrystalLockon.Visible = false;}));
						CrystalLockon.RunAction(sc);
						
						Game.Instance.GoBoard(this);
					
					}else{
						ShowMessage(Game.msg[8,Game.Lang]);
						ClassTool.ClearButton(this);
						ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[16,Game.Lang], GamePadButtons.Circle);
					}
					
				}
				
			}
			
			
			if(Game.StopFlag==false)ClassTool.UpdateButton((int)position.X, (int)position.Y, IsTouch, padInput);
			
			
		}
		
		
	}
	
	/// <summary>
	/// A plain carrier for the Type and Seisan values that StageDatas reads from and writes to each
	/// stage.
	/// </summary>
	public class StageData{
		public int Type;
		public int Seisan;
		public StageData(){}
	}
}
