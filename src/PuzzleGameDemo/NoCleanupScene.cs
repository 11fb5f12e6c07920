using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	/// <summary>
	/// Class to subclass from Scene which doesn't cleanup everything when OnExit is
	/// called.  Intended to be used as base class for your override if it doesn't
	/// stop the scene
	/// </summary>
	public class NoCleanupScene : Scene
	{
		/// <summary>
		/// Scene whose OnExit only stops actions and skips the base cleanup, so children and state
		/// survive a scene switch and can be re-entered.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter ();
		}
		
		public override void OnExit()
		{
			// base.OnExit is deliberately not called; calling it would run the full cleanup this
			// class exists to avoid.
			StopAllActions();
		}
	}
}
