using Xen;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    //Bonus announcement ("Stomped!", "Double Kill!", ...) shown above one player's head for a short while.
    //It is an Entity of its own (like Aim and PlayerRing), so Entity.UpdateAll updates it every frame.
    public class BonusText : Entity
    {
        private const float fSHOW_TIME = 2f;          //seconds a bonus text stays on screen
        private const float fMULTI_KILL_TIME = 4f;    //seconds after a kill in which the next kill still counts for a multi kill
        private const float fHEAD_OFFSET = 150f;      //same world offset above the player as the player gui bars
        private const float fSCREEN_OFFSET_Y = 45f;   //pixels above the gui bars and ability icons

        //set when the game goes back to the main menu, cleared by the next CustomizeScene
        //while it is set every bonus text clears itself
        public static bool s_bReset = false;

        public bool bIsDead;        //owner's death has been handled, nothing but "Stomped!" is shown until he respawns
        public bool bStompd;        //owner got killed by a stomper
        public bool bMultiKills;    //owner just made a kill
        public bool bMultiActive;   //multi kill window is running
        public int iMultiKills;     //kills made within the multi kill window

        private Player m_xPlayer;
        private cText m_xText;
        private bool m_bShowing;
        private float m_fShowTimeTick;
        private float m_fMultiTimeTick;

        public BonusText(Player p_xPlayer)
            : base()
        {
            BaseParent = p_xPlayer;
            m_xPlayer = p_xPlayer;
            m_bIsActive = true;

            m_xText = new cText();
            m_xText.Color = new Color(1.0f, 0.69f, 0.35f);

            //nobody else listens to it, without a listener first blood is never announced
            m_xPlayer.OnFirstBlood += new Player.FirstBloodHandler(FirstBlood);

            ResetValues();
        }

        public override void Update(UpdateState p_xState)
        {
            base.Update(p_xState);

            if (m_xPlayer == null || m_xText == null)
                return;

            // While the flag stays set, ResetValues runs every frame, so any stomp or kill flag
            // set in that time is dropped.
            if (s_bReset)
            {
                ResetValues();
                return;
            }

            //owner died: his multi kill chain is over and his bonus text goes away with him
            if (m_xPlayer.m_bIsDead && !bIsDead)
            {
                bIsDead = true;
                bMultiActive = false;
                iMultiKills = 0;
                Hide();
            }

            // Runs after the death check, so on a stomp death the old text is hidden first and
            // then "Stomped!" is shown in the same frame.
            if (bStompd)
            {
                bStompd = false;
                Show("Stomped!");
            }

            if (bMultiKills)
            {
                bMultiKills = false;
                if (bIsDead)
                {
                    //kill landed after the owner died (his grenade or missile), no bonus for the dead
                    bMultiActive = false;
                    iMultiKills = 0;
                }
                else
                {
                    iMultiKills += 1;
                    m_fMultiTimeTick = 0f;
                    // The first kill only starts the count. The second shows "Double Kill!", the
                    // third "Triple Kill!", and the fourth and later "Multi Kill!".
                    if (iMultiKills >= 2)
                        Show(GetMultiKillText());
                }
            }

            if (bMultiActive)
            {
                m_fMultiTimeTick += p_xState.DeltaTimeSeconds;
                if (m_fMultiTimeTick >= fMULTI_KILL_TIME)
                {
                    bMultiActive = false;
                    iMultiKills = 0;
                    m_fMultiTimeTick = 0f;
                }
            }

            if (m_bShowing)
            {
                m_fShowTimeTick += p_xState.DeltaTimeSeconds;
                // On the frame the time runs out the text is hidden without being moved. Before
                // that it follows the player every frame.
                if (m_fShowTimeTick >= fSHOW_TIME)
                    Hide();
                else
                    SetPosition();
            }
        }

        private void FirstBlood()
        {
            // Raised by the owner's OnFirstBlood event. Nothing is shown while his death is being
            // handled.
            if (!bIsDead)
                Show("First Blood!");
        }

        private string GetMultiKillText()
        {
            if (iMultiKills == 2)
                return "Double Kill!";
            if (iMultiKills == 3)
                return "Triple Kill!";
            return "Multi Kill!";
        }

        private void Show(string p_sText)
        {
            //set the font every time, cText.LoadContent puts its default font back
            if (cGame.s_xConsolasBold34 != null)
                m_xText.Font = cGame.s_xConsolasBold34;
            m_xText.Text = p_sText;
            m_xText.SetVisible(true);
            m_bShowing = true;
            // Restarting the timer lets a new text replace the current one and stay the full two
            // seconds.
            m_fShowTimeTick = 0f;
            SetPosition();
        }

        private void Hide()
        {
            m_xText.SetVisible(false);
            m_bShowing = false;
            m_fShowTimeTick = 0f;
        }

        private void SetPosition()
        {
            if (m_xText.Font == null || cGame.s_xCamera == null || cGame.s_xDrawTargetScreen == null)
                return;

            //a dead player is moved away from the arena, m_vDeathPos is where he died
            Vector3 vWorldPosition;
            if (bIsDead)
                vWorldPosition = m_xPlayer.m_vDeathPos;
            else
                vWorldPosition = m_xPlayer.Transform.Position;
            // The offset moves up in Y and toward -Z. A player at the origin is projected from (0,
            // 150, -150).
            vWorldPosition.Y += fHEAD_OFFSET;
            vWorldPosition.Z -= fHEAD_OFFSET;

            Vector2 vScreenPosition;
            cGame.s_xCamera.ProjectToTarget(ref vWorldPosition, out vScreenPosition, cGame.s_xDrawTargetScreen);

            //ProjectToTarget counts Y up from the bottom of the screen, a cText is placed by its top edge
            //with Y counted up from the top of the screen (negative is down)
            Vector2 vSize = m_xText.Size;
            // Centers the text on the projected point and turns bottom-up Y into the top-down,
            // negative-down Y of the text. Example: screen point (640, 400), text size (200, 30),
            // window height 720 gives X = 640 - 100 = 540 and Y = 400 + 45 + 30 - 720 = -245.
            m_xText.Position = new Vector2(vScreenPosition.X - vSize.X * 0.5f, vScreenPosition.Y + fSCREEN_OFFSET_Y + vSize.Y - cGame.s_WindowHeight);
        }

        private void ResetValues()
        {
            bIsDead = false;
            bStompd = false;
            bMultiKills = false;
            bMultiActive = false;
            iMultiKills = 0;
            m_fMultiTimeTick = 0f;
            Hide();
        }

        public override void Release()
        {
            if (m_xText != null)
            {
                m_xText.Release();
                m_xText = null;
            }
            if (m_xPlayer != null)
            {
                // A new delegate built from the same instance method equals the one added in the
                // constructor, so this removes that subscription.
                m_xPlayer.OnFirstBlood -= new Player.FirstBloodHandler(FirstBlood);
                m_xPlayer = null;
            }

            base.Release();
        }
    }
}
