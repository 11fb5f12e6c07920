/*
 * Describes one ship type: its stats, weapon list, animation range and movement settings, plus the
 * counters that drive its attacks. Each Action call first handles the crystal's paralysis and
 * shield timers, then, while a target is held, advances the selected weapon's cycle and spawns
 * shots and effects through the board's ShotManager. A cycle ends when Action sets the caller's
 * target reference to null. InterCount spaces shots within a cycle, AttackCount times the cycle,
 * and InterCount2 and AttackCount2 time the status effects; Init clears all four.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.JsonHelper;

namespace PuzzleGameDemo
{
    public class Ship
    {
        public string Name;
        public string Comment;

        public int No;      //インデックス番号
        public int Type;    //艦内タイプ
        public int Life;    //最大耐久値
        public float Rot;   //旋回速度
        public float Trun;  //機動力
        public float Range; //攻撃射程範囲
        public List<Weapon> WpnNo;  //武器のインデックス
        /// <summary>
        /// A weapon fires only once InterCount is below zero and then reloads it, so reloading to N
        /// leaves N+1 calls between shots. InterCount2 spaces the paralysis and shield effects the
        /// same way, while AttackCount2 times how long those effects last.
        /// </summary>
        public int InterCount;
        public int InterCount2;
        /// <summary>
        /// Counts calls within the current weapon cycle; each weapon ends its cycle once this
        /// passes that weapon's limit.
        /// </summary>
        public int AttackCount;
        public int AttackCount2;
        public int Kane;   //お金(魔力)
        public int Cost;   //コスト
        public int Armor;   //防御力(ダメージ軽減)
        /// <summary>
        /// Data.ShipList copies this flag into the saved Lock array.
        /// </summary>
        public bool Lock;      //ロック
        public bool TrialLock;      //トライアル時ロック

        /// <summary>
        /// Kept between calls: AIRCRAFT stores its spawn point here at the start of a cycle and
        /// uses it 41 calls later, while the laser and bomb weapons reuse it as a scratch
        /// direction.
        /// </summary>
        Vector2 tpoint;

        //ID(テクスチャ)//
        public int Tai;

        public int hitSize;
        public bool hitBack;
        public MovePattern movePattern;
        public bool zenFlag;
        public int anmStart;
        public int anmEnd;
        public int anmWait;
        public int anmZero;
        public bool EndLostFlag;
        public float Gansoku;

        /// <summary>
        /// MemberwiseClone is shallow: the copy gets its own numbers and counters but shares the
        /// WpnNo list, so AddAttack on a clone also changes the original's weapons.
        /// </summary>
        public Ship Clone()
        {
            return (Ship)MemberwiseClone();
        }

        /// <summary>
        /// Defaults for a ship with no weapons; Lock starts true.
        /// </summary>
        public Ship()
        {
            Rot = 0.02F;
            hitSize = 15;
            Trun = 10;
            Life = 1000;
            Kane = 100;
            Armor = 0;
            Lock = true;
            Gansoku = 0.99F;
            hitBack = true;
            Range = 100;
            movePattern = MovePattern.CONTACT;
            WpnNo = new List<Weapon>();
        }
        public void AddAttack(Weapon no)
        {
            WpnNo.Add(no);
        }
        /// <summary>
        /// Zeroing InterCount makes the first check of InterCount &lt; 0 fail, so a freshly
        /// initialised ship fires on its second call, not its first.
        /// </summary>
        public void Init()
        {
            InterCount = 0;
            InterCount2 = 0;
            AttackCount = 0;
            AttackCount2 = 0;
        }
        public void SetAnm(int start, int end, int wait)
        {
            anmWait = wait;
            anmStart = start;
            anmEnd = end;
        }
        /// <summary>
        /// The no argument indexes WpnNo and must be valid whenever the list is non-empty;
        /// attackPos is used only by GUN. TagetCrystal is passed by reference so the method can end
        /// an attack by setting it to null.
        /// </summary>
        public void Action(Crystal crystal, ref Crystal TagetCrystal, int no, Vector2 attackPos)
        {
            // While paralysed, no weapon runs: a spark effect appears every 21 calls, and once
            // AttackCount2 passes 40 the paralysis, the target and both attack counters are
            // cleared. Example: with AttackCount2 at 0 when paralysis starts, it is cleared on the
            // 41st call.
            if (crystal.Para)
            {
                if (InterCount2 < 0)
                {
                    Game.Instance.Board.ShotManager.AddParticleParalysisEf(crystal.pos +
                        Game.Instance.Random.NextVector2() * 10.0f,
                            Vector2.Zero, ClassTool.Color(222, 222, 220, 196), 1.0f);
                    InterCount2 = 20;

                }
                InterCount2--;
                AttackCount2++;
                if (AttackCount2 > 40)
                {
                    AttackCount = 0;
                    TagetCrystal = null;
                    AttackCount2 = 0;
                    crystal.Para = false;
                }
                return;
            }
            // The shield effect repeats every 21 calls, and the shield drops once AttackCount2,
            // which grows on every unparalysed call below, passes 100.
            if (crystal.Shield)
            {
                if (InterCount2 < 0)
                {
                    Game.Instance.Board.ShotManager.AddParticleShield(crystal.pos,
                            Vector2.Zero, ClassTool.Color(222, 222, 220, 196), 1.5f, crystal);
                    InterCount2 = 20;

                }
                InterCount2--;
                if (AttackCount2 > 100)
                {
                    crystal.Shield = false;
                }
            }
            AttackCount2++;
            // With no target only the status timers advance; the weapon counters stay where they
            // are.
            if (TagetCrystal == null)
                return;

            // A ship with no weapons drops any target at once.
            if (WpnNo.Count == 0)
            {
                TagetCrystal = null;

                return;

            }
            // Each case acts while AttackCount is inside its window, then resets the count to 0
            // and clears the target once it passes the case's limit. Where the increment follows
            // the reset, the next cycle begins at 1, so checks for AttackCount == 0 match only
            // after Init, a paralysis reset, or a reset with no increment after it.
            switch (WpnNo[no])
            {
                case Weapon.GATLING:
                    {
                        // Fires in bursts while AttackCount % 30 is above 7 and AttackCount is
                        // below 50, that is counts 8 to 29 and 38 to 49, one bullet every 4 calls
                        // because InterCount is reloaded to 3. Bullets start 16 units ahead along
                        // the facing angle r, with a small random offset, at speed 9 to 12.
                        if (InterCount < 0 && AttackCount % 30 > 7 && AttackCount < 50)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("gun00.wav");
                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(16) -
                                           crystal.pos);

                            Arrow = ClassTool.AddArrow(crystal.r, 1);
                            Game.Instance.Board.ShotManager.AddParticleGatling(
                                crystal.pos + ClassTool.AddArrow(crystal.r, 16) +
                                Game.Instance.Random.NextVector2(2),
                                Arrow * (Game.Instance.Random.Next() % 4 + 9),
                                ClassTool.Color(192, 192, 220, 196),
                                    0.5f, TagetCrystal, crystal);
                            InterCount = 3;

                        }
                        // The cycle runs until AttackCount reaches 141.
                        if (AttackCount > 140)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;

                        break;
                    }
                case Weapon.CANNON:
                    {
                        // One shell every 25 calls while AttackCount is below 60: from Init that
                        // gives counts 1, 26 and 51, three shells aimed along crystal.Fcs() at
                        // speed 5 to 9.
                        if (InterCount < 0 && AttackCount < 60)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("tai.wav");
                            Vector2 Arrow;
                            Arrow = ClassTool.AddArrow(crystal.Fcs(), 1);
                            Game.Instance.Board.ShotManager.AddParticleShot(
                                    crystal.pos +
                                    Game.Instance.Random.NextVector2(3),
                                    (Arrow) * (Game.Instance.Random.Next() % 5 + 5),
                                    ClassTool.Color(192, 192, 220, 196),
                                        0.5f, TagetCrystal, crystal);
                            InterCount = 24;

                        }
                        if (AttackCount > 150)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.BIGCANNON:
                    {
                        // Same pattern as CANNON with a 28-call gap, giving counts 1, 29 and 57,
                        // at speed 6 to 10; the cycle runs to 171.
                        if (InterCount < 0 && AttackCount < 60)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("tai.wav");
                            Vector2 Arrow;
                            Arrow = ClassTool.AddArrow(crystal.Fcs(), 1);
                            Game.Instance.Board.ShotManager.AddParticleBigShot(
                                    crystal.pos +
                                    Game.Instance.Random.NextVector2(2),
                                    (Arrow) * (Game.Instance.Random.Next() % 5 + 6),
                                    ClassTool.Color(192, 192, 220, 196),
                                        0.5f, TagetCrystal, crystal);
                            InterCount = 27;

                        }
                        if (AttackCount > 170)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.LASER:
                    {
                        // The charge effect plays at AttackCount 0, the beam is emitted on every
                        // call from 30 to 89 (60 calls), and the cycle ends past 210.
                        if (AttackCount == 0)
                        {
                            ClassTool.SoundSystem.Instance.Play("se_puu.wav");

                            Game.Instance.Board.ShotManager.AddParticleTame(crystal.pos + ClassTool.AddArrow(crystal.r, 18),
                                            Vector2.UnitY * 0.0f, ClassTool.Color(255, 255, 255, 255),
                                            9.0f);

                        }
                        // Refreshed every call, so the beam follows the current angle r.
                        tpoint = ClassTool.AddArrow(crystal.r, 1);
                        if (AttackCount >= 30 && AttackCount < 90)
                        {
                            if (AttackCount == 30)
                            {
                                ClassTool.SoundSystem.Instance.Play("se_ray.wav");
                            }
                            Game.Instance.Board.ShotManager.AddParticleLaser(crystal.pos + ClassTool.AddArrow(crystal.r, 32),
                                        tpoint * 32.0f, ClassTool.Color(192, 192, 220, 96),
                                            1f, TagetCrystal, crystal);

                        }
                        if (AttackCount > 210)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.BASELASER:
                    {
                        if (AttackCount == 0)
                        {
                            ClassTool.SoundSystem.Instance.Play("se_puu.wav");

                            Game.Instance.Board.ShotManager.AddParticleTame(crystal.pos + ClassTool.AddArrow(crystal.r, 18),
                                            Vector2.UnitY * 0.0f, ClassTool.Color(255, 255, 255, 255),
                                            9.0f);

                        }
                        tpoint = ClassTool.AddArrow(crystal.r, 1);
                        // No upper bound here: the beam is added before the reset check, so it
                        // runs on counts 30 to 91.
                        if (AttackCount >= 30)
                        {
                            if (AttackCount == 30)
                            {
                                ClassTool.SoundSystem.Instance.Play("se_ray.wav");
                            }
                            Game.Instance.Board.ShotManager.AddParticleBaseLaser(crystal.pos + ClassTool.AddArrow(crystal.r, 32),
                                        tpoint * 32.0f, ClassTool.Color(192, 192, 220, 96),
                                            1f, TagetCrystal, crystal);

                        }
                        if (AttackCount > 90)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.REPAIR:
                    {
                        if (AttackCount == 0)
                        {

                            // At full life the attack is dropped before AttackCount moves, so it
                            // stays 0 and the life check runs again on the next target.
                            if (crystal.life >= crystal.Ship.Life)
                            {
                                AttackCount = 0;
                                TagetCrystal = null;

                                break;
                            }
                            else
                            {

                                if (Game.SeFlag)
                                    ClassTool.SoundSystem.Instance.Play("se_tame.wav");

                                // The healing itself is this one AddLife(50) at the start of the
                                // cycle; afterwards only repair particles follow, every 6 calls
                                // while AttackCount is below 20, scattered at a random offset
                                // scaled by 60.
                                crystal.AddLife(50);
                            }
                        }
                        if (AttackCount < 20 && InterCount < 0)
                        {
                            Game.Instance.Board.ShotManager.AddParticleRepair(
                                crystal.pos + Game.Instance.Random.NextVector2() * 60.0f,
                                Vector2.Zero, ClassTool.Color(192, 192, 220, 155),
                                1f, crystal);
                            InterCount = 5;

                        }
                        InterCount--;


                        if (AttackCount > 200)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.SHIELD:
                    {
                        if (AttackCount == 0)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("power.wav");

                            crystal.Shield = true;
                            crystal.Ship.AttackCount2 = 0;
                        }
                        AttackCount++;
                        // AttackCount is incremented before this check, so the reset leaves it at
                        // 0 and the next target raises the shield again.
                        if (AttackCount > 170)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                            break;
                        }
                        break;
                    }
                case Weapon.MLASER:
                    {
                        if (AttackCount == 0)
                        {
                            ClassTool.SoundSystem.Instance.Play("se_puu.wav");

                            Game.Instance.Board.ShotManager.AddParticleTame(
                                            crystal.pos + ClassTool.AddArrow(crystal.r, 24),
                                            Vector2.UnitY * 0.0f, ClassTool.Color(255, 255, 255, 255),
                                            9.0f);

                        }
                        // From 30 on, a beam is emitted every call, but its direction is re-picked
                        // only at 30 and at multiples of 20 (40, 60, 80), so each aim holds for up
                        // to 20 calls. Counts 30 and 80 give an offset of 0, and 60 gives -pi/5.
                        // The cycle ends at 90, after that call's beam.
                        if (AttackCount >= 30)
                        {

                            if (AttackCount % 20 == 0 || AttackCount == 30)
                            {
                                ClassTool.SoundSystem.Instance.Play("se_ray.wav");
                                // At the first beam and every 20 frames picks an angle offset of
                                // -1, 0 or +1 times pi/5 from facing. Example: count 40 gives
                                // (2 % 3) - 1 = 1, i.e. +pi/5.
                                tpoint = ClassTool.AddArrow(crystal.r + (((AttackCount / 20) %3) - 1) * ClassTool.pi / 5, 1);


                            }
                            Game.Instance.Board.ShotManager.AddParticleLaser(crystal.pos + ClassTool.AddArrow(crystal.r, 32),
                                        tpoint * 32.0f, ClassTool.Color(192, 192, 220, 96),
                                            1f, TagetCrystal, crystal);

                        }
                        if (AttackCount >= 90)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.MISSILE:
                    {
                        // A missile every 19 calls while AttackCount is below 40 (counts 1, 20 and
                        // 39 from Init), aimed at the target's position jittered by
                        // NextVector2(6), at speed 5 or 6.
                        if (InterCount < 0 && AttackCount < 40)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("se_miss.wav");

                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(6) -
                                           crystal.pos);
                            Arrow = Arrow.Normalize();
                            Game.Instance.Board.ShotManager.AddParticleMiss(
                                    crystal.pos,
                                    (Arrow) * (Game.Instance.Random.Next() % 2 + 5),
                                    ClassTool.Color(255, 255, 255, 255),
                                        0.5f, TagetCrystal, crystal);
                            InterCount = 18;


                        }
                        if (AttackCount > 230)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.TORPEDO:
                    {
                        // Every 66 calls while AttackCount is below 100, that is counts 1 and 67,
                        // two torpedoes are launched with the values 0 and 180 from i * 180; the
                        // cycle ends past 255.
                        if (InterCount < 0 && AttackCount < 100)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("se_miss.wav");

                            for (int i = 0; i < 2; i++)
                            {
                                var Arrow = (TagetCrystal.pos +
                                              Game.Instance.Random.NextVector2(6) -
                                               crystal.pos);
                                Arrow = Arrow.Normalize();

                                Game.Instance.Board.ShotManager.AddParticleTorpedo(
                                        crystal.pos,
                                        i * 180,
                                        ClassTool.Color(255, 255, 255, 255),
                                            0.5f, TagetCrystal, crystal);

                            }
                            InterCount = 65;


                        }
                        if (AttackCount > 255)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.BASEKAKU:
                    {
                        // A single Kaku shot at AttackCount 0; after that the cycle only holds the
                        // target until the count passes 355.
                        if (AttackCount == 0)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("se_miss.wav");

                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(6) -
                                           crystal.pos);
                            Arrow = Arrow.Normalize();


                            Game.Instance.Board.ShotManager.AddParticleKaku(
                                    crystal.pos,
                                    0,
                                    ClassTool.Color(255, 255, 255, 255),
                                        1f, TagetCrystal, crystal);
                        }

                        if (AttackCount > 355)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.KAITEN:
                    {
                        // One torpedo with the value 180 every 36 calls while AttackCount is below
                        // 100: counts 1, 37 and 73.
                        if (InterCount < 0 && AttackCount < 100)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("se_miss.wav");

                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(6) -
                                           crystal.pos);
                            Arrow = Arrow.Normalize();

                            Game.Instance.Board.ShotManager.AddParticleTorpedo(
                                    crystal.pos,
                                    180f,
                                    ClassTool.Color(255, 255, 255, 255),
                                        0.5f, TagetCrystal, crystal);

                            InterCount = 35;


                        }
                        if (AttackCount > 250)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.PHOTON:
                    {
                        // Photon shots every 16 calls while AttackCount is below 30, so counts 1
                        // and 17, at speed 5 or 6 toward the jittered target.
                        if (InterCount < 0 && AttackCount < 30)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("noise08.wav");

                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(16) -
                                           crystal.pos);
                            Arrow = Arrow.Normalize();
                            Game.Instance.Board.ShotManager.AddParticlePhoton(
                                    crystal.pos,
                                    (Arrow) * (Game.Instance.Random.Next() % 2 + 5),
                                    ClassTool.Color(255, 255, 255, 255),
                                        1f, TagetCrystal, crystal);
                            InterCount = 15;


                        }
                        if (AttackCount > 100)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.BASEBOM:
                    {

                        // Triggers at AttackCount 1, so it still fires when a cycle starts from 1
                        // after a reset. The 21 bombs take offsets (i - 10) * pi/10, from -pi to
                        // +pi: a full ring whose two end bombs share one direction.
                        if (AttackCount == 1)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("ShotB11.wav");
                            for (int i = 0; i < 21; i++)
                            {
                                tpoint = ClassTool.AddArrow(crystal.r + (i - 10) * ClassTool.pi / 10, 1);
                                Game.Instance.Board.ShotManager.AddParticleBom(
                                        crystal.pos,
                                    tpoint * 4.0f,
                                        ClassTool.Color(255, 255, 255, 255),
                                            1.5f, TagetCrystal, crystal);
                            }

                        }
                        if (AttackCount >= 60)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.BOM:
                    {

                        // Three bombs at offsets -pi/5, 0 and +pi/5 around the facing angle, all
                        // fired in the single call at AttackCount 1.
                        if (AttackCount == 1)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("ShotB11.wav");
                            for (int i = 0; i < 3; i++)
                            {
                                tpoint = ClassTool.AddArrow(crystal.r + (i - 1) * ClassTool.pi / 5, 1);
                                Game.Instance.Board.ShotManager.AddParticleBom(
                                        crystal.pos,
                                    tpoint * 4.0f,
                                        ClassTool.Color(255, 255, 255, 255),
                                            0.5f, TagetCrystal, crystal);
                            }

                        }
                        if (AttackCount >= 60)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;

                        break;
                    }
                case Weapon.AIRCRAFT:
                    {
                        if (AttackCount == 0)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("warp02.wav");
                            // The spawn point, a random offset scaled by 240 from the ship, stays
                            // in tpoint for the whole cycle.
                            tpoint = crystal.pos + Game.Instance.Random.NextVector2() * 240f;

                        }
                        // Call-in effects at that point every 6 calls while AttackCount is below
                        // 40.
                        if (InterCount < 0 && AttackCount < 40)
                        {
                            Game.Instance.Board.ShotManager.AddParticleCall(
                                    tpoint,
                                Vector2.Zero,
                                    ClassTool.Color(192, 192, 220, 155),
                                        5f, crystal);
                            InterCount = 5;

                        }
                        InterCount--;


                        // At count 41, the first crystal in Board.Crystals with life at or below 0
                        // is reused: it gets a copy of Board.Ship[1], a type from RandomizeType
                        // with this crystal's Type, and the stored position. If no crystal is
                        // dead, nothing appears.
                        if (AttackCount > 40)
                        {
                            foreach (var o in Game.Instance.Board.Crystals)
                            {
                                if (o.life <= 0)
                                {
                                    o.Ship = Board.Ship[1].Clone();
                                    o.RandomizeType(crystal.Type, 1);
                                    o.pos = tpoint;
                                    break;
                                }
                            }
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.PARALYSIS:
                    {
                        // One paralysis shot every 51 calls while AttackCount is below 80, so
                        // counts 1 and 52, at speed 3 to 6.
                        if (InterCount < 0 && AttackCount < 80)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("ShotB11.wav");
                            var Arrow = (TagetCrystal.pos +
                                          Game.Instance.Random.NextVector2(16) -
                                           crystal.pos);
                            Arrow = Arrow.Normalize();

                            Game.Instance.Board.ShotManager.AddParticleParalysis(
                                    crystal.pos + Game.Instance.Random.NextVector2(6),
                                    (Arrow) * (Game.Instance.Random.Next() % 4 + 3),
                                    ClassTool.Color(192, 192, 220, 196),
                                        0.5f, TagetCrystal, crystal);
                            InterCount = 50;


                        }
                        if (AttackCount > 140)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.KAMIKAZE:
                    {
                        // Fires nothing; it only holds the target for 41 calls.
                        if (AttackCount > 40)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.BOOST:
                    {
                        if (AttackCount == 0)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("eco00.wav");

                        }
                        // Adds a boost trail and a burst of 7 particles on every call of the
                        // cycle; the burst's size value grows with Board.boostLevel.
                        Game.Instance.Board.ShotManager.AddParticleBoost(
                                crystal.pos,
                                    crystal.r,
                                    ClassTool.Color(222, 222, 220, 196),
                                        8f, crystal);

                        Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst(
                        7,
                        crystal.pos,
                        Vector2.UnitY * 0,
                        ClassTool.Color(255, 20, 20, 128),
                        6 + Board.boostLevel,
                        1
                        );

                        // The length grows with boostLevel: at level 2 the cycle ends once
                        // AttackCount passes 12, so counts 0 to 13 each emit effects.
                        if (AttackCount > 8 + Board.boostLevel*2)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        break;
                    }
                case Weapon.GUN:
                    {
                        // Aims at attackPos rather than at the target, taking the angle from
                        // GetArrow. With no window, a bullet leaves every 4 calls until the reset
                        // past 8 (counts 1, 5 and 9 from Init), at speed 12 to 14.
                        if (InterCount < 0)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("gun00.wav");
                            var edAngle = ClassTool.GetArrow(crystal.pos, attackPos);
                            Game.Instance.Board.ShotManager.AddParticleGatling(
                                crystal.pos + ClassTool.AddArrow(crystal.r, 32) +
                                Game.Instance.Random.NextVector2(4),
                                ClassTool.AddArrow(edAngle,
                                    (Game.Instance.Random.Next() % 3) + 12),
                                ClassTool.Color(192, 192, 220, 196),
                                    1, crystal);
                            InterCount = 3;

                        }
                        if (AttackCount > 8)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;
                    }
                case Weapon.MISSILE2:
                    {
                        // Shots every 19 calls while AttackCount is below 40 (counts 1, 20 and
                        // 39); the cycle ends past 80.
                        if (InterCount < 0 && AttackCount < 40)
                        {
                            if (Game.SeFlag)
                                ClassTool.SoundSystem.Instance.Play("se_miss.wav");

                            // Picks, among living crystals other than Board.player, the one
                            // nearest to the player's AttackPos and closer than 200 units. The
                            // photon is given that crystal as its target, while its starting
                            // direction still points toward TagetCrystal.
                            float dmin = 200;
                            Crystal dc = null;
                            foreach (var ad in Game.Instance.Board.Crystals)
                            {
                                if (ad != Board.player)
                                {
                                    var dDis = ad.pos - Board.player.AttackPos;
                                    if (dDis.Length() < dmin && ad.life > 0)
                                    {
                                        dc = ad;
                                        dmin = (ad.pos - Board.player.AttackPos).Length();
                                    }
                                }
                            }

                            // Runs once, giving one photon per shot.
                            for (int i = 0; i < 1; i++)
                            {
                                var Arrow = (TagetCrystal.pos +
                                              Game.Instance.Random.NextVector2(16) -
                                               crystal.pos);
                                Arrow = Arrow.Normalize();

                                Game.Instance.Board.ShotManager.AddParticlePhoton(
                                        crystal.pos,
                                        (Arrow) * (Game.Instance.Random.Next() % 2 + 5),
                                        ClassTool.Color(255, 255, 255, 255),
                                            1f, dc, crystal);

                            }
                            InterCount = 18;


                        }
                        if (AttackCount > 80)
                        {
                            AttackCount = 0;
                            TagetCrystal = null;

                        }
                        AttackCount++;
                        InterCount--;
                        break;

                    }
            }
        }

    }
}
