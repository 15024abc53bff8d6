/*
 * Drives a grabber entity that picks a level piece on one edge of the grid, flies in from outside,
 * plays a grab animation and then carries the piece back out past the world bounds. It also holds
 * a GUI bar whose texture is scaled by a percentage each frame. The grabber keeps its phase as bit
 * flags in m_State. Update reads them every frame, while SelectPieceToGrab,
 * CheckAnimationLevelPieceCollision, CheckLevelPieceCollision and Away switch them in that order,
 * sharing m_vLevelPieceToGrab and cells of cLevel.g_xLevelPieces. The bar's Update calls Regen,
 * which feeds SetPercent, then advances a texture animation.
 */
namespace LorroBex
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Xen;
    using Xen.Ex;
    using Xen.Ex.Geometry;
    using Xen.Ex.Graphics;
    using Xen.Ex.Graphics2D;
    using Xen.Graphics;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    #endregion

    public class cLevelPieceGrabber : Entity
    {
        /// <summary>
        /// Each value is a separate bit, so several phases can be held at once, such as TOWARDS
        /// together with ANIMATION_NOT_STARTED; NONE is the empty set.
        /// </summary>
        public enum State
        {
            NONE = 0x00,
            AWAY = 0x01,
            TOWARDS = 0x02,
            SLEEP = 0x04,
            GRABBING = 0x08,
            ANIMATION_NOT_STARTED = 0x10,
        }

        /// <summary>
        /// Factor applied to the approach velocity once the grabber is within
        /// m_fAnimationCollOffset; an approach velocity of 5 becomes 0.3 until the grab.
        /// </summary>
        private const float m_fAnimationVelocityValue = 0.06f;
        /// <summary>
        /// Delay before activation; at 0 the grabber becomes active on the first Update with a
        /// positive delta.
        /// </summary>
        private const float m_fStartTimer = 0.0f;
        /// <summary>
        /// Seconds spent holding the piece in GRABBING before Away is called.
        /// </summary>
        private const float m_fAwayTime = 1.0f;
        public const float m_fSpeed = 5.0f;

        /// <summary>
        /// Gap on X and on Z from the target piece at which the slowdown and grab animation start;
        /// the grabber spawns 3500 away, so it covers 1420 units at full speed first.
        /// </summary>
        public const float m_fAnimationCollOffset = 2080;
        public const float m_fCollOffset = 2070;
        public const float m_fLevelPieceOffset = 3500;
        /// <summary>
        /// Sideways and downward shift of the spawn point relative to the target piece, applied in
        /// SelectPieceToGrab.
        /// </summary>
        public const float m_fMeshOffset = 50;

        /// <summary>
        /// Cast from a random 0 to 3 in SelectPieceToGrab, so the values must stay contiguous from
        /// 0.
        /// </summary>
        public enum GrabSide
        {
            Top = 0,
            Bottom = 1,
            Left = 2,
            Right = 3,
        }

        /// <summary>
        /// Full-speed approach velocity saved just before the slowdown; Away reverses its X and Z
        /// to fly back out at that speed.
        /// </summary>
        Vector3 m_vLastProperVelocity;

        private float m_fStartTick;
        private bool m_bStarted;
        /// <summary>
        /// True while the animation freeze has not yet been applied for the current grab; set back
        /// to true when the grabber returns to SLEEP.
        /// </summary>
        private bool m_bAnimationMoveFix;

        private float m_fAwayTick;

        public float m_fSleepTime;
        public float m_fSleepTimeTick;
        public Random rand;
        public int randTimeGrabber;
        public int minTimeGrabber;
        public int maxTimeGrabber;
             
        public State m_State;

        public int m_iLevelPiecesWidth;
        public int m_iLevelPiecesHeight;

        public Vector2 m_vLevelPieceToGrab;
        public int m_iGrabIndex;

        /// <summary>
        /// Side chosen on the previous selection; as an int it starts at 0, so the first selection
        /// never picks Top.
        /// </summary>
        public int iOldRand;

        /// <summary>
        /// Starts inactive, far off at (10000, 0, 10000) and scaled by 37.5; Update activates it
        /// once m_fStartTimer has passed.
        /// </summary>
        public cLevelPieceGrabber()
            : base()
        {
            this.BaseParent = this;
            AddComponent(new TransformComponent(this, new Vector3(10000, 0, 10000)));
            AddComponent(new MeshComponent(this, "Models\\Grabber\\Grabber"));
            AddComponent(new AnimationComponent(this));
            AddComponent(new MoveComponent(this, 2.0f));
            AddComponent(new AudioComponent(this, true));
            AddComponent(new MaterialShaderComponent(this));
            this.m_xTransform.Scale = new Vector3(37.5f, 37.5f, 37.5f);
            // The collider is added only when a mesh component exists, and its box is the first
            // mesh's static bounds widened by 3.5 on each side of X.
            if (this.m_xMesh != null)
            {
                AddComponent(new ColliderComponent(this, this.m_xMesh.Model.ModelData.Meshes[0].StaticBounds.Minimum - new Vector3(3.5f, 0, 0), this.m_xMesh.Model.ModelData.Meshes[0].StaticBounds.Maximum + new Vector3(3.5f, 0, 0)));
            }
            this.m_xAnimation.PlaybackSpeed = 1.0f;
            this.m_bIsActive = false;
            this.m_bStarted = false;
            this.m_bAnimationMoveFix = true;
        }

        /// <summary>
        /// Stores the grid size that SelectPieceToGrab uses and puts the grabber in SLEEP, so it
        /// must run before the grabber starts selecting. Random.Next's upper bound is exclusive, so
        /// Next(1, 2) always gives randTimeGrabber 1.
        /// </summary>
        public void Init(int iLevelPieceWidth, int iLevelPieceHeight)
        {
            m_iGrabIndex = 0;
            m_iLevelPiecesWidth = iLevelPieceWidth;
            m_iLevelPiecesHeight = iLevelPieceHeight;
            this.minTimeGrabber = 1;
            this.maxTimeGrabber = 2;
            this.m_fSleepTime = 5.0f;
            this.m_fSleepTimeTick = 0.0f;
            this.rand = new Random();
            this.randTimeGrabber = rand.Next(minTimeGrabber, maxTimeGrabber);
            AddState(State.SLEEP);
        }

        /// <summary>
        /// Handles one phase per frame through an else-if chain, so TOWARDS wins over SLEEP and
        /// SLEEP over GRABBING. The AWAY check is a separate if, so it also runs in the same frame
        /// that Away sets the flag.
        /// </summary>
        public override void Update(UpdateState p_xState)
        {
            if (!this.m_bStarted)
            {
                this.m_fStartTick += p_xState.DeltaTimeSeconds;
                if (this.m_fStartTick > m_fStartTimer)
                {
                    this.m_bIsActive = true;
                    this.m_bStarted = true;
                }
            }
            if (this.m_bIsActive)
            {
                if ((m_State & State.TOWARDS) == State.TOWARDS) // Has been told to grab something
                {
                    // The cue is requested on every frame of the approach, not once.
                    m_xAudio.PlayCue("LVLGrabber", true);
                    // First stage of the approach: the grabber moves at full speed until it is
                    // within m_fAnimationCollOffset of the piece.
                    if ((m_State & State.ANIMATION_NOT_STARTED) == State.ANIMATION_NOT_STARTED)
                    {
                        CheckAnimationLevelPieceCollision();
                    }
                    else
                    {
                        // Second stage: the grab animation is playing, and after 2 seconds of
                        // animation time it is frozen on that pose and the grab is completed.
                        AnimationInstance AnimInstance;
                        AnimInstance = this.m_xAnimation.AnimInstance;
                        if (AnimInstance.Time > 2.0f)
                        {
                            // The freeze happens once per grab; the instance is read, given a
                            // playback speed of 0 and assigned back to the component.
                            if (this.m_bAnimationMoveFix)
                            {
                                this.m_bAnimationMoveFix = false;
                                AnimInstance = this.m_xAnimation.AnimInstance;
                                AnimInstance.PlaybackSpeed = 0.0f;
                                this.m_xAnimation.AnimInstance = AnimInstance;
                            }
                            CheckLevelPieceCollision();
                        }
                    }
                }
                else if ((m_State & State.SLEEP) == State.SLEEP)
                {
                    // After m_fSleepTime (5 s) the grabber stops and picks a new target. Selection
                    // clears SLEEP, so this branch stops running and the tick is reset for the
                    // next sleep.
                    if (m_fSleepTimeTick > m_fSleepTime)
                    {
                        this.m_xMove.Velocity = Vector3.Zero;
                        SelectPieceToGrab();
                        m_fSleepTimeTick = 0.0f;
                    }
                    else
                    {
                        m_fSleepTimeTick = m_fSleepTimeTick + p_xState.DeltaTimeSeconds;
                    }
                }
                else if ((m_State & State.GRABBING) == State.GRABBING) // Has reached its target and has now grabbed it.
                {
                    //Have a slight sleep, then move away from the screen
                    if (m_fAwayTick > m_fAwayTime)
                    {
                        // m_fAwayTick was reset to 0 in CheckLevelPieceCollision, so this waits
                        // m_fAwayTime (1 s) after the grab.
                        Away();
                    }
                    else
                    {
                        m_fAwayTick += p_xState.DeltaTimeSeconds;
                    }
                }
                if ((m_State & State.AWAY) == State.AWAY) // Reached the target, and now is returning home.
                {
                    // Leaving the 6000-unit square around the world centre ends the trip. The
                    // grabber returns to SLEEP with its animation stopped and the away and grab
                    // cues released, and it stays where it is until the next selection moves it.
                    if (InsideWorldBounds() == false)
                    {
                        RemoveState(State.AWAY);
                        AddState(State.SLEEP);
                        m_bAnimationMoveFix = true;
                        m_xAnimation.AnimInstance.StopAnimation();
                        m_xAudio.ReleaseCue("LVLGrabberAway");
                        m_xAudio.ReleaseCue("LVLGrabberGrab");
                    }
                }
            }
            base.Update(p_xState);
        }
        /// <summary>
        /// Reverses the saved approach direction on X and Z and keeps Y, so a Top approach of (0,
        /// 0, 5) leaves at (0, 0, -5). A piece with a move component gets the same velocity and
        /// speed so they travel together; its move-to is turned off, it is marked grabbed and the
        /// shared grab counter rises. Ends by swapping GRABBING for AWAY.
        /// </summary>
        public void Away()
        {
            m_xMove.Velocity = m_vLastProperVelocity * new Vector3(-1, 1, -1);
            if (cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move != null)
            {
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Velocity = m_xMove.Velocity;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Speed = m_xMove.Speed;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.m_bMoveToActive = false;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsGrabbed = true;
                cLevelPiece.s_iGrabberCount++;
            }
            m_xAudio.ReleaseCue("LVLGrabber");
            m_xAudio.PlayCue("LVLGrabberAway", true);
            RemoveState(State.GRABBING);
            AddState(State.AWAY);
        }

        /// <summary>
        /// Chooses an edge other than the last one and a random ungrabbed cell on it. Places the
        /// grabber m_fLevelPieceOffset outside that cell, heading inwards, then moves from SLEEP to
        /// TOWARDS with ANIMATION_NOT_STARTED.
        /// </summary>
        public void SelectPieceToGrab()
        {
            // A fresh local Random is used here, not the rand field.
            Random rand = new Random();
            int r;
            // Retries until the side differs from iOldRand, so the same edge is never chosen twice
            // in a row.
            do
            {
                r = rand.Next(0, 4);
            }
            while ( r == iOldRand);
            iOldRand = r;
            int xStart = 0;
            int yStart = 0;
            int xEnd = 0;
            int yEnd = 0;
            // Y is always lowered by m_fMeshOffset; each case then sets X and Z.
            Vector3 offset = new Vector3(0, -m_fMeshOffset, 0);
            LevelAlignment Alignment = LevelAlignment.ALL;
            switch ((GrabSide)r)
            {
                // Top is row y = 0: the grabber starts at the piece's Z minus 3500, shifted +50 on
                // X, and moves +Z at m_fSpeed.
                case GrabSide.Top:
                    {
                        xStart = 0;
                        yStart = 0;

                        xEnd = m_iLevelPiecesWidth - 1;
                        yEnd = 0;

                        offset.Z = -m_fLevelPieceOffset;
                        offset.X = m_fMeshOffset;
                        m_xMove.SetVelocityZ(m_fSpeed);

                        m_xTransform.SetRotationY(180.0f);
                        Alignment = LevelAlignment.Top;
                        break;
                    }
                // Bottom is the last row: the grabber starts at Z plus 3500, shifted -50 on X, and
                // moves -Z.
                case GrabSide.Bottom:
                    {
                        xStart = 0;
                        yStart = m_iLevelPiecesHeight - 1;

                        xEnd = m_iLevelPiecesWidth - 1;
                        yEnd = m_iLevelPiecesHeight - 1;

                        offset.Z = m_fLevelPieceOffset;
                        offset.X = -m_fMeshOffset;
                        m_xMove.SetVelocityZ(-m_fSpeed);

                        m_xTransform.SetRotationY(0);
                        Alignment = LevelAlignment.Bottom;
                        break;
                    }
                // Left is column x = 0: the grabber starts at X minus 3500, shifted -50 on Z, and
                // moves +X.
                case GrabSide.Left:
                    {
                        xStart = 0;
                        yStart = 0;

                        xEnd = 0;
                        yEnd = m_iLevelPiecesHeight - 1;

                        offset.X = -m_fLevelPieceOffset;
                        offset.Z = -m_fMeshOffset;
                        m_xMove.SetVelocityX(m_fSpeed);

                        m_xTransform.SetRotationY(270.0f);
                        Alignment = LevelAlignment.Left;
                        break;
                    }
                // Right is the last column: the grabber starts at X plus 3500, shifted +50 on Z,
                // and moves -X.
                case GrabSide.Right:
                    {
                        xStart = m_iLevelPiecesWidth - 1;
                        yStart = 0;

                        xEnd = m_iLevelPiecesWidth - 1;
                        yEnd = m_iLevelPiecesHeight - 1;

                        offset.X = m_fLevelPieceOffset;
                        offset.Z = m_fMeshOffset;
                        m_xMove.SetVelocityX(-m_fSpeed);

                        m_xTransform.SetRotationY(90.0f);
                        Alignment = LevelAlignment.Right;
                        break;
                    }
            }

            // Draws cells on the chosen edge until one is not grabbed; +1 is needed because Next
            // excludes its upper bound. With width 8 on Top, X comes from 0 to 7 and Y stays 0.
            // The loop ends only if the edge has at least one piece whose IsGrabbed is false.
            do
            {
                // When start and end match, as on the fixed axis or on a grid one cell wide, the
                // coordinate is taken directly.
                if (xStart != xEnd)
                {
                    m_vLevelPieceToGrab.X = rand.Next(xStart, xEnd + 1);
                }
                else
                {
                    m_vLevelPieceToGrab.X = xStart;
                }

                if (yStart != yEnd)
                {
                    m_vLevelPieceToGrab.Y = rand.Next(yStart, yEnd + 1);
                }
                else
                {
                    m_vLevelPieceToGrab.Y = yStart;
                }
            }
            while (cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsGrabbed == true);
            this.Transform.Position = cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position + offset;
            // Before the approach begins, the target piece gets the alignment of the side it is
            // pulled from and is flagged as getting grabbed.
            cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].m_xAlignment = Alignment;
            cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].m_bGettingGrabbed = true;

            RemoveState(State.SLEEP);
            AddState(State.TOWARDS);
            AddState(State.ANIMATION_NOT_STARTED);
        }

        /// <summary>
        /// Square test on X and Z only: returns false once either axis is more than 6000 units from
        /// cLevel.s_xWorldBounds.vCenter; Y is ignored.
        /// </summary>
        public bool InsideWorldBounds()
        {
            if (Math.Abs(this.Transform.Position.X - cLevel.s_xWorldBounds.vCenter.X) > 6000.0f ||
                Math.Abs(this.Transform.Position.Z - cLevel.s_xWorldBounds.vCenter.Z) > 6000.0f)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Polled on every approach frame. When both the X and Z gaps to the target are at most
        /// m_fAnimationCollOffset, it saves the full velocity for Away and slows to 6%. It also
        /// pins the piece (grabbed, move-to off, zero velocity, Y set to -9), plays animation 2 and
        /// clears ANIMATION_NOT_STARTED so Update moves to the timed stage.
        /// </summary>
        public void CheckAnimationLevelPieceCollision()
        {
            if (Math.Abs(this.Transform.Position.X - cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position.X) <= m_fAnimationCollOffset &&
                Math.Abs(this.Transform.Position.Z - cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position.Z) <= m_fAnimationCollOffset)
            {
                this.m_vLastProperVelocity = m_xMove.Velocity;
                this.m_xMove.Velocity = m_xMove.Velocity * m_fAnimationVelocityValue;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.m_bMoveToActive = false;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsGrabbed = true;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Velocity = Vector3.Zero;    
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.SetY(-9.0f);
                this.m_xAnimation.PlayAnim(2);
                RemoveState(State.ANIMATION_NOT_STARTED);
            }
        }

        /// <summary>
        /// Makes no distance test; Update calls it once the animation has run past 2 seconds. It
        /// halts the grabber, plays the grab cue, restarts the away timer and swaps TOWARDS for
        /// GRABBING.
        /// </summary>
        public void CheckLevelPieceCollision()
        {
            this.m_xMove.Velocity = Vector3.Zero;
            m_xAudio.PlayCue("LVLGrabberGrab", false);
            m_fAwayTick = 0;
            RemoveState(State.TOWARDS);
            AddState(State.GRABBING);

        }

        public void CheckLevelPieceBounds()
        {

        }

        /// <summary>
        /// Sets the given bits and leaves the others alone; RemoveState clears bits with AND NOT,
        /// and removing a flag that is not set leaves m_State unchanged.
        /// </summary>
        public void AddState(State state)
        {
            this.m_State = this.m_State | state;
        }

        public void RemoveState(State state)
        {
            this.m_State = this.m_State & ~state;
        }

        public override void Release()
        {
            base.Release();
        }

    }

	/// <summary>
	/// GUI element whose textured stream is scaled about the bar's centre by a percentage. It joins
	/// the global content register, update manager and GUI draw target when constructed, and
	/// Release removes it from all three.
	/// </summary>
	public class cResourceRadioBar : IDraw, ICullable, IUpdate, IContentOwner
	{
        #region Fields
        private Xen.Ex.Graphics2D.TexturedElement m_TexturedElement;
        public Vector2 m_vSize;
        private Vector2 m_vStreamSize;

        public Vector2 m_vPosition;
        public Vector2 m_vStreamPosition;

        public bool m_bActive;
        public bool m_bUsed;

        private bool m_bRegenInToOut;
        private Rectangle m_RectCollision;
        private Rectangle m_RectDrawSrc;

        public List<Texture2D> m_TextureList;

        private int m_iTextureCurrent; //The current texture in the animation
        private int m_iTextureStayFrames; //Amount of frames the texture should stay for
        private int m_iTextureStayFramesTick; //TImes the update has been called

        #region Burn Vars

        /// <summary>
        /// Percent change per second applied by Regen: at 0.3 a full bar empties in about 3.3
        /// seconds.
        /// </summary>
        private float m_fRegenPercent;
        /// <summary>
        /// Current percent passed to SetPercent. Regen keeps moving it without limit and only
        /// SetPercent's copy is clamped, so it can pass 0 or 1 until Init or ResetThisRadioBar sets
        /// it again.
        /// </summary>
        private float m_fPercentToAdd;
        private bool m_bRegenEnabled;

        #endregion
        #endregion

        #region Editor fields

        private static Xen.Ex.Graphics2D.SolidColourElement s_MousePic;
        private bool m_bEditorEnabled;

        public bool bDraw;

        private Xen.Ex.Graphics2D.SolidColourElement backgroundContainer;
        #endregion


        /// <summary>
        /// Constructor for the cResourceRadioBar object.
        /// </summary>
        public cResourceRadioBar()
		{
            bDraw = true;
            m_TextureList = new List<Texture2D>();
            cGame.s_xGlobalContentRegister.Add(this);
            cGame.s_xUpdateMgr.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(this);
            // Init reads m_TextureList[0], so the list needs at least one texture by the time it
            // runs.
            Init();
		}

        #region Methods

        public void Init()
        {
            m_bEditorEnabled = false;
            this.m_iTextureCurrent = 0;

            this.m_fRegenPercent = 0.3f;
            this.m_fPercentToAdd = 0;
            this.m_bRegenEnabled = true;
            this.m_bRegenInToOut = false;

            // With 10, the texture changes every 11 updates; see Animate.
            this.m_iTextureStayFrames = 10;
            this.m_iTextureStayFramesTick = 0;

            backgroundContainer = new SolidColourElement(new Color(0,0,0,100), new Vector2(0, 0));
            backgroundContainer.AlphaBlendState = AlphaBlendState.Alpha;
            backgroundContainer.Size = new Vector2(100,100);
            backgroundContainer.Position = new Vector2(100,100);

            s_MousePic = new SolidColourElement(new Color(1, 0, 0, 100), new Vector2(10, 10));
            s_MousePic.AlphaBlendState = AlphaBlendState.Alpha;
            s_MousePic.Position = new Vector2(100, 100);

            this.m_vPosition = new Vector2(0, 0);
            this.m_vStreamPosition = new Vector2(0, 0);
            this.m_vSize = new Vector2(256, 256);
            m_bActive = false;
            m_bUsed = false;

            this.m_vStreamSize = new Vector2(0, 0);

            // With in-to-out off, as set above, the bar starts full at 256 by 256 with percent 1,
            // and Regen shrinks it.
            if (!this.m_bRegenInToOut)
            {
                this.m_vStreamSize = m_vSize;
                this.m_fPercentToAdd = 1;
            }


            this.m_TexturedElement = new Xen.Ex.Graphics2D.TexturedElement(m_vStreamSize);
            this.m_TexturedElement.Texture = m_TextureList[this.m_iTextureCurrent];
            m_TexturedElement.Size = m_vStreamSize;

            m_TexturedElement.AlphaBlendState = AlphaBlendState.Alpha;
            // Crop covers 256 by 256 texels from the texture's top-left corner.
            m_RectDrawSrc = new Rectangle(0, 0, Convert.ToInt32(m_vSize.X), Convert.ToInt32(m_vSize.Y));
            m_TexturedElement.TextureCrop = m_RectDrawSrc;

            this.SetPosition(m_vPosition);
        }

        public void LoadContent(ContentState state)
        {
            m_TextureList.Add(state.Load<Texture2D>("Texture2D/PlayerGui/Skill_Timer"));
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {

        }

        /// <summary>
        /// In-to-out starts empty at percent 0 and grows; otherwise the bar starts full at 1 and
        /// shrinks. The bar is then repositioned and the crop set to the whole texture with normal
        /// scaling.
        /// </summary>
        public void ResetThisRadioBar(bool p_bRegenEnabled, bool p_bRegenInToOut, Vector2 p_vSize, Vector2 p_vPosition)
        {
            m_bRegenEnabled = p_bRegenEnabled;
            m_bRegenInToOut = p_bRegenInToOut;
            m_fPercentToAdd = 0;

            m_vSize = p_vSize;
            m_vStreamSize = new Vector2(0, 0);

            if (m_bRegenInToOut == false)
            {
                m_vStreamSize = m_vSize;
                m_fPercentToAdd = 1;
            }

            m_TexturedElement.Size = m_vStreamSize;

            SetPosition(p_vPosition);
            FitTexture();
        }

        public void SetBoolRegenInToOut(bool p_bRegenInToOut)
        {
            this.m_bRegenInToOut = p_bRegenInToOut;
        }

        /// <summary>
        /// Method used for setting the position of both the background and the stream of X number of rings.
        /// </summary>
        /// <param name="p_Position"></param>
        public void SetPosition(Vector2 p_Position)
        {
            m_vPosition = p_Position;
            SetStreamPosition(p_Position);
        }

        /// <summary>
        /// Sets the position of the stream element and moves the background container and collision rectangle along with the bar position.
        /// </summary>
        /// <param name="p_Position"></param>
        public void SetStreamPosition(Vector2 p_Position)
        {
            // The textured element goes to the given, centred position, while the background and
            // collision rectangle follow m_vPosition: 20 units up and left of the bar's corner, at
            // the background's size.
            m_TexturedElement.Position = p_Position;
            backgroundContainer.Position = new Vector2((int)(m_vPosition.X-20), (int)(m_vPosition.Y-20));

            m_RectCollision.X = (int)backgroundContainer.Position.X;
            m_RectCollision.Y = (int)backgroundContainer.Position.Y;
            m_RectCollision.Width = (int)backgroundContainer.Size.X;
            m_RectCollision.Height = (int)backgroundContainer.Size.Y;

        }

        /// <summary>
        /// Regeneration method used internally to regenerate the radio bar by a set amount using delta time.
        /// </summary>
        /// <param name="p_State"></param>
        public void Regen(UpdateState p_State)
        {
            if (!m_bRegenEnabled)
                return;

            // In-to-out grows by 0.3 per second times the frame delta; otherwise the percent falls
            // by the same amount.
            if (m_bRegenInToOut)
            {
                this.m_fPercentToAdd += this.m_fRegenPercent * p_State.DeltaTimeSeconds;
            }
            else
                this.m_fPercentToAdd -= this.m_fRegenPercent * p_State.DeltaTimeSeconds;

            SetPercent(m_fPercentToAdd);
        }

        /// <summary>
        /// This method allows the radio bar to be dynamically changed by giving it a float Percent [0.0f - 1.0f].
        /// </summary>
        /// <param name="p_fPercent"></param>
        public void SetPercent(float p_fPercent)
        {

            //When regen is disabled and the bar does not grow from in to out,
            //the percent is inverted so one radio bar can be used for two purposes
            if (!m_bRegenEnabled && !m_bRegenInToOut)
                p_fPercent = 1 - p_fPercent;

            //Checking to make sure our values do not go outside of certain boundaries since we don't want to overpower it
            if (p_fPercent > 1)
                p_fPercent = 1;
            if (p_fPercent < 0)
                p_fPercent = 0;
            // Sizes are truncated: at 0.5 a 256 by 256 bar gives a 128 by 128 stream, placed (256
            // - 128) / 2 = 64 units right and down of m_vPosition so it stays centred; 0.999 gives
            // 255.
            int iSX = (int)(p_fPercent * m_vSize.X);
            int iSY = (int)(p_fPercent * m_vSize.Y);
            this.m_vStreamSize.X = iSX;
            this.m_vStreamSize.Y = iSY;

            m_TexturedElement.Size = m_vStreamSize;

            float fPosXDist = (this.m_vSize.X - this.m_vStreamSize.X);
            float fPosYDist = (this.m_vSize.Y - this.m_vStreamSize.Y);
            this.m_vStreamPosition.X = this.m_vPosition.X + fPosXDist * 0.5f;
            this.m_vStreamPosition.Y = this.m_vPosition.Y + fPosYDist * 0.5f;

            this.SetStreamPosition(this.m_vStreamPosition);
        }

        /// <summary>
        /// Counts calls and swaps the texture when the counter exceeds m_iTextureStayFrames: with
        /// 10, the first swap is on the 12th call and then every 11th. The index wraps to 0 before
        /// use once it passes the last texture, so a single texture is simply reapplied.
        /// </summary>
        public void Animate()
        {
            if (this.m_iTextureStayFramesTick > this.m_iTextureStayFrames)
            {
                if (this.m_iTextureCurrent > this.m_TextureList.Count - 1)
                {
                    m_iTextureCurrent = 0;
                }
                this.m_TexturedElement.Texture = this.m_TextureList[m_iTextureCurrent++];
                this.m_iTextureStayFramesTick = 0;
            }

            this.m_iTextureStayFramesTick++;
        }

        #endregion

        #region IDraw Members

        /// <summary>
        /// Always passes, so the bar is never culled.
        /// </summary>
        public bool CullTest(ICuller culler)
        {
            return true;
        }

        /// <summary>
        /// bDraw set to false hides everything; the background and mouse marker draw only while
        /// m_bEditorEnabled is set.
        /// </summary>
        public void Draw(DrawState state)
        {
            if(!bDraw)
                return;
            m_TexturedElement.Draw(state);

            if (m_bEditorEnabled)
            {
                this.backgroundContainer.Draw(state);
                s_MousePic.Draw(state);
            }
        }
        #endregion

        #region IUpdate Members

        /// <summary>
        /// Regen runs before Animate, and the bar asks for a full 60 Hz update rate.
        /// </summary>
        public UpdateFrequency Update(UpdateState state)
        {
            Regen(state);
            Animate();
            return UpdateFrequency.FullUpdate60hz;
        }

        #endregion

        /// <summary>
        /// This method allows the user to change the size of the radio bar.
        /// </summary>
        /// <param name="p_vSize"></param>
        public void SetSize(Vector2 p_vSize)
        {
            // Sets the element straight to the full size, without going through SetPercent or
            // moving the position.
            m_vSize = p_vSize;
            m_TexturedElement.Size = m_vSize;
        }

        /// <summary>
        /// This method will fit the cropped out portion of the textured element to the size of the texture that was assigned
        /// to it and turns off scaling of the element. It is called by the ResetThisRadioBar method but can also be used on its own.
        /// </summary>
        public void FitTexture()
        {
            // Reads the element's current texture, so a texture must already be assigned.
            m_RectDrawSrc = new Rectangle(0, 0, this.m_TexturedElement.Texture.Width, this.m_TexturedElement.Texture.Height);
            m_TexturedElement.TextureCrop = m_RectDrawSrc;
            m_TexturedElement.HorizontalScaling = ElementScaling.Normal;
            m_TexturedElement.VerticalScaling = ElementScaling.Normal;
        }


        #region Properties
        /// <summary>
        /// Setting Size only stores the value; the element is resized on the next SetPercent.
        /// </summary>
        public Vector2 Size
        {
            get { return m_vSize; }
            set { m_vSize = value; }
        }
        public Texture2D Texture
        {
            get { return m_TexturedElement.Texture; }
            set { m_TexturedElement.Texture = value; }
        }
        /// <summary>
        /// Reads and writes the textured element directly, not m_vPosition, so the background and
        /// collision rectangle do not follow.
        /// </summary>
        public Vector2 Position
        {
            get { return m_TexturedElement.Position; }
            set { m_TexturedElement.Position = value; }
        }
        public bool Active
        {
            get { return this.m_bActive; }
            set { this.m_bActive = value; }
        }

        /// <summary>
        /// Leaves the three managers it joined in the constructor, then drops its elements and
        /// empties and nulls the texture list.
        /// </summary>
        public void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            cGame.s_xDrawTargetScreenGui.Remove(this);
            cGame.s_xGlobalContentRegister.Remove(this);
            m_TexturedElement = null;
            this.backgroundContainer = null;
            for (int i = m_TextureList.Count-1; i >= 0 ; i--)
            {
                this.m_TextureList[i] = null;
                this.m_TextureList.RemoveAt(i);
            }
            this.m_TextureList = null;
        }


        #endregion
    }
}
