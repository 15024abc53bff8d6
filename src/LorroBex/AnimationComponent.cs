///Purpose: AnimationComponent
///Info:    Each AnimationComponent has a associated Entity.
///         An Entity is build out of components.
///         An Entity has one AnimationComponent.
///Paths:   Core->Entity->Components->AnimationComponent

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace LorroBex
{
    using Xen;
    using Xen.Ex.Graphics;

    /// <summary>
    /// Plays skeletal animation clips on the parent entity's mesh and cross-fades between them.
    /// Each Anim code maps to a clip index in the mesh's animation controller. Starting a clip
    /// makes it the current instance and moves the old current instance into the previous slot.
    /// Update then moves weight from the previous instance to the current one.
    /// </summary>
    public class AnimationComponent : Component
    {
        public int iIdx;
        /// <summary>
        /// Update restores this speed when a one-shot clip finishes. ResetAnimation sets 1.2
        /// instead, not this value.
        /// </summary>
        private const float m_fOriginalPlaybackSpeed = 1.0f;
        // Animation codes to push in order to start a animation
        public enum Anim
        { 
            WALK = 0,
            IDLE = 1,
            FORWARD_RUN = 2,
            SHOOT = 3,
            DASH = 4,
            BACKWARD_RUN = 5,
            STRAFE_LEFT = 6,
            STRAFE_RIGHT = 7,
            JUMP = 8,
            SHOOT_FORWARD_RUN = 9,
            SHOOT_BACKWARD_RUN = 10,
            SHOOT_LEFT_RUN = 11,
            SHOOT_RIGHT_RUN = 12,
            MELEE_ONE = 13,
            MELEE_TWO = 14,
            MELEE_THREE = 15,
            SHOOT_SMALL = 16,
            SHOOT_MEDIUM = 17,
            SHOOT_BIG = 18,
            ULTI = 19,
            KNOCKBACK = 20,
            JETPACK = 21,
            GRENADE_THROW = 22,
            SHOOT_IDLE = 23,
            /// <summary>
            /// SIZE is not an animation. Its value, 24, sizes m_aiAnimations, so every code above
            /// must stay a contiguous index starting at 0.
            /// </summary>
            SIZE
        }
        /// <summary>
        /// Private and only ever set to true, by the three Play methods. Nothing in this class
        /// clears it, so IsPlaying reports whether any clip has been started.
        /// </summary>
        private bool m_bIsPlaying;                              //check whether animation is already playing
        private AnimationController m_AnimController;           //animations for mesh are controlled by this
        /// <summary>
        /// Holds an Anim code, not a clip index, or -1 when nothing is current. The constructor
        /// doesn't set it, so it starts at 0, which is WALK's code.
        /// </summary>
        private int m_iCurrentAnimation;                        //current animation
        /// <summary>
        /// Update raises this instance's Weighting toward 1 while the previous instance's weight
        /// falls toward 0.
        /// </summary>
        private AnimationInstance m_AnimInstance;               //this Instance for Running animation
        private AnimationInstance m_PreviousAnimInstance;
        /// <summary>
        /// Indexed by Anim code. -1 marks a code the model has no clip for, and every Play method
        /// rejects those codes.
        /// </summary>
        private int[] m_aiAnimations;                           // int array for different animation clips
        /// <summary>
        /// Copied into each new instance as it starts. The PlaybackSpeed setter also pushes it into
        /// the running instance.
        /// </summary>
        private float m_fPlaybackSpeed;                         // Animation PlaybackSpeed (t * PlaybackSpeed = FasterAnim)
        /// <summary>
        /// The amount the previous instance's weight drops on each Update during a fade. It is 0
        /// until set through WeightingValue or until a one-shot clip finishes, which sets it to
        /// 0.03.
        /// </summary>
        private float m_fWeightingValue;
        public float m_fSavedPlaybackValue;

        // constructors
        public AnimationComponent(Entity p_xParent)
        {
            // Set first because the mesh and type checks below read the parent.
            m_xParent = p_xParent;                              //set p_xParent to Parent of this instance

            m_bIsPlaying = false;                               //standart: no animation is playing, when you create one component
            m_aiAnimations = new int[Convert.ToInt32(Anim.SIZE)]; // declare size of integer array
            m_fPlaybackSpeed = m_fOriginalPlaybackSpeed;        // set animation speed (t * PlaybackSpeed)
            // Without a mesh the controller stays null and every slot stays -1. Every Play call
            // then returns at its first check and never touches the null controller.
            if (m_xParent.Mesh != null)
            {
                if (m_xParent.eType == EntityType.Player)
                    m_AnimController = m_xParent.Mesh.Model.GetAnimationController();
                else
                    m_AnimController = m_xParent.Mesh.Model.GetAnimationController();
            }
            // Placeholder instances give Update and the first Play call something to read and
            // disable before any clip has started.
            m_AnimInstance = new AnimationInstance();
            m_PreviousAnimInstance = new AnimationInstance();

            for (int i = 0; i < m_aiAnimations.Count(); ++i)
            {
                m_aiAnimations[i] = -1;                         // set every animation to not existent --> push only existent ones in the array
            }
            if (m_AnimController != null)                                  // if animationController is set
            {
                // Players bind the full set of named clips. Any other entity type binds only
                // FORWARD_RUN and SHOOT.
                if (m_xParent.eType == EntityType.Player)
                {
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.FORWARD_RUN)] =                  //add all animation from the collada file
                    m_AnimController.AnimationIndex("Forward_Run");
                    // SHOOT and SHOOT_IDLE both resolve to the same "Shoot_Idle" clip.
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT)] = 
                        m_AnimController.AnimationIndex("Shoot_Idle");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.IDLE)] = 
                        m_AnimController.AnimationIndex("Idle");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.DASH)] = 
                        m_AnimController.AnimationIndex("Dash");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.BACKWARD_RUN)] =
                        m_AnimController.AnimationIndex("Backward_Run");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.STRAFE_LEFT)] =
                        m_AnimController.AnimationIndex("Strafe_Left");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.STRAFE_RIGHT)] =
                        m_AnimController.AnimationIndex("Strafe_Right");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.JUMP)] =
                        m_AnimController.AnimationIndex("Take 008");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT_FORWARD_RUN)] =
                        m_AnimController.AnimationIndex("Shoot_Forward_Run");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT_BACKWARD_RUN)] =
                        m_AnimController.AnimationIndex("Shoot_Backward_Run");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT_LEFT_RUN)] =
                        m_AnimController.AnimationIndex("Shoot_Left_Run");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT_RIGHT_RUN)] =
                        m_AnimController.AnimationIndex("Shoot_Right_Run");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.MELEE_ONE)] =
                        m_AnimController.AnimationIndex("Melee_One");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.MELEE_TWO)] =
                        m_AnimController.AnimationIndex("Melee_Two");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.MELEE_THREE)] =
                        m_AnimController.AnimationIndex("Melee_Three");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.ULTI)] =
                        m_AnimController.AnimationIndex("Ulti");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.KNOCKBACK)] =
                        m_AnimController.AnimationIndex("Knockback");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.JETPACK)] =
                        m_AnimController.AnimationIndex("Jetpack");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.GRENADE_THROW)] =
                        m_AnimController.AnimationIndex("Grenade_Throw");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT_IDLE)] =
                        m_AnimController.AnimationIndex("Shoot_Idle");
                }
                else
                {
                    // WALK, IDLE and every other code stay -1 here, so Play calls for them return
                    // early on non-player entities.
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.FORWARD_RUN)] =
                        m_AnimController.AnimationIndex("Take 001");
                    m_aiAnimations[Convert.ToInt32(AnimationComponent.Anim.SHOOT)] =
                        m_AnimController.AnimationIndex("Take 002");
                }
            }
        }

        // Update method
        public override void Update(Entity xEntity, UpdateState p_xState)
        {
            // Without a controller no weights are touched, and Enabled keeps whatever was last
            // set.
            if (m_AnimController != null)
            {
                // When a one-shot clip ends, the current code is cleared so the same code can be
                // played again and ShouldIdleOrRun returns true. The speed is restored, and later
                // fades step by 0.03 per Update.
                if (!m_AnimInstance.Looping)                                                //flip values when, necessary (f.ex fading animations)
                    if(m_AnimInstance.AnimationFinished)
                    {
                        m_iCurrentAnimation = -1;
                        m_fPlaybackSpeed = m_fOriginalPlaybackSpeed;

                        m_fWeightingValue = 0.03f;
                    }

                // The four shoot-while-running clips skip the fade and take full weight at once.
                if ((m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_FORWARD_RUN  || 
                        m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_BACKWARD_RUN ||
                        m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_LEFT_RUN     ||
                        m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_RIGHT_RUN    )
                    )
                {
                    m_AnimInstance.Weighting = 1f;
                    m_PreviousAnimInstance.Weighting = 0f;
                }


                // Cross-fade step: the previous weight falls by m_fWeightingValue and the current
                // one takes the rest, so the pair sums to 1. With a step of 0.03 starting from
                // 1/0, the current weight passes 0.9667 on about the 33rd Update (0.99) and snaps
                // to 1.
                if (m_AnimInstance.Weighting != 1.0f)
                {
                    m_PreviousAnimInstance.Weighting -= m_fWeightingValue;
                    m_AnimInstance.Weighting = 1f - m_PreviousAnimInstance.Weighting;
                    if (m_AnimInstance.Weighting>0.9666666666)
                    {
                        m_AnimInstance.Weighting = 1f;
                        m_PreviousAnimInstance.Weighting = 0f;
                    }
                }

                // If float error leaves the pair not summing to exactly 1, each weight is rounded
                // to the nearest whole number, e.g. 0.3 becomes 0 and 0.7 becomes 1. A fractional
                // part of exactly 0.5 matches neither branch and is left as it is.
                if (m_PreviousAnimInstance.Weighting + m_AnimInstance.Weighting != 1.0f)
                {
                    if (Math.Abs(m_PreviousAnimInstance.Weighting - (int)m_PreviousAnimInstance.Weighting) < 0.5f)
                    {
                        m_PreviousAnimInstance.Weighting = (int)m_PreviousAnimInstance.Weighting;
                    }
                    else if (Math.Abs(m_PreviousAnimInstance.Weighting - (int)m_PreviousAnimInstance.Weighting) > 0.5f)
                    {
                        m_PreviousAnimInstance.Weighting = (int)m_PreviousAnimInstance.Weighting + 1.0f;
                    }

                    if (Math.Abs(m_AnimInstance.Weighting - (int)m_AnimInstance.Weighting) < 0.5f)
                    {
                        m_AnimInstance.Weighting = (int)m_AnimInstance.Weighting;
                    }
                    else if (Math.Abs(m_AnimInstance.Weighting - (int)m_AnimInstance.Weighting) > 0.5f)
                    {
                        m_AnimInstance.Weighting = (int)m_AnimInstance.Weighting + 1.0f;
                    }
                }
                // Zero-weight instances are disabled. This runs on every Update, so it overrides
                // any value set through the Enabled property.
                m_AnimInstance.Enabled = m_AnimInstance.Weighting != 0;
                m_PreviousAnimInstance.Enabled = m_PreviousAnimInstance.Weighting != 0;
            }
        }

        /// <summary>
        /// Starts the looping clip for Anim code p_iIdx and makes the old current instance the
        /// previous one, so Update fades between them. Returns false if the code has no clip or is
        /// already current. p_iIdx must be in 0..23, or the array lookup throws.
        /// </summary>
        public bool PlayLoopingAnim(int p_iIdx)
        {
            if (m_aiAnimations[p_iIdx] == -1)                               //if animation not exists return
            {
                return false;
            }
            if(m_iCurrentAnimation == p_iIdx)                               //if animaiton is already playing return
            {
                return false;
            }

            // The instance leaving the previous slot is disabled before the slot is reused, so at
            // most two instances stay enabled.
            m_PreviousAnimInstance.Enabled = false;
            m_PreviousAnimInstance = m_AnimInstance;

            m_AnimInstance = m_AnimController.PlayLoopingAnimation(m_aiAnimations[p_iIdx]);      //push AnimInstance to Controller
            m_AnimInstance.PlaybackSpeed = m_fPlaybackSpeed;
            m_iCurrentAnimation = p_iIdx;                                   //declare current animation < p_idx
            m_bIsPlaying = true;                                            // declare that this animation is playing
            // The new instance takes whatever weight the previous one lacks. For example, if the
            // old current instance was mid-fade at 0.6, it becomes previous at 0.6 and the new
            // clip starts at 0.4.
            m_AnimInstance.Weighting = 1 - m_PreviousAnimInstance.Weighting;
            return true;                                                    //return true after done
        }

        /// <summary>
        /// Same as the one-argument overload. When p_bSnapAnimation is true, the new clip takes
        /// full weight immediately instead of fading in.
        /// </summary>
        public bool PlayLoopingAnim(int p_iIdx, bool p_bSnapAnimation)
        {
            if (m_aiAnimations[p_iIdx] == -1)                               //if animation not exists return
            {
                return false;
            }
            if (m_iCurrentAnimation == p_iIdx)                               //if animaiton is already playing return
            {
                return false;
            }

            m_PreviousAnimInstance.Enabled = false;
            m_PreviousAnimInstance = m_AnimInstance;

            m_AnimInstance = m_AnimController.PlayLoopingAnimation(m_aiAnimations[p_iIdx]);      //push AnimInstance to Controller
            m_AnimInstance.PlaybackSpeed = m_fPlaybackSpeed;
            m_iCurrentAnimation = p_iIdx;                                   //declare current animation < p_idx
            m_bIsPlaying = true;                                            // declare that this animation is playing
            m_AnimInstance.Weighting = 1 - m_PreviousAnimInstance.Weighting;

            if(p_bSnapAnimation)
            {
                m_AnimInstance.Weighting = 1.0f;
                m_PreviousAnimInstance.Weighting = 0.0f;
            }
            return true;                                                    //return true after done
        }

        /// <summary>
        /// Starts a non-looping clip the same way as PlayLoopingAnim. It returns -1 when nothing
        /// started, otherwise the new instance's AnimationDuration. When the clip finishes, Update
        /// clears the current code.
        /// </summary>
        public float PlayAnim(int p_iIdx)
        {
            if (m_aiAnimations[p_iIdx] == -1)                               //if animation not exists return
            {
                return -1f;
            }
            if (m_iCurrentAnimation == p_iIdx)                               //if animaiton is already playing return
            {
                return -1f;
            }

            m_PreviousAnimInstance.Enabled = false;
            m_PreviousAnimInstance = m_AnimInstance;

            m_AnimInstance = m_AnimController.PlayAnimation(m_aiAnimations[p_iIdx]);      //push AnimInstance to Controller
            m_AnimInstance.PlaybackSpeed = m_fPlaybackSpeed;
            m_iCurrentAnimation = p_iIdx;                                   //declare current animation < p_idx
            m_bIsPlaying = true;                                            // declare that this animation is playing
            m_AnimInstance.Weighting = 1 - m_PreviousAnimInstance.Weighting;

            return       m_AnimInstance.AnimationDuration;                                             //return animation duration
        }

        /// <summary>
        /// True when no code is current, or when the current code is IDLE, a run or strafe, a
        /// shoot-run or SHOOT_IDLE. False for codes such as SHOOT, DASH, JUMP or MELEE_ONE, and for
        /// the initial value 0 (WALK).
        /// </summary>
        public bool ShouldIdleOrRun()
        {
            bool flag = false;

            if (m_iCurrentAnimation == -1)
            {
                flag = true;
            }
            else
            if (m_iCurrentAnimation == (int)AnimationComponent.Anim.IDLE ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.FORWARD_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.BACKWARD_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.STRAFE_LEFT ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.STRAFE_RIGHT ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_FORWARD_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_BACKWARD_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_LEFT_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_RIGHT_RUN ||
                m_iCurrentAnimation == (int)AnimationComponent.Anim.SHOOT_IDLE)
            {
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Clearing the code lets the next Play call for any code pass the already-playing check.
        /// The 1.2 speed only reaches instances started afterwards; the running instance keeps its
        /// speed.
        /// </summary>
        public void ResetAnimation()
        {
            m_iCurrentAnimation = -1;
            m_fPlaybackSpeed = 1.2f;
        }

        #region MuchGetterAnSetter

        /// <summary>
        /// Replacing the instance leaves the previous slot, the weights and the current code
        /// unchanged.
        /// </summary>
        public AnimationInstance AnimInstance
        {
            get { return m_AnimInstance; }
            set { m_AnimInstance = value; }
        }

        public bool IsPlaying
        {
            get { return m_bIsPlaying; }
        }

        public int CurrentAnimation
        {
            get { return m_iCurrentAnimation; }
        }

        public float WeightingValue
        {
            get { return m_fWeightingValue; }
            set { m_fWeightingValue = value; }
        }

        /// <summary>
        /// Also applied to the running instance, and to every clip started later.
        /// </summary>
        public float PlaybackSpeed
        {
            get { return m_fPlaybackSpeed; }
            set 
            { 
                m_fPlaybackSpeed = value;
                m_AnimInstance.PlaybackSpeed = m_fPlaybackSpeed;
            }
        }

        /// <summary>
        /// Reads and writes only the current instance. Update recomputes Enabled from the weight on
        /// its next run.
        /// </summary>
        public bool Enabled
        {
            get { return m_AnimInstance.Enabled; }
            set { m_AnimInstance.Enabled = value; }
        }

        #endregion
    }
}
