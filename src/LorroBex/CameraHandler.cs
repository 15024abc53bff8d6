/*
 * Drives the single shared game camera from static state. Update picks a mode from the current
 * game state, or leaves the camera alone when cGame.devcam is set. Each mode writes a focus, a
 * position and a field of view to cGame.s_xCamera. The battle, scoreboard and setup modes ease the
 * stored cameraPos, cameraFocus and tFieldofView toward targets by a fixed fraction per call, so
 * how fast they move depends on the update rate. The end-screen mode and the player, mine and
 * missile close-ups place the camera outright, the orbiting ones using the angle fTime. init must
 * run before the first Update to seed the eased values.
 */
using System;
using Xen;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class CameraHandler
    {
        /// <summary>
        /// Shake requests raised by doShake, doShake2 and doShake3. BattleMode clears each one when
        /// its timer runs out, so a flag raised while another mode is active waits until battle
        /// mode runs.
        /// </summary>
        public static bool CameraShake1 = false;
        public static bool CameraShake2 = false;
        public static bool CameraShake3 = false;

        /// <summary>
        /// These carry over between calls: the eased modes move them a fraction of the way toward
        /// their targets on each call, so init has to give them starting values.
        /// </summary>
        static Vector3 cameraPos;
        public static Vector3 cameraFocus;
        static float tFieldofView;

        /// <summary>
        /// Scoreboard targets for focus, position and field of view, the last in degrees.
        /// </summary>
        public static Vector3 SBFocus;
        static Vector3 SBPos;
        static float SBFov;
        /// <summary>
        /// Seconds a shake has run; one timer is shared by all three shake flags.
        /// </summary>
        static float shakeTTL;
        /// <summary>
        /// Orbit angle in radians for WinningMode, MissileCam and UltraCam. Update resets it to 0
        /// in every state except SuddenDeath and EndScreen, where it grows by 0.5 and 0.4 times the
        /// frame time.
        /// </summary>
        static float fTime = 0f;
        
        /// <summary>
        /// Subjects of the close-up cameras. Each must be set before the matching method is called,
        /// since reading Transform from null throws a NullReferenceException.
        /// </summary>
        public static Player xPlayer;
        public static RemoteMineEntity xRemote;
        public static MissileEntity xMissile;
        /// <summary>
        /// Offsets of the melee camera from the player, chosen in MeleeCam from the melee count;
        /// init resets them to zero.
        /// </summary>
        static float m_fMeleeCamX = 0f;
        static float m_fMeleeCamY = 0f;
        static float m_fMeleeCamZ = 0f;
        public static void init()
        {
            // Points the camera straight away so it has a view before the first Update; the eased
            // fields below start from their own values, not from this view.
            cGame.s_xCamera.LookAt(new Vector3(2000, 0.0f, 800),
            new Vector3(2000, 2000, 2500), Vector3.Up);

            cameraPos = new Vector3(1500.0f, 2000.0f, 3750.0f);
            cameraFocus = new Vector3(1500.0f, 0.0f, 500.0f);
            cameraFocus = new Vector3(1500.0f, 100.0f, 1500.0f);
            
            SBFocus = new Vector3(1500.0f, 2000.0f, 1300.0f);
            SBPos = new Vector3(1500.0f, 2000.0f, 3750.0f);
            SBFov = 26.0f;

            // Field of view in degrees; it is converted to radians only when handed to the
            // projection.
            tFieldofView = 55.0f;
            fTime = 0f;
            m_fMeleeCamX = 0f;
            m_fMeleeCamY = 0f;
            m_fMeleeCamZ = 0f;
        }

        public static void Update(UpdateState p_xState)
        {
            
            // In dev-camera mode the camera is not moved; only the field of view is reset.
            if (cGame.devcam == true)
            {
                fTime = 0f;
                cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(55.0f);
                return;
            }
            if (State.GetGameState() == State.GameState.GamePlay)
            {
                fTime = 0f;
                BattleMode(p_xState);
            }
            else if (State.GetGameState() == State.GameState.ScoreBoard)
            {
                fTime = 0f;
                ScoreBoardMode(p_xState);
            }
            else if (State.GetGameState() == State.GameState.GamePlaySetting)
            {
                fTime = 0f;
                GamePlaySettingMode(p_xState);
            }
            else if (State.GetGameState() == State.GameState.SuddenDeath)
            {
                fTime += p_xState.DeltaTimeSeconds * 0.5f;
                BattleMode(p_xState);
            }
            else if (State.GetGameState() == State.GameState.EndScreen)
            {
                // At 0.4 radians per second the winner orbit takes about 15.7 seconds per full
                // turn (2π / 0.4).
                fTime += p_xState.DeltaTimeSeconds * 0.4f;
                WinningMode(p_xState);
            }
        }

        public static void GamePlaySettingMode(UpdateState p_xState)
        {
            // Closes 2% of the field-of-view gap and 3% of the focus gap per call. For example,
            // going from 55° toward 26°, the first step gives 54.42°. The position is not moved,
            // so the camera turns toward the scoreboard focus from where it stands.
            tFieldofView += (SBFov - tFieldofView) * 0.02f;
            cameraFocus += (SBFocus - cameraFocus) * 0.03f;

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(tFieldofView);
        }

        public static void ScoreBoardMode(UpdateState p_xState)
        {
            // Same easing as the setup mode, but the position also closes 3% of its gap to SBPos
            // per call.
            tFieldofView += (SBFov - tFieldofView) * 0.02f;
            cameraPos += (SBPos - cameraPos) * 0.03f;
            cameraFocus += (SBFocus - cameraFocus) * 0.03f;

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(tFieldofView);
        }

        /// <summary>
        /// Only raises the flag; the shaking itself happens in BattleMode.
        /// </summary>
        public static void doShake()
        {
            CameraShake1 = true;
        }

        public static void doShake2()
        {
            CameraShake2 = true;
        }

        public static void doShake3()
        {
            CameraShake3 = true;
        }

        /// <summary>
        /// Builds a target focus from the players and a target field of view from how far apart
        /// they are, adds any shake, then eases the stored camera toward both.
        /// </summary>
        public static void BattleMode(UpdateState p_xState)
        {
            
            int iCount = 0;
            Vector3 vFocus = Vector3.Zero;
            float fCloseDist = 0;

            for (int i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i].bPlaying == true)
                    ++iCount;
            }
            iCount = 0;
            int iNrOfDeadPlayers = 0;

            // For each playing player, a true GetAliveStatus adds that player's spawn corner and
            // bumps iNrOfDeadPlayers; otherwise the player's current position is added. iCount
            // ends as the number of playing players.
            for (int i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i].bPlaying == true)
                {
                    if (cGame.m_axPlayerList[i].GetAliveStatus() == true)
                    {
                        vFocus += cLevel.m_iPlayerSpawn[i];
                        iNrOfDeadPlayers++;
                    }
                    else
                    {
                        vFocus += cGame.m_axPlayerList[i].Transform.Position;
                    }
                    iCount++;
                }
            }

            // With k true statuses, the sum is divided by iCount + k - 1. For example, 4 playing
            // with 2 true divides four vectors by 5. With k = 0 it is a plain mean. With nobody
            // playing this divides by zero, and the iCount == 0 branch below overwrites the
            // result.
            if (iNrOfDeadPlayers != 0)
                vFocus /= (float)(iCount + (iNrOfDeadPlayers - 1));
            else
                vFocus /= (float)iCount;

            // Finds the largest squared XZ distance between any two players whose GetAliveStatus
            // is false; pairs with j equal to i add zero.
            for (int i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i].GetAliveStatus() == false)
                {
                    for (int j = i; j < 4; j++)
                    {
                        if (cGame.m_axPlayerList[j].GetAliveStatus() == false)
                        {
                            Vector3 vVal = cGame.m_axPlayerList[i].Transform.Position - cGame.m_axPlayerList[j].Transform.Position;
                            float fDistVal = vVal.X * vVal.X + vVal.Z * vVal.Z;
                            if (fDistVal > fCloseDist)
                            {
                                fCloseDist = fDistVal;
                            }
                        }
                    }
                }
            }
            // Any true status replaces the spread with 9,000,000, which the scale below turns into
            // 72. Otherwise, two players 1500 apart give 2,250,000 × 0.000008 = 18.
            if(iNrOfDeadPlayers != 0)
                fCloseDist = 9000000.0f;
            fCloseDist *= 0.000008F;
            // With no playing players, the camera aims at (1500, 100, 1500) and targets 55°.
            if (iCount == 0)
            {
                fCloseDist = 55.0f;
                vFocus.X = 1500;
                vFocus.Y = 100;
                vFocus.Z = 1500;
            }

            // Keeps the focus within 0..3000 on X and 0..2250 on Z, the box spanned by the spawn
            // corners.
            if (vFocus.X < 0)
                vFocus.X = 0;
            if (vFocus.X > 3000)
                vFocus.X = 3000;
            if (vFocus.Z < 0)
                vFocus.Z = 0;
            if (vFocus.Z > 2250)
                vFocus.Z = 2250;


            vFocus.Y = 100;
            // Each active shake jitters the target focus on all three axes until shakeTTL passes
            // its limit of 0.7, 1.2 or 2.2 seconds; Random.Next excludes its upper bound. Since
            // shakeTTL is shared, every active block adds the frame time to it, and ending one
            // shake resets the timer for any other still running.
            if (CameraShake1 == true)
            {
                if (shakeTTL <= 0.7f)
                {
                    vFocus.X += cMath.s_Random.Next(-340, 340);
                    vFocus.Y += cMath.s_Random.Next(-340, 340);
                    vFocus.Z += cMath.s_Random.Next(-340, 340);
                    shakeTTL += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    shakeTTL = 0f;
                    CameraShake1 = false;
                }
            }

            if (CameraShake2 == true)
            {
                if (shakeTTL <= 1.2f)
                {
                    vFocus.X += cMath.s_Random.Next(-440, 440);
                    vFocus.Y += cMath.s_Random.Next(-440, 440);
                    vFocus.Z += cMath.s_Random.Next(-440, 440);
                    shakeTTL += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    shakeTTL = 0f;
                    CameraShake2 = false;
                }
            }

            if (CameraShake3 == true)
            {
                if (shakeTTL <= 2.2f)
                {
                    vFocus.X += cMath.s_Random.Next(-540, 540);
                    vFocus.Y += cMath.s_Random.Next(-540, 540);
                    vFocus.Z += cMath.s_Random.Next(-540, 540);
                    shakeTTL += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    shakeTTL = 0f;
                    CameraShake3 = false;
                }
            }

            // Aims 300 units further along Z than the players, then closes 5% of the gap, which
            // also damps the jitter.
            vFocus.Z += 300;
            cameraFocus += (vFocus - cameraFocus) * 0.05F;

            
            // X follows the focus exactly, so the camera only ever looks along Z; the height eases
            // toward 2000.
            cameraPos.X = cameraFocus.X;
            cameraPos.Y += (2000.0f - cameraPos.Y) * 0.05f;
            
            // The field of view moves 1% toward the spread value and is held within 34..55
            // degrees, so a spread value of 72 pushes it to 55 and 18 pulls it to 34.
            tFieldofView += (fCloseDist - tFieldofView) * 0.01f;

            if (tFieldofView >= 55.0f)
                tFieldofView = 55.0f;
            if (tFieldofView <= 34.0f)
                tFieldofView = 34.0f;

            
            // While the target focus Z is at most 2000, the camera trails 1750 behind the focus
            // along Z; beyond that it heads for Z 3750.
            if (vFocus.Z <= 2000)
            {
                cameraPos.Z += (cameraFocus.Z + 1750 - cameraPos.Z) * 0.03f;

            }
            else
            {
                cameraPos.Z += (3750 - cameraPos.Z) * 0.03f;
            }

            cGame.s_xCamera.Projection.NearClip = 1;
            cGame.s_xCamera.Projection.FarClip = 15000;
            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            // The projection gets 7 degrees more than the stored value (41..62), while the stored
            // value stays inside its clamp for the next easing step.
            tFieldofView += 7f;
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(tFieldofView);
            tFieldofView -= 7f;
        }
        public static void WinningMode(UpdateState p_xState)
        {
            // The last enabled player in index order is watched; if none is enabled, the previous
            // focus stays.
            for (int i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i].Enabled == true)
                    cameraFocus = new Vector3(cGame.m_axPlayerList[i].Transform.Position.X, 500, cGame.m_axPlayerList[i].Transform.Position.Z);
            }

            // Circles at radius 900 around (1000, 500, 2450), with fTime as the angle.
            cameraPos = new Vector3(1000, 500, 2450);
            cameraPos.X += (float)(900 * Math.Cos(fTime));
            cameraPos.Z += (float)(900 * Math.Sin(fTime));

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void MissileCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 500, xPlayer.Transform.Position.Z);
            cameraPos = new Vector3(xPlayer.Transform.Position.X + 200, 200, xPlayer.Transform.Position.Z + 200);
            // Orbits at radius 700 around a point offset 200 on X and Z from the player; with
            // fTime at 0 the camera sits at +900 X and +200 Z.
            cameraPos.X += (float)(700 * Math.Cos(fTime));
            cameraPos.Z += (float)(700 * Math.Sin(fTime));

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }
        public static void UltraCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 300, xPlayer.Transform.Position.Z);
            cameraPos = new Vector3(xPlayer.Transform.Position.X + 200, 500, xPlayer.Transform.Position.Z + 200);
            cameraPos.X += (float)(700 * Math.Cos(fTime));
            cameraPos.Z += (float)(700 * Math.Sin(fTime));

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }
        public static void DashCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 350, xPlayer.Transform.Position.Z);
            cameraPos = new Vector3(xPlayer.Transform.Position.X - 500, 700, xPlayer.Transform.Position.Z);

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void MeleeCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 350, xPlayer.Transform.Position.Z);
            // The position uses the offsets from the previous call, so a new melee count takes
            // effect one call later. Counts other than 1..4 keep the last offsets, and right after
            // init all offsets are zero, which puts the camera at the player's X and Z at height
            // 0.
            cameraPos = new Vector3(xPlayer.Transform.Position.X + m_fMeleeCamX, m_fMeleeCamY, xPlayer.Transform.Position.Z + m_fMeleeCamZ);

            if (Melee.s_iMeleeCount == 1)
            {
                m_fMeleeCamX = 200;
                m_fMeleeCamY = 500;
                m_fMeleeCamZ = 200;
            }
            else if (Melee.s_iMeleeCount == 2)
            {
                m_fMeleeCamX = 300;
                m_fMeleeCamY = 300;
                m_fMeleeCamZ = 250;
            }
            else if (Melee.s_iMeleeCount == 3)
            {
                m_fMeleeCamX = 100;
                m_fMeleeCamY = 200;
                m_fMeleeCamZ = 100;
            }
            else if (Melee.s_iMeleeCount == 4)
            {
                m_fMeleeCamX = 700;
                m_fMeleeCamY = 200;
                m_fMeleeCamZ = 700;
            }


            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void ShieldCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 300, xPlayer.Transform.Position.Z);
            cameraPos = new Vector3(xPlayer.Transform.Position.X + 750, 500, xPlayer.Transform.Position.Z + 750);
            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void RemoteCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xRemote.Transform.Position.X, xRemote.Transform.Position.Y, xRemote.Transform.Position.Z);
            cameraPos = new Vector3(xRemote.Transform.Position.X + 100, xRemote.Transform.Position.Y + 200, xRemote.Transform.Position.Z + 100);

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);

            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void MissilesMissileCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xMissile.Transform.Position.X, xMissile.Transform.Position.Y, xMissile.Transform.Position.Z);
            // The camera sits level with the missile, 200 off on X and Z, so the view is
            // horizontal.
            cameraPos = new Vector3(xMissile.Transform.Position.X + 200, xMissile.Transform.Position.Y, xMissile.Transform.Position.Z + 200);

            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);

            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }

        public static void AbzCam(UpdateState p_xState)
        {
            cameraFocus = new Vector3(xPlayer.Transform.Position.X, 200, xPlayer.Transform.Position.Z);
            cameraPos = new Vector3(xPlayer.Transform.Position.X + 400, 800, xPlayer.Transform.Position.Z + 400);
            cGame.s_xCamera.LookAt(cameraFocus, cameraPos, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45.0f);
        }
    }
}
