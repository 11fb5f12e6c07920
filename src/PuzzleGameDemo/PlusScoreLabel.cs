/*
 * Shows a temporary score label that waits, glides toward a target point, then hides; SetFont must
 * run first because it creates the label.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	public class PlusScoreLabel
	{
		public Label ScoreLabel;
		Vector2 goPos;
		int count;
		public void SetFont(FontMap map)
		{
			ScoreLabel = new Label();

			ScoreLabel.FontMap = map;

			ScoreLabel.Position = new Vector2 (100.0f, 100.0f);
			ScoreLabel.Color = ClassTool.Color (50, 155, 55, 155);
			ScoreLabel.HeightScale = 1.4f;
			ScoreLabel.Visible = false;
		}
		public void Set(string score, Vector2 pos, Vector2 go)
		{
			ScoreLabel.Text = score;
			count = 0;
			ScoreLabel.Position = pos;
			ScoreLabel.Visible = true;
			goPos = go;
		}
		public void Clear()
		{
			count = 0;
			ScoreLabel.Visible = false;
		}

		public void Move()
		{
			// Once count passes 130, each call covers a twentieth of the remaining gap, so the
			// label eases in: 100 units away moves 5, then 4.75.
			if (count > 130 && ScoreLabel.Visible) {

				ScoreLabel.Position += (goPos - ScoreLabel.Position) / 20.0f;
			}
			// Hiding stops the glide above; count keeps rising until Set or Clear resets it.
			if (count > 200) {
				ScoreLabel.Visible = false;
			}
			count++;

		}
	}
}
