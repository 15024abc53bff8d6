/*
 * Singleton that drives gamepad rumble for four pads. Callers start a rumble with SetVibration or
 * VibrationOnAll, giving starting motor forces, a per-update increase and a duration. The
 * per-frame Update, registered on construction, adds the increase to each force, sends the result
 * to the pad and counts the duration down, resetting the pad when it runs out. Init must run
 * before any static member is used, since each one dereferences the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Xen;

namespace LorroBex
{
    public class Vibration : IUpdate
    {
        /// <summary>
        /// Singular instance of Vibration
        /// </summary>
        private static Vibration m_xInstance;

        /// <summary>
        /// When false, new requests are ignored and Update resets every pad each frame.
        /// </summary>
        private bool m_bEnabled;

        /// <summary>
        /// Seconds left per pad; -1 or lower never expires, so the rumble runs until stopped.
        /// </summary>
        private float[] m_fPlayersVibrateTime;
        /// <summary>
        /// Added to the motor force on every update, not scaled by frame time.
        /// </summary>
        private float[] m_fIncreaseValueLeft;
        private float[] m_fIncreaseValueRight;
        /// <summary>
        /// The current force sent to the pad, which grows by the increase on each update.
        /// </summary>
        private float[] m_fVibrationValueLeft;
        private float[] m_fVibrationValueRight;
        /// <summary>
        /// Marks a pad as busy so that ordinary requests do not override a running rumble.
        /// </summary>
        private bool[] m_bActive;

        /// <summary>
        /// Constructor
        /// </summary>
        private Vibration()
        {
            cGame.s_xUpdateMgr.Add(this);

            m_fPlayersVibrateTime = new float[4];
            m_fIncreaseValueLeft = new float[4];
            m_fIncreaseValueRight = new float[4];
            m_fVibrationValueLeft = new float[4];
            m_fVibrationValueRight = new float[4];
            m_bActive = new bool[4];

            m_bEnabled = true;
        }

        public static Vibration Init()
        {
            // Check if instance already exists
            if (m_xInstance == null)
            {
                // Create new instance
                m_xInstance = new Vibration();
                ResetAll();
            }

            // return instance
            return m_xInstance;
        }

        /// <summary>
        /// Clears a pad's state and sets its timer to -1; it does not itself stop the motor.
        /// </summary>
        public static void Reset(int p_iPlayerIdx)
        {
            m_xInstance.m_fPlayersVibrateTime[p_iPlayerIdx] = -1;
            m_xInstance.m_fIncreaseValueLeft[p_iPlayerIdx] = 0;
            m_xInstance.m_fIncreaseValueRight[p_iPlayerIdx] = 0;
            m_xInstance.m_fVibrationValueLeft[p_iPlayerIdx] = 0;
            m_xInstance.m_fVibrationValueRight[p_iPlayerIdx] = 0;
            m_xInstance.m_bActive[p_iPlayerIdx] = false;
        }

        public static void ResetAll()
        {
            for (int i = 0; i < 4; ++i)
            {
                m_xInstance.m_fPlayersVibrateTime[i] = -1;
                m_xInstance.m_fIncreaseValueLeft[i] = 0;
                m_xInstance.m_fIncreaseValueRight[i] = 0;
                m_xInstance.m_fVibrationValueLeft[i] = 0;
                m_xInstance.m_fVibrationValueRight[i] = 0;
                m_xInstance.m_bActive[i] = false;
            }
        }

        public UpdateFrequency Update(UpdateState state)
        {
            if (!m_xInstance.m_bEnabled)
            {
                ResetAll();
                return UpdateFrequency.VideoRefreshRate;
            }

            for (int i = 0; i < 4; ++i)
            {
                // Pads of players who are not playing are reset and stopped every update, so any
                // request for them is cleared on the next update. The player list must hold four
                // entries.
                if (!cGame.m_axPlayerList[i].bPlaying)
                {
                    VibrationOff(i);
                    continue;
                }

                // The force grows before it is sent, so the first update already sends start plus
                // increase; e.g. start 0.2 with increase 0.1 sends 0.3, then 0.4.
                m_xInstance.m_fVibrationValueLeft[i] += m_xInstance.m_fIncreaseValueLeft[i];
                m_xInstance.m_fVibrationValueRight[i] += m_xInstance.m_fIncreaseValueRight[i];

                GamePad.SetVibration((PlayerIndex)i, m_xInstance.m_fVibrationValueLeft[i], m_xInstance.m_fVibrationValueRight[i]);

                // A timer in the range (-1, 0] expires: the pad is reset and zeroed in the same
                // update as its last send. A duration of 0 therefore gives exactly one send.
                if (m_xInstance.m_fPlayersVibrateTime[i] <= 0 && m_xInstance.m_fPlayersVibrateTime[i] > -1)
                {
                    Reset(i);
                    GamePad.SetVibration((PlayerIndex)i, 0, 0);
                }
                else if (m_xInstance.m_fPlayersVibrateTime[i] > 0)
                {
                    m_xInstance.m_fPlayersVibrateTime[i] -= state.DeltaTimeSeconds;
                }
            }

            return UpdateFrequency.VideoRefreshRate;
        }

        /// <summary>
        /// Starts a rumble on one pad. The request is dropped while rumble is disabled, while the
        /// pad is already active unless p_bIgnoreActive is set, or when its controller is not
        /// active. Increases are capped at 1 but have no lower bound, and the start forces are
        /// stored as given.
        /// </summary>
        public static void SetVibration(int p_iPlayerIdx, float p_fLeftForce, float p_fRightForce, float p_fIncreaseValueLeft, float p_fIncreaseValueRight, float p_fVibrateTime, bool p_bIgnoreActive)
        {
            if (!m_xInstance.m_bEnabled)
            {
                return;
            }

            if (m_xInstance.m_bActive[p_iPlayerIdx] && !p_bIgnoreActive)
            {
                return;
            }

            if (!State.s_bControllerActive[p_iPlayerIdx])
            {
                return;
            }

            if( p_fIncreaseValueLeft > 1.0f )
            {
                p_fIncreaseValueLeft = 1.0f;
            }
            if( p_fIncreaseValueRight > 1.0f )
            {
                p_fIncreaseValueRight = 1.0f;
            }

            Reset(p_iPlayerIdx);
            m_xInstance.m_fVibrationValueLeft[p_iPlayerIdx] = p_fLeftForce;
            m_xInstance.m_fVibrationValueRight[p_iPlayerIdx] = p_fRightForce;
            m_xInstance.m_fIncreaseValueLeft[p_iPlayerIdx] = p_fIncreaseValueLeft;
            m_xInstance.m_fIncreaseValueRight[p_iPlayerIdx] = p_fIncreaseValueRight;
            m_xInstance.m_fPlayersVibrateTime[p_iPlayerIdx] = p_fVibrateTime;
            m_xInstance.m_bActive[p_iPlayerIdx] = true;

        }

        /// <summary>
        /// Needed alongside Reset, because Reset only clears state and leaves the motor running.
        /// </summary>
        public static void VibrationOff(int p_iPlayerIdx)
        {
            /// Reset player
            Reset(p_iPlayerIdx);

            /// Send stop vibration cmd to control player
            GamePad.SetVibration((PlayerIndex)p_iPlayerIdx, 0, 0);
        }

        public static void VibrationOffAll()
        {
            /// Reset all players
            ResetAll();

            /// Send stop vibration cmd to control all players
            for (int i = 0; i < 4; ++i )
            {
                GamePad.SetVibration((PlayerIndex)i, 0, 0);
            }
        }

        /// <summary>
        /// Starts the same rumble on every pad whose controller is active.
        /// </summary>
        public static void VibrationOnAll(float p_fLeftForce, float p_fRightForce, float p_fIncreaseValueLeft, float p_fIncreaseValueRight, float p_fVibrateTime, bool p_bIgnoreActive)
        {
            if (!m_xInstance.m_bEnabled)
            {
                return;
            }

            // Check if all players are already active
            for (int i = 0; i < 4; ++i)
            {
                if (!m_xInstance.m_bActive[i])
                {
                    break;
                }

                // Check if we should ignore active state
                if (i == 3 && !p_bIgnoreActive)
                {
                    return;
                }
            }

            // Reset all players
            ResetAll();

            // Clamp increase values to at most 1.0f
            if (p_fIncreaseValueLeft > 1.0f)
            {
                p_fIncreaseValueLeft = 1.0f;
            }
            if (p_fIncreaseValueRight > 1.0f)
            {
                p_fIncreaseValueRight = 1.0f;
            }

            // Pads with an inactive controller stay in the reset state.
            for (int i = 0; i < 4; ++i)
            {
                // Check if the player's controller is active
                if (State.s_bControllerActive[i])
                {
                    m_xInstance.m_fVibrationValueLeft[i] = p_fLeftForce;
                    m_xInstance.m_fVibrationValueRight[i] = p_fRightForce;
                    m_xInstance.m_fIncreaseValueLeft[i] = p_fIncreaseValueLeft;
                    m_xInstance.m_fIncreaseValueRight[i] = p_fIncreaseValueRight;
                    m_xInstance.m_fPlayersVibrateTime[i] = p_fVibrateTime;
                    m_xInstance.m_bActive[i] = true;
                }
            }
        }

        #region Getters / Setters

        /// <summary>
        /// Setting either value stops all pads, so re-enabling starts from silence.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                return m_xInstance.m_bEnabled;
            }
            set
            {
                m_xInstance.m_bEnabled = value;
                VibrationOffAll();
            }
        }

        #endregion
    }
}
