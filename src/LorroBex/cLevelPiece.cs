/*
 * Runs a floating level piece. While not grabbed, it bobs up and down between random offsets.
 * After it has been inactive for more than ten seconds, Respawn places it far below its original
 * position and sends it rising, attaches a "facelift" entity below it, and may create a steam
 * machine. Update keeps the facelift under the piece until the piece passes its original height.
 * At that point the piece snaps into place and the facelift is launched with a random tilt and a
 * limited lifetime. A static counter gives successive pieces different models.
 */
namespace LorroBex
{
    public class cLevelPiece : Entity
    {
        /// <summary>
        /// Seconds a piece may stay inactive before Update calls Respawn; the timer must exceed
        /// this value.
        /// </summary>
        public const float m_fInactiveTick = 10.0f;
        public static int s_iGrabberCount=0;
        public float m_fScale;
        private bool m_bGrabbed=false;
        public bool m_bGettingGrabbed = false;
        bool m_bGoingUp = false;
        public bool m_bNotGrabbable = false;

        public const float fLevelPieceCenterOffset = 376f;
        public Microsoft.Xna.Framework.BoundingBox m_xBoundingBox = new Microsoft.Xna.Framework.BoundingBox();
        public float m_fSecondsInactive = 0;
        public Microsoft.Xna.Framework.Vector3 m_vOriginalPosition;
        public LevelAlignment m_xAlignment;
        private Microsoft.Xna.Framework.Vector3 m_vMoveTo;
        private Microsoft.Xna.Framework.Vector3 m_vMoveToMin;
        private Microsoft.Xna.Framework.Vector3 m_vMoveToMax;
        /// <summary>
        /// Ranges for the random bob offsets. Random.Next excludes its upper bound, so downward
        /// targets are -15 to -11 and upward targets are 10 to 14.
        /// </summary>
        private int[] m_afMin = new int[2];
        private int[] m_afMax = new int[2];

        public SteamMachine m_xSteamMachine;

        public Entity m_xFacelift;

        /// <summary>
        /// Shared by all pieces: each constructor takes the next entry of the model table below.
        /// </summary>
        private static int iTexSpecifier = 0;

        public cLevelPiece()
        {
            BaseParent = this;

            eType = EntityType.LevelPiece;
            int iTexNumber = 0;
            string sModelName="";
            // Picks the model number for this piece. The counter is post-incremented, and case 19
            // sets it back to 0, so the 21st piece uses case 0 again and the 20-entry pattern
            // repeats.
            switch (iTexSpecifier++)
            {
                case 0:
                       iTexNumber = 1;
                       break;
                case 1:
                    iTexNumber = 2;
                    break;
                case 2:
                       iTexNumber = 3;
                    break;
                case 3:
                    iTexNumber = 4;
                    break;
                case 4:
                    iTexNumber = 4;
                    break;
                case 5:
                    iTexNumber = 5;
                    break;
                case 6:
                    iTexNumber = 1;
                    break;
                case 7:
                    iTexNumber = 2;
                    break;
                case 8:
                    iTexNumber = 6;
                    break;
                case 9:
                    iTexNumber = 3;
                    break;
                case 10:
                    iTexNumber = 7;
                    break;
                case 11:
                    iTexNumber = 5;
                    break;
                case 12:
                    iTexNumber = 1;
                    break;
                case 13:
                    iTexNumber = 2;
                    break;
                case 14:
                    iTexNumber = 4;
                    break;
                case 15:
                    iTexNumber = 6;
                    break;
                case 16:
                    iTexNumber = 7;
                    break;
                case 17:
                    iTexNumber = 5;
                    break;
                case 18:
                    iTexNumber = 1;
                    break;
                case 19:
                    iTexNumber = 3;
                    iTexSpecifier = 0;
                    break;
            }
                // Builds the model path from the chosen number, for example 4 gives "Models/Level
                // Pieces/LevelModels/4alp_C_textured". Numbers range from 1 to 7.
                sModelName = "Models/Level Pieces/LevelModels/" + iTexNumber + "alp_C_textured";

            AddComponent(new TransformComponent(this, new Microsoft.Xna.Framework.Vector3(0, 0, 0)));
            AddComponent(new MeshComponent(this, sModelName));
            AddComponent(new MoveComponent(this,0.5f));

            AddComponent(new LorroBex.MaterialShaderComponent(this));
            // The scale can only be set after TransformComponent has been added, because Transform
            // is read from it. The collider is added after the scale has been set.
            Transform.Scale = new Microsoft.Xna.Framework.Vector3(1.5f, 1f, 1.5f);
            AddComponent(new ColliderComponent(this));


            m_bGettingGrabbed = false;
            m_bIsActive = true;
            m_bGrabbed = false;

            m_afMin[ 0] =-15;
            m_afMin[1] =-10;

            m_afMax[0] = 10;
            m_afMax[1] = 15;

            // Starting bob targets are offsets on Y only: a downward one from -15..-11 and an
            // upward one from 10..14. The piece first heads down.
            m_vMoveToMin = new Microsoft.Xna.Framework.Vector3(0, cMath.s_Random.Next(m_afMin[0], m_afMin[1]), 0);
            m_vMoveToMax = new Microsoft.Xna.Framework.Vector3(0, cMath.s_Random.Next(m_afMax[0], m_afMax[1]), 0);
            m_vMoveTo = m_vMoveToMin;

            // Captured just after the transform is created at the origin, so the value is zero
            // unless other code later assigns the field.
            m_vOriginalPosition = Transform.Position;

            m_bNotGrabbable = false;
            m_bGoingUp = false;
        }

        /// <summary>
        /// Stores fScale in m_fScale and puts the piece back at the origin. Transform.Scale is not
        /// changed here.
        /// </summary>
        public void Init(float fScale,  Microsoft.Xna.Framework.Graphics.Model xModel, Microsoft.Xna.Framework.Graphics.Texture2D xTexture)
        {
            //mesh stuff
            m_fScale = fScale;        

            Transform.Position = Microsoft.Xna.Framework.Vector3.Zero;            
        }

        /// <summary>
        /// Replaces the box with a new default BoundingBox; Respawn calls this.
        /// </summary>
        public void SetBoundingBox()
        {
            m_xBoundingBox = new Microsoft.Xna.Framework.BoundingBox();
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            if (m_xFacelift != null)
            {
                // Places the facelift directly under the piece: the piece's scaled bottom minus
                // the facelift's scaled top. For example, a piece minimum Y of -10 at scale 1 and
                // a facelift maximum Y of 5 at scale 3 give a Y offset of -10 - 15 = -25.
                m_xFacelift.Transform.Position = this.Transform.Position + new Microsoft.Xna.Framework.Vector3(0, Mesh.Model.ModelData.StaticBounds.Minimum.Y * this.Transform.Scale.Y - m_xFacelift.Mesh.Model.ModelData.StaticBounds.Maximum.Y * m_xFacelift.Transform.Scale.Y, 0f);
            }

            if (m_bGettingGrabbed)
            {
                // When a grab is flagged, the warning-light particles are added once and the flag
                // is cleared. This stops a new emitter being added every frame.
                AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.WarningLight));
                 m_bGettingGrabbed = false;
            }
            else
            {
                // Once the piece is inactive and not being grabbed, its particle emitter is
                // removed.
                if (m_xParticleEmitter != null && !m_bIsActive)
                {
                    RemoveComponent(m_xParticleEmitter);
                }
            }

            if (!m_bGrabbed)
            {
                // While not grabbed, the piece moves toward its current X/Z with the Y offset as
                // the target height, at speed 0.5.
                if (m_xMove != null)
                {
                    m_xMove.Speed = 0.5f;
                    Microsoft.Xna.Framework.Vector3 lvMoveFrom = new Microsoft.Xna.Framework.Vector3(m_xTransform.Position.X,0f,m_xTransform.Position.Z);
                    m_xMove.MoveTo(lvMoveFrom + m_vMoveTo, true,false);

                    if (m_xMove.bMoveToOnMoveToDone)
                    {
                        // When a move finishes, the target alternates. After reaching a downward
                        // target such as -12, a new upward target is rolled in 10..14; otherwise a
                        // new downward target is rolled in -15..-11.
                        if (m_vMoveTo.Y <= m_vMoveToMin.Y)
                        {
                            float fY1 = cMath.s_Random.Next(m_afMax[0], m_afMax[1]);
                            m_vMoveToMax = new Microsoft.Xna.Framework.Vector3(0, fY1, 0);
                            m_vMoveTo.Y = m_vMoveToMax.Y;
                        }
                        else
                        {
                            float fY0 = cMath.s_Random.Next(m_afMin[0], m_afMin[1]);
                            m_vMoveToMin = new Microsoft.Xna.Framework.Vector3(0, fY0, 0);
                            m_vMoveTo = m_vMoveToMin;
                        }
                    }
                }
            }

            if (m_bIsActive)
            {
                if (m_xMove != null)
                {
                    // World bounds are only checked for active pieces that have a MoveComponent.
                    CheckWorldBounds();
                }

                if (m_bGrabbed)
                {
                    if (!m_bNotGrabbable)
                    {
                        if (m_bGoingUp)
                        {
                            // Respawn sets the speed to 15 and starts the piece 15000 units down.
                            // Once it rises above Y -100, it slows to the bob speed of 0.5.
                            if (m_xTransform.Position.Y > -100 && m_xMove.Speed == 15f)
                            {
                                m_xMove.Speed = 0.5f;
                            }

                            // After passing the original height, the piece snaps back to it, the
                            // grab and rising flags are cleared, and any steam machine is
                            // initialised.
                            if (m_xTransform.Position.Y > m_vOriginalPosition.Y)
                            {
                                Transform.Position = m_vOriginalPosition;
                                m_bGoingUp = false;
                                m_bGrabbed = false;
                                if (m_xSteamMachine != null)
                                {
                                    m_xSteamMachine.Init();
                                }
                                // Depends on the facelift that Respawn created. The facelift gets
                                // 14 seconds to live and a random tilt, loses its particle emitter
                                // after its update, and is detached from this piece.
                                m_xFacelift.fTimeToLive = 14;
                                float fRotateY=0f;
                                float fRotateX = 0f;
                                // Next(0, 4) returns 0 to 3, and each value selects one of the
                                // four sign combinations of ±0.1 for the Y and X rotation.
                                float fRand = cMath.s_Random.Next(0, 4);
                                if(fRand == 0f)
                                {
                                    fRotateY = 0.1f;
                                    fRotateX = 0.1f;
                                }
                                else if (fRand == 1f)
                                {
                                    fRotateY = -0.1f;
                                    fRotateX = -0.1f;
                                }
                                else if (fRand == 2f)
                                {
                                    fRotateY = -0.1f;
                                    fRotateX = 0.1f;
                                }
                                else 
                                {
                                    fRotateY = 0.1f;
                                    fRotateX = -0.1f;
                                }
                                m_xFacelift.Move.RotateToAdd(new Microsoft.Xna.Framework.Vector3(40f, 0, 40f), new Microsoft.Xna.Framework.Vector3(fRotateY, 0f, fRotateX), true);
                                m_xFacelift.RemoveComponentAfterUpdate(m_xFacelift.ParticleEmitter);
                                m_xFacelift = null;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // The inactivity time grows by each frame's delta. For example, with 0.016 second
                // frames, the 626th frame pushes it past 10 seconds and triggers Respawn.
                m_fSecondsInactive += p_xState.DeltaTimeSeconds;
                if (m_fSecondsInactive > m_fInactiveTick)
                {
                    Respawn();
                }
            }
        }

        /// <summary>
        /// The attached facelift is released along with the piece, so it does not outlive it.
        /// </summary>
        public override void Release()
        {
            if (m_xFacelift != null)
            {
                m_xFacelift.Release();
            }
            m_xFacelift = null;
            base.Release();
        }

        /// <summary>
        /// Reactivates the piece 15000 units below its original position, with speed 15 and an
        /// upward Y velocity. It then resets the inactivity timer, marks the piece as rising and
        /// attaches a new facelift.
        /// </summary>
        public void Respawn() 
        {
            m_bIsActive = true;

            Transform.Position = m_vOriginalPosition - new Microsoft.Xna.Framework.Vector3(0, 15000, 0);
            m_xMove.Speed = 15f;
            m_xMove.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
            m_xMove.SetVelocityY(1f);
            SetBoundingBox();
            m_fSecondsInactive = 0;
            m_bGoingUp = true;
            
            CreateFacelift();

            // A steam machine is only considered while fewer than three exist. After more than
            // three respawns without one, the roll is forced to 0; otherwise Next(0, 2) gives an
            // even chance. Each roll that creates no machine increases the skip counter.
            if (SteamMachine.s_iSteamMachineCount < 3)
            {
                int iSteamMachineRoll;
                if (SteamMachine.s_iLevelPiecesNotSpawnedSteamMachineCount > 3)
                {
                    iSteamMachineRoll = 0;
                }
                else
                {
                     iSteamMachineRoll = cMath.s_Random.Next(0, 2);
                }
                if (iSteamMachineRoll == 0)
                {

                    // Only the four edge alignments get a steam machine; any other alignment gets
                    // none, even after a winning roll.
                    if (m_xAlignment == LevelAlignment.Top || m_xAlignment == LevelAlignment.Bottom || m_xAlignment == LevelAlignment.Right || m_xAlignment == LevelAlignment.Left)
                    {
                        Microsoft.Xna.Framework.Vector3 lvSteamMachinePosition = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
                        switch (m_xAlignment)
                        {
                            case LevelAlignment.Top:
                                // The machine sits 600 above the piece's current, lowered position
                                // and 100 units toward the level along Z or X. For example, an
                                // original position at the origin with Top alignment gives (0,
                                // -14400, 100).
                                lvSteamMachinePosition = new Microsoft.Xna.Framework.Vector3(m_vOriginalPosition.X, m_xTransform.Position.Y + 600, m_vOriginalPosition.Z + 100);
                                break;
                            case LevelAlignment.Bottom:
                                lvSteamMachinePosition = new Microsoft.Xna.Framework.Vector3(m_vOriginalPosition.X, m_xTransform.Position.Y + 600, m_vOriginalPosition.Z - 100);
                                break;
                            case LevelAlignment.Left:
                                lvSteamMachinePosition = new Microsoft.Xna.Framework.Vector3(m_vOriginalPosition.X + 100, m_xTransform.Position.Y + 600, m_vOriginalPosition.Z);
                                break;
                            case LevelAlignment.Right:
                                lvSteamMachinePosition = new Microsoft.Xna.Framework.Vector3(m_vOriginalPosition.X - 100, m_xTransform.Position.Y + 600, m_vOriginalPosition.Z);
                                break;
                        }

                        m_xSteamMachine = new SteamMachine(this, lvSteamMachinePosition);
                    }
                }
                else
                {
                    SteamMachine.s_iLevelPiecesNotSpawnedSteamMachineCount++;
                }
            }
        }

        /// <summary>
        /// Builds the facelift as a separate entity with a mesh, movement, physics with extra
        /// gravity 11, particles and a scale of 3. Its move speed is copied from the piece, which
        /// Respawn has just set to 15. Its first position comes from the piece's scaled lower
        /// bound, and Update re-places it under the piece every frame.
        /// </summary>
        public void CreateFacelift()
        {
            m_xFacelift = new Entity();
            m_xFacelift.AddComponent(new TransformComponent(m_xFacelift, Transform.Position - new Microsoft.Xna.Framework.Vector3(0, Mesh.Model.ModelData.StaticBounds.Minimum.Y * this.Transform.Scale.Y,0f)));
            m_xFacelift.AddComponent(new MeshComponent(m_xFacelift, "Models\\Facelift\\facelift"));
            m_xFacelift.AddComponent(new MoveComponent(m_xFacelift, Move.Speed));
            m_xFacelift.AddComponent(new PhysicsComponent(m_xFacelift));
            m_xFacelift.AddComponent(new ParticleComponent(m_xFacelift,ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.FaceLift));
            m_xFacelift.Physics.fAddedGravity = 11f;
            m_xFacelift.Transform.Scale = new Microsoft.Xna.Framework.Vector3(3f, 3f, 3f);
            m_xFacelift.eType = EntityType.Facelift;
        }

        /// <summary>
        /// Level pieces react to no collisions.
        /// </summary>
        public override void HandleCollision(Entity p_xEntity)
        {
        }

		#region Properties
        /// <summary>
        /// Lets other code set or read the grab state. The rising and snapping logic in Update only
        /// runs while this is true; while it is false, the bobbing branch runs instead.
        /// </summary>
        public bool IsGrabbed
        {
            get { return m_bGrabbed; }
            set { m_bGrabbed = value; }
        }
        #endregion
    }
}
