// Stand-ins for two outside samples that the game names. SampleSprite is only the type of the
// field Shot.sprite. Scoreboard is the scene of a score-server sample: a plain UI scene here,
// with no server behind it.
using Sce.PlayStation.HighLevel.UI;

namespace Sample
{
	public class SampleSprite
	{
	}
}

namespace ScoreboardSample
{
	public class Scoreboard : Scene
	{
		public Scoreboard()
		{
			Label title = new Label();
			title.Text = "Scoreboard";
			title.SetPosition(20, 20);
			title.SetSize(320, 36);
			RootWidget.AddChildLast(title);
		}
	}
}
