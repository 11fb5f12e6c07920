/*
 * Collects (y, no) pairs in the order SetP adds them; duplicate pairs are kept.
 */
using System.Collections.Generic;

namespace PuzzleGameDemo
{
	public class EnemyPos
	{
		public List<P> p = new List<P> ();

		public EnemyPos ()
		{
			p.Clear ();
		}

		public void SetP (int y1, int n)
		{
			P tmp;
			tmp.y = y1;
			tmp.no = n;
			p.Add (tmp);
		}

		public struct P
		{
			public int y;
			public int no;
		}
	}
}
