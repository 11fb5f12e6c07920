/*
 * Holds the saved game state: the score, three six-slot formations stored as ship numbers with -1
 * for an empty slot, per-stage Seisan and Type values, and per-ship Lock, Info and Level arrays.
 * The list properties turn these arrays into MyShip or StageData lists and write such lists back,
 * so callers work with objects while only plain arrays are stored. Serialization goes through
 * ISerializable: GetObjectData writes each field under a name, and the SerializationInfo
 * constructor reads the same names back.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace PuzzleGameDemo
{
    [Serializable()]
    public class Data : ISerializable
    {
        public int Version;
        public int score;
        public int[] No;
        public int[] LeftNo;
        public int[] RightNo;
        /// <summary>
        /// Builds a new list on every read, so changing the returned list does not touch No; assign
        /// the list back through the setter. Example: No = {3, -1, ...} gives [MyShip(3), null,
        /// ...]. The setter reads exactly six entries, throws if the list holds fewer, and stores a
        /// null entry as -1.
        /// </summary>
        public List<MyShip> MyShipList
        {
            get
            {
                List<MyShip> m = new List<MyShip>();
                m.Clear();
                for (int i = 0; i < 6; i++)
                {
                    if (No[i] == -1)
                        m.Add(null);
                    else
                        m.Add(new MyShip(No[i]));
                }
                return m;
            }
            set
            {
                List<MyShip> m = value;
                for (int i = 0; i < 6; i++)
                {
                    if (m[i] == null)
                        No[i] = -1;
                    else
                        No[i] = m[i].No;
                }
            }
        }
        /// <summary>
        /// Same mapping as MyShipList, over LeftNo.
        /// </summary>
        public List<MyShip> LeftShipList
        {
            get
            {
                List<MyShip> m = new List<MyShip>();
                m.Clear();
                for (int i = 0; i < 6; i++)
                {
                    if (LeftNo[i] == -1)
                        m.Add(null);
                    else
                        m.Add(new MyShip(LeftNo[i]));
                }
                return m;
            }
            set
            {
                List<MyShip> m = value;
                for (int i = 0; i < 6; i++)
                {
                    if (m[i] == null)
                        LeftNo[i] = -1;
                    else
                        LeftNo[i] = m[i].No;
                }
            }
        }
        /// <summary>
        /// Same mapping as MyShipList, over RightNo.
        /// </summary>
        public List<MyShip> RightShipList
        {
            get
            {
                List<MyShip> m = new List<MyShip>();
                m.Clear();
                for (int i = 0; i < 6; i++)
                {
                    if (RightNo[i] == -1)
                        m.Add(null);
                    else
                        m.Add(new MyShip(RightNo[i]));
                }
                return m;
            }
            set
            {
                List<MyShip> m = value;
                for (int i = 0; i < 6; i++)
                {
                    if (m[i] == null)
                        RightNo[i] = -1;
                    else
                        RightNo[i] = m[i].No;
                }
            }
        }
        public int[] Seisan;
        public int[] Type;
        /// <summary>
        /// Pairs Seisan[i] with Type[i] into one StageData per stage; the setter splits them back
        /// and needs at least Game.STAGE_COUNT entries.
        /// </summary>
        public List<StageData> MyStageList
        {
            get
            {
                List<StageData> m = new List<StageData>();
                m.Clear();
                for (int i = 0; i < Game.STAGE_COUNT; i++)
                {
                    StageData n = new StageData();
                    n.Seisan = Seisan[i];
                    n.Type = Type[i];
                    m.Add(n);
                }
                return m;
            }
            set
            {
                List<StageData> m = value;
                for (int i = 0; i < Game.STAGE_COUNT; i++)
                {
                    Seisan[i] = m[i].Seisan;
                    Type[i] = m[i].Type;
                }

            }
        }
        public bool fullVersion;
        /// <summary>
        /// Sizes every array; the three slot arrays start as zeros, which the list getters read as
        /// ship number 0 rather than as empty slots.
        /// </summary>
        public Data()
        {
            No = new int[6];
            LeftNo = new int[6];
            RightNo = new int[6];
            Lock = new bool[Game.MAX_SHIP_COUNT];
            Info = new bool[Game.MAX_INFO_COUNT];
            Seisan = new int[Game.STAGE_COUNT];
            Type = new int[Game.STAGE_COUNT];

            // Every ship starts at level 1.
            Level = new int[Game.MAX_SHIP_COUNT];
            for (int i = 0; i < Level.Length; i++)
            {
                Level[i] = 1;
            }
        }
        public bool[] Lock;
        public bool AllClear;
        public bool[] Info;
        public int[] Level;
        /// <summary>
        /// Write-only: copies the Lock flag of the first Game.SHIP_COUNT ships, while the remaining
        /// entries of Lock, up to Game.MAX_SHIP_COUNT, keep their values.
        /// </summary>
        public Ship[] ShipList
        {
            set
            {
                Ship[] m = value;
                for (int i = 0; i < Game.SHIP_COUNT; i++)
                {
                    this.Lock[i] = m[i].Lock;
                }
            }
        }
        /// <summary>
        /// Reads each entry under the name GetObjectData wrote, so renaming a key on one side makes
        /// GetValue fail for data written under the other name. The arrays keep whatever length was
        /// saved, not the sizes the parameterless constructor sets.
        /// </summary>
        public Data(SerializationInfo info,
        StreamingContext context)
        {
            //情報の取り出し  
            score = (int)info.GetValue("score", typeof(int));
            No = (int[])info.GetValue("No", typeof(int[]));
            LeftNo = (int[])info.GetValue("LeftNo", typeof(int[]));
            RightNo = (int[])info.GetValue("RightNo", typeof(int[]));
            fullVersion = (bool)info.GetValue("fullVersion", typeof(bool));
            Seisan = (int[])info.GetValue("Seisan", typeof(int[]));
            Type = (int[])info.GetValue("Type", typeof(int[]));
            Lock = (bool[])info.GetValue("Lock", typeof(bool[]));
            Info = (bool[])info.GetValue("Info", typeof(bool[]));
            Level = (int[])info.GetValue("Level", typeof(int[]));
            AllClear = (bool)info.GetValue("AllClear", typeof(bool));
        }
        //シリアライズ時に呼び出される  
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //以下のタイプを付属指せる AddValue(<変数名>,controlle,typeof(<変数の型>));
            try
            {
                info.AddValue("score", score, typeof(int));
                info.AddValue("No", No, typeof(int[]));
                info.AddValue("LeftNo", LeftNo, typeof(int[]));
                info.AddValue("RightNo", RightNo, typeof(int[]));
                info.AddValue("fullVersion", fullVersion, typeof(bool));
                info.AddValue("Seisan", Seisan, typeof(int[]));
                info.AddValue("Type", Type, typeof(int[]));
                info.AddValue("Lock", Lock, typeof(bool[]));
                info.AddValue("Info", Info, typeof(bool[]));
                info.AddValue("Level", Level, typeof(int[]));
                info.AddValue("AllClear", AllClear, typeof(bool));
            }
            catch (Exception e)
            {
                // Only the message is printed and the error goes no further, so serialization goes
                // on with just the entries added before the failure.
                Console.WriteLine(e.Message);
            }

        }
    }
}
