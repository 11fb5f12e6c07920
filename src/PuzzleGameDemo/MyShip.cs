
/*
 * Wraps a single ship number for use in formation slot lists.
 */
namespace PuzzleGameDemo
{
    public class MyShip
    {
        public int No;

        public MyShip(int no)
        {
            No = no;
        }
    }
}
