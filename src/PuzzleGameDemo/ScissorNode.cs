/*
 * A node that clips drawing to a fixed rectangle. During PushTransform it saves the current
 * scissor rectangle and installs its own; PopTransform puts the saved one back. Its children are
 * drawn between these two calls, so they are clipped to the rectangle.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	public class ScissorNode : Node
	{
		ImageRect desired;	//とても取ず出したい描画エリア 
		ImageRect restore;	//戻したい描画エリア変更する前の実画面のサイズ

		//channgeRect：実画面レイアウトを変化させたい left:実画面左端位置(0～実画面横幅)
		//									top:実画面上端位置(0～実画面縦幅)
		//									width：何ピクセルの横幅か0～実画面横幅までで指定
		//									height：何ピクセルの縦幅か0～実画面縦幅までで指定
		public ScissorNode (int x, int y, int w, int h)
		{
			desired = new ImageRect (x, y, w, h);	//取り出したい描画エリアの生産
			// Until PushTransform has run once, restore holds the desired rectangle, so a pop
			// without a push re-applies the clip instead of clearing it.
			restore = desired;	//戻したい描画エリアも最初は同じにしておく
		}

		//変化前の実画面のサイズをとっておきどこでもここにかけないようにpushする。
		//ここから先の描画が全て制限がかかった描画になる(restore)
		public override void PushTransform ()
		{
			base.PushTransform ();
			// Saving whatever scissor is active, instead of assuming the full screen, lets nested
			// scissor nodes restore their parent's clip when they pop.
			restore = Director.Instance.GL.Context.GetScissor ();	//実画面位置置き換え前の描画エリア取得
			Director.Instance.GL.Context.SetScissor (desired);	//実画面位置の置き換え
		}

		//制限をかけた描画を解除する。
		//直前にかけた制限をはずして実画面のサイズで全描画する（スクロール領域1つあたりの描画が
		//全部終了するまで大元の親ノード（実画面に直接書かれたノード）が終了しないので
		//その間はすべて制限がかかった領域に描画されることになる。
		public override void PopTransform ()
		{
			// The teardown runs in reverse of the push: the scissor is restored before the base
			// transform is popped.
			Director.Instance.GL.Context.SetScissor (restore);	//描画エリア固定終了
			base.PopTransform ();
		}
	}
}
