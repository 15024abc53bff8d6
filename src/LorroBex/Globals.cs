/*
 * Holds game-wide static state: one shared data-level object per ability, gravity and knockback
 * constants, and helpers that centre GUI elements in evenly divided screen slots. InitGlobals must
 * run before any code reads the s_ ability fields, which stay null until then. It also starts the
 * particle, vibration and log subsystems.
 */
using Microsoft.Xna.Framework;
using Xen;

namespace LorroBex
{
    public class Globals
    {
        public Globals() 
        {

        }

        public static void InitGlobals()
        {      
            s_MissileData = new MissileDataLevel();
            s_JetpackData = new JetpackDataLevel();
            s_RemoteMineData = new RemoteMineDataLevel();
            s_MeleeData = new MeleeDataLevel();
            s_LannefenData = new LannefenDataLevel();
            s_DashData = new DashDataLevel();
            s_UltimateData = new UltimateDataLevel();
            s_ShieldData = new ShieldDataLevel();

            ParticleComponent.Init();
            Vibration.Init();
            Log.Init();
        }

        /// <summary>
        /// Splits the window width into p_iMax equal slots and returns the left X that centres an
        /// element of width p_iSizeX in slot p_i; e.g. width 1280, max 4, slot 1, size 100:
        /// 320*2=640, minus 160, minus 50 gives 430.
        /// </summary>
        public static int GetXForGui(int p_i, int p_iMax, int p_iSizeX)
        {
            int i = 0;

            i = (int)((cGame.s_WindowWidth / p_iMax) * (p_i + 1));
            i -= (int)(cGame.s_WindowWidth / p_iMax * 0.5f);
            i -= (int)(p_iSizeX * 0.5f);

            return i;
        }

        /// <summary>
        /// Does the same slot-centring sum as GetXForGui, using the window height and the element
        /// height.
        /// </summary>
        public static int GetYForGui(int p_i, int p_iMax, int p_iSizeY)
        {
            int i = 0;

            i = (int)((cGame.s_WindowHeight / p_iMax) * (p_i + 1));
            i -= (int)(cGame.s_WindowHeight / p_iMax * 0.5f);
            i -= (int)(p_iSizeY * 0.5f);

            return i;
        }

        public static float fGravity = -0.02f;

        public static int fKnockbackTime = 100;

        public static MissileDataLevel s_MissileData;
        public static JetpackDataLevel s_JetpackData;
        public static RemoteMineDataLevel s_RemoteMineData;
        public static MeleeDataLevel s_MeleeData;
        public static LannefenDataLevel s_LannefenData;
        public static DashDataLevel s_DashData;
        public static UltimateDataLevel s_UltimateData;
        public static ShieldDataLevel s_ShieldData;
    }
}
