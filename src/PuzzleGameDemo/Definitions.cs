/*
 * Shared enums for button input kinds, movement patterns and weapons, plus two callback delegate
 * shapes, one taking an int index and one taking nothing.
 */
using Sce.PlayStation.Core;

namespace PuzzleGameDemo
{
	// DEFINITION OF BUTTON KIND *//
    //ボタンの種類
	public enum ButtonType
	{
        Normal, //通常 押上下
		Tap,    //タップ式
		Switch, //１ボタンタップ […]切り替え式
		Power,  //チャージ式
		Flick  //フリック式
	}

    /// <summary>
    /// Stored as a byte, so members number from zero in declaration order.
    /// </summary>
    public enum MovePattern : byte
    {
        STOP,
        CONTACT,
        FLY,

        TAIRETU,

        RUN,

        BOSS,

        JUMP,
        G,
        NONE,
        SENKAN,
        BULLET,
    }

    /// <summary>
    /// Byte-backed; the 21 members run from CANNON at 0 to BASEKAKU at 20.
    /// </summary>
    public enum Weapon : byte
    {
        CANNON,
        LASER,
        REPAIR,
        SHIELD,
        MLASER,
        MISSILE,
        BOM,
        AIRCRAFT,
        PARALYSIS,
        GATLING,
        PHOTON,
        KAMIKAZE,
        TORPEDO,
        KAITEN,
        BIGCANNON,
        BOOST,
        GUN,
        MISSILE2,
        BASEBOM,
        BASELASER,
        BASEKAKU
    }

    // Delegates

    public delegate void delegateButton(int index);
    public delegate void delegateAction();
}
