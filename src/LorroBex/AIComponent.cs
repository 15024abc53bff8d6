/*
 * Steers a computer-controlled Player and also spends its ability points on the character
 * customize screen. The static StateBypass runs the customize step for every playing AI-enabled
 * slot. Update calls Gameplay only during GamePlay or SuddenDeath. Gameplay locks onto the
 * lowest-health living opponent through FindTarget, moves by the AiState machine (towards the
 * target, then a timed random walk, then back inside the arena box), aims, and runs each ability
 * routine in a fixed order. Each routine keeps its own timer, advanced by DeltaTimeSeconds, and
 * several of its thresholds are redrawn at random on every call.
 */
namespace LorroBex
{
    using Xen.Ex.Graphics2D;
    using Xen.Input;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Xen;

    public class AIComponent : Component
    {
        static bool AIEnabled = true;
        /// <summary>
        /// Set once CharacterCustomize has spent the points, and cleared by every gameplay Update,
        /// so the next customize screen spends points again.
        /// </summary>
        private bool m_bSkillDone = false;
        /// <summary>
        /// Static, so one timer is shared by all AI players.
        /// </summary>
        private static float s_fStateBypassTime = 0f;

        private enum AiState
        {
            MoveTowardsTarget,
            MoveInRandomDirection,
            AdjustPosition,
            MoveInOppositeDirection
        }

        public bool bEnabled;
        private int m_iPlayerIdx;
        private Player m_xPlayer;
        private Player m_xTargetPlayer;
        private bool m_bGotTarget;
        public int m_iTargetIndex;
        /// <summary>
        /// Seconds spent in the random walk. Every transition into MoveTowardsTarget leaves it at
        /// 0, and MoveInRandomDirection reads 0 as the signal to draw a new direction.
        /// </summary>
        private float m_fStateTimer;
        private AiState m_xAiState;
        private float m_fShootTimer;
        private float m_fGrenadeTimer;
        private float m_fGrenadeTime = 4f;
        private float m_fRandomMoveTime = 4f;
        private float m_fAbzTimer;
        private float m_fMeleeTimer;
        private bool m_bAbzActive;
        /// <summary>
        /// X feeds the X velocity and Y feeds the Z velocity, and each lies in [-1, 1).
        /// </summary>
        private Vector2 m_vRandomDir;
        
        public bool bFoundSteam;
        public SteamCloud xSteamCloud;

        private float m_fUpdate;
        
        /// <summary>
        /// Edge flags: m_bMissileActivated keeps Missile.Activate from being called every frame,
        /// and m_bDash lets Dash fire once per entry into range.
        /// </summary>
        private bool m_bMissileActivated;
        private bool m_bDash;

        public AIComponent(Entity p_xEntity, int p_iPlayerIdx)
        {
            this.m_fStateTimer = 0f;
            this.m_xAiState = AiState.MoveTowardsTarget;
            this.m_fShootTimer = 0f;
            this.m_fGrenadeTimer = 0f;
            this.m_fAbzTimer = 0f;
            this.m_fMeleeTimer = 0f;
            this.m_bAbzActive = false;
    
            // p_xEntity must be a Player, or this cast throws InvalidCastException.
            this.m_xParent = (Player)p_xEntity;
            this.m_xType = ComponentType.AIComponent;
            this.m_xPlayer = (Player)this.m_xParent;
            this.m_iPlayerIdx = p_iPlayerIdx;
            this.bEnabled = false;
            this.m_bGotTarget = false;
            this.m_iTargetIndex = 0;
            this.m_vRandomDir = Vector2.Zero;

            this.m_fUpdate = this.RandomFloat(0.1f, 0.5f);
        }

        /// <summary>
        /// Example: if the shared timer stood at 1.2 s when customize began, the AI slots are
        /// processed about 1.8 s later. From then on they are processed every frame, because the
        /// timer is only reset outside customize. CharacterCustomize then returns early through
        /// m_bSkillDone, while the slot's ability points are zeroed and its next-button flag is set
        /// again on each frame.
        /// </summary>
        public static void StateBypass( Xen.UpdateState p_xState )
        {
            if( AIEnabled == false )
                return;

            if( s_fStateBypassTime >= 3f )
            {
                if( State.GetInstance().xGameState == State.GameState.CharacterCustomize )
                {
                    for( int i = 0; i < 4; i++ )
                    {
                        if( cGame.m_axPlayerList[i].bPlaying == true && ((AIComponent)cGame.m_axPlayerList[i].GetComponent( ComponentType.AIComponent )).bEnabled == true )
                        {
                            ((AIComponent)cGame.m_axPlayerList[i].GetComponent( ComponentType.AIComponent )).CharacterCustomize( p_xState );
                            ((CharacterCustomizeState)State.GetState()).m_xCustomizeScene.m_axCharacterScene[i].m_iAbilityPoints = 0;
                            ((CharacterCustomizeState)State.GetState()).m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = true;
                        }
                    }
                }
                else
                {
                    // Outside customize the timer wraps to 0 on reaching 3 seconds, so the wait
                    // after entering customize is at most about 3 seconds.
                    s_fStateBypassTime = 0f;
                }
            }

            s_fStateBypassTime += p_xState.DeltaTimeSeconds;
        }

        public override void Update(Entity p_xEntity, Xen.UpdateState p_xState)
        {
            if( State.GetGameState() == State.GameState.GamePlay || State.GetGameState() == State.GameState.SuddenDeath )
            {
                this.Gameplay( p_xEntity, p_xState );
                this.m_bSkillDone = false;
            }

            base.Update(p_xEntity, p_xState);
        }

        /// <summary>
        /// Spends each ability point, one per pass, on the first of Missile, Melee, Dash,
        /// RemoteMine and Shield whose iLevel is below 9.
        /// </summary>
        public void CharacterCustomize( Xen.UpdateState p_xState )
        {
            if( m_bSkillDone == true )
                return;

            Player xPlayer = (Player)this.m_xParent;
            while( xPlayer.xPlayerData.iAbilityPoints > 0 )
            {
                if( xPlayer.PlayerAbilityComponent.Missile.iLevel < 9 )
                {
                    xPlayer.PlayerAbilityComponent.Missile.NextLevel();
                }
                else if( xPlayer.PlayerAbilityComponent.Melee.iLevel < 9 )
                {
                    xPlayer.PlayerAbilityComponent.Melee.NextLevel();
                }
                else if( xPlayer.PlayerAbilityComponent.Dash.iLevel < 9 )
                {
                    xPlayer.PlayerAbilityComponent.Dash.NextLevel();
                }
                else if( xPlayer.PlayerAbilityComponent.RemoteMine.iLevel < 9 )
                {
                    xPlayer.PlayerAbilityComponent.RemoteMine.NextLevel();
                }
                else if( xPlayer.PlayerAbilityComponent.Shield.iLevel < 9 )
                {
                    xPlayer.PlayerAbilityComponent.Shield.NextLevel();
                }

                // The point is spent even when all five abilities are at 9, so the loop always
                // ends.
                --xPlayer.xPlayerData.iAbilityPoints;
            }

            m_bSkillDone = true;
        }

        /// <summary>
        /// A target is searched for only when none is held. When the held target dies, the flag is
        /// cleared and the frame is skipped, so a new target is chosen on the next call.
        /// </summary>
        public void Gameplay(Entity p_xEntity, Xen.UpdateState p_xState)
        {
            if (!this.bEnabled)
                return;

            if (this.m_xPlayer.m_bIsDead == true)
                return;

            if (!this.m_bGotTarget)
            { // find atarget
                if (!this.FindTarget())
                    return;
            } // ~find atarget

            if (this.m_xTargetPlayer.m_bIsDead)
            {
                m_bGotTarget = false;
                return;
            }

            if (this.m_xAiState == AiState.MoveTowardsTarget)
            {
                this.MoveToTarget();
            }
            else if (this.m_xAiState == AiState.MoveInRandomDirection)
            {
                this.MoveInRandomDirection(p_xState);
            }
            else if (this.m_xAiState == AiState.AdjustPosition)
            {
                this.AdjustPosition(p_xState);
            }
            // Aiming and abilities run whatever the movement state.
            this.AimAtTarget();
            this.Abilities(p_xState);

        }

        private void GoToSteam()
        {

        }

        private void FindSteam()
        {
            int fCountSteam = SteamCloud.s_axSteamClouds.Count;
        }

        /// <summary>
        /// Uniform value in [min, max). For example, min 0.1, max 0.5 and NextDouble 0.25 give 0.1
        /// + 0.25 * 0.4 = 0.2.
        /// </summary>
        private float RandomFloat(float min, float max)
        {
            return min + (float)cMath.s_Random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Keeps the missile ability active, then after a hold time deactivates it, resets the
        /// timer and reactivates it on the next call. The limit is redrawn on every call: 2.3 to
        /// 3.8 seconds when the target is within 2400 units, and 3 to 6 seconds beyond that.
        /// </summary>
        private void ShootMissile(Xen.UpdateState p_xState)
        {
            if (this.getTargetDistance( this.m_xPlayer, this.m_xTargetPlayer ) <= 2400f)
            {
                if (this.m_fShootTimer >= this.RandomFloat(2.3f, 3.8f))
                {
                    this.m_xPlayer.PlayerAbilityComponent.Missile.DeActivate();
                    this.m_fShootTimer = 0f;
                    this.m_bMissileActivated = false;
                }
                else
                {
                    if (!this.m_bMissileActivated)
                    {
                        this.m_xPlayer.PlayerAbilityComponent.Missile.Activate();
                        this.m_bMissileActivated = true;
                    }
                }
            }
            else
            {
                if (this.m_fShootTimer >= this.RandomFloat(3f, 6f))
                {
                    this.m_xPlayer.PlayerAbilityComponent.Missile.DeActivate();
                    this.m_fShootTimer = 0f;
                    this.m_bMissileActivated = false;
                }
                else
                {
                    if (!this.m_bMissileActivated)
                    {
                        this.m_xPlayer.PlayerAbilityComponent.Missile.Activate();
                        this.m_bMissileActivated = true;
                    }
                }
            }
            this.m_fShootTimer += p_xState.DeltaTimeSeconds;
        }

        /// <summary>
        /// Acts only while the target is at or beyond the mine's fRange. The timer advances only
        /// then, so time spent closer does not count toward the next throw, whose interval after
        /// each throw is drawn from 4 to 100 seconds.
        /// </summary>
        private void ThrowGrenade(Xen.UpdateState p_xState)
        {
            if (this.getTargetDistance(this.m_xPlayer, this.m_xTargetPlayer) >= ((Player)this.m_xParent).PlayerAbilityComponent.RemoteMine.xRemoteMineData.fRange)
            {
                if (this.m_fGrenadeTimer >= this.m_fGrenadeTime)
                {
                    this.m_xPlayer.PlayerAbilityComponent.RemoteMine.Activate();
                    this.m_fGrenadeTimer = 0f;
                    this.m_fGrenadeTime = this.RandomFloat(4f, 100f);
                }
                this.m_fGrenadeTimer += p_xState.DeltaTimeSeconds;
            }
        }

        /// <summary>
        /// Fires at most once per second while the target is within a range drawn fresh each frame
        /// from 50 to 300 units. The timer keeps its value while the target is out of range.
        /// </summary>
        private void Melee(Xen.UpdateState p_xState)
        {
            if (this.getTargetDistance(this.m_xPlayer, this.m_xTargetPlayer) <= RandomFloat(50f, 300f) )
            {
                if (this.m_fMeleeTimer >= 1f)
                {
                    this.m_xPlayer.PlayerAbilityComponent.Melee.Activate();
                    this.m_fMeleeTimer = 0f;
                }
                this.m_fMeleeTimer += p_xState.DeltaTimeSeconds;
            }
        }

        /// <summary>
        /// Activates Dash once when the target comes within the dash fRange. Leaving that range
        /// clears m_bDash, so the next approach dashes again.
        /// </summary>
        private void Dash(Xen.UpdateState p_xState)
        {
            if (this.getTargetDistance(this.m_xPlayer, this.m_xTargetPlayer) <= ((Player)this.m_xParent).PlayerAbilityComponent.Dash.xDashData.fRange)
            {
                if (!this.m_bDash)
                {
                    this.m_xPlayer.PlayerAbilityComponent.Dash.Activate();
                    this.m_bDash = true;
                }
            }
            else
            {
                m_bDash = false;
            }
        }

        /// <summary>
        /// m_fAbzTimer serves both as cooldown and as active duration, and is reset at each switch.
        /// Activation needs 11 to 19 random seconds of cooldown, a target at least 800 to 1600
        /// random units away, a Lannefen value below 100, Health above 25 and a ground-bound
        /// position. Deactivation follows after 3 to 5 random seconds.
        /// </summary>
        private void Lannefen(Xen.UpdateState p_xState)
        {
            if (this.m_fAbzTimer >= RandomFloat(11f, 19f) && this.getTargetDistance(this.m_xPlayer, this.m_xTargetPlayer) >= this.RandomFloat(800f, 1600f) && this.m_xPlayer.Lannefen < 100f && this.m_xPlayer.Health > 25f && !this.m_bAbzActive && cLevel.CheckIfGroundBound(m_xPlayer.Transform.Position) )
            {
                this.m_xPlayer.PlayerAbilityComponent.Lannefen.Activate();
                this.m_bAbzActive = true;
                this.m_fAbzTimer = 0f;
            }
            if (this.m_bAbzActive && this.m_fAbzTimer >= this.RandomFloat(3f, 5f))
            {
                this.m_xPlayer.PlayerAbilityComponent.Lannefen.DeActivate();
                this.m_bAbzActive = false;
                this.m_fAbzTimer = 0f;
            }
            this.m_fAbzTimer += p_xState.DeltaTimeSeconds;
        }

        /// <summary>
        /// There is no timer here: Ultimate.Activate is called on every frame where both conditions
        /// hold.
        /// </summary>
        private void ShockBomb(Xen.UpdateState p_xState)
        {
            if (this.m_xPlayer.Lannefen >= 50 && this.getTargetDistance(this.m_xPlayer, this.m_xTargetPlayer) <= this.RandomFloat(300, 1000))
            {
                this.m_xPlayer.PlayerAbilityComponent.Ultimate.Activate();
            }
        }

        private void Shield()
        {

        }

        /// <summary>
        /// Adds one unit of velocity back toward the box on each axis that is out of range, with X
        /// kept within -240 to 3300 and Z within -240 to 2600. Once the player is strictly inside
        /// on both axes, the AI resumes MoveTowardsTarget.
        /// </summary>
        private void AdjustPosition(Xen.UpdateState p_xState)
        {
            if (this.m_xPlayer.Transform.Position.X < -240f)
            {
                this.m_xPlayer.Move.AddVelocityX(1f);
            }
            if (this.m_xPlayer.Transform.Position.X > 3300f)
            {
                this.m_xPlayer.Move.AddVelocityX( -1f);
            }
            if (this.m_xPlayer.Transform.Position.Z < -240f)
            {
                this.m_xPlayer.Move.AddVelocityZ(1f);
            }
            if (this.m_xPlayer.Transform.Position.Z > 2600f)
            {
                this.m_xPlayer.Move.AddVelocityZ( -1f);
            }
            if (this.m_xPlayer.Transform.Position.X > -240f && this.m_xPlayer.Transform.Position.X < 3300f && this.m_xPlayer.Transform.Position.Z > -240f && this.m_xPlayer.Transform.Position.Z < 2600f)
            {
                this.m_xAiState = AiState.MoveTowardsTarget;
                this.m_fStateTimer = 0f;
            }
        }
        private void MoveToTarget()
        {
            // The threshold is a random integer from 400 to 1999, since Next excludes its upper
            // bound. Example: at 900 units, the switch happens whenever the draw is 900 or more.
            if ( this.getTargetDistance( this.m_xPlayer, this.m_xTargetPlayer ) <= cMath.s_Random.Next( 400, 2000 ) )
            {
                this.m_xAiState = AiState.MoveInRandomDirection;
                return;
            }
            this.m_xPlayer.Move.AddVelocityX(this.TargetDirection().X);
            this.m_xPlayer.Move.AddVelocityZ(this.TargetDirection().Z);
        }

        /// <summary>
        /// Random walk lasting a whole number of seconds from 4 to 13, drawn together with the
        /// direction on the first frame. It hands over to AdjustPosition, with the timer reset,
        /// when the time runs out or as soon as the player leaves the arena box.
        /// </summary>
        private void MoveInRandomDirection(Xen.UpdateState p_xState)
        {
            if (this.m_fStateTimer >= this.m_fRandomMoveTime)
            {
                this.m_xAiState = AiState.AdjustPosition;
                this.m_fStateTimer = 0f;
            }
            else
            {
                // A frame with DeltaTimeSeconds of 0 leaves the timer at 0, so the next call draws
                // a new direction and duration.
                if (this.m_fStateTimer == 0f)
                {
                    this.m_fRandomMoveTime = cMath.s_Random.Next(4, 14);
                    this.m_vRandomDir.X = (float)(cMath.s_Random.NextDouble() * 2.0) - 1f;
                    this.m_vRandomDir.Y = (float)(cMath.s_Random.NextDouble() * 2.0) - 1f;
                }
                this.m_xPlayer.Move.AddVelocityX(this.m_vRandomDir.X);
                this.m_xPlayer.Move.AddVelocityZ(this.m_vRandomDir.Y);
                this.m_fStateTimer += p_xState.DeltaTimeSeconds;

                if (this.m_xPlayer.Transform.Position.X < -240f)
                {
                    this.m_fStateTimer = 0f;
                    this.m_xAiState = AiState.AdjustPosition;
                }
                if (this.m_xPlayer.Transform.Position.X > 3300f)
                {
                    this.m_fStateTimer = 0f;
                    this.m_xAiState = AiState.AdjustPosition; 
                }
                if (this.m_xPlayer.Transform.Position.Z < -240f)
                {
                    this.m_fStateTimer = 0f;
                    this.m_xAiState = AiState.AdjustPosition; 
                }
                if (this.m_xPlayer.Transform.Position.Z > 2600f)
                {
                    this.m_fStateTimer = 0f;
                    this.m_xAiState = AiState.AdjustPosition; 
                }
            }
        }

        private void AimAtTarget()
        {
            // Z is negated before being passed to CalcRotation.
            this.m_xPlayer.CalcRotation(this.TargetDirection().X, this.TargetDirection().Z * -1 );
        }

        private Vector3 TargetDirection()
        {
            return cMath.GetForwardVectorXZ( this.m_xTargetPlayer.Transform.Position, this.m_xPlayer.Transform.Position );
        }

        /// <summary>
        /// Chooses, from the four slots except this player, the living player on an opposing team
        /// or on Free4All with the lowest m_fHealth. It returns false at once if this player's team
        /// is None. Because the test is &lt;=, a later slot wins ties, and a player above 110
        /// health is never chosen. Example: slots 1, 2 and 3 at 80, 50 and 50 health give slot 3.
        /// </summary>
        private bool FindTarget()
        {
            this.m_bGotTarget = false;
            if (this.m_xPlayer.m_eTeam == Player.eTeamType.None)
            {
                return false;
            }

            float lowesthealth = 110f;
            for (int i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i] != this.m_xPlayer && !cGame.m_axPlayerList[i].m_bIsDead && cGame.m_axPlayerList[i].m_eTeam != Player.eTeamType.None)
                {
                    if (cGame.m_axPlayerList[i].m_eTeam == Player.eTeamType.Free4All || cGame.m_axPlayerList[i].m_eTeam != this.m_xPlayer.m_eTeam)
                    {
                        if ( Player.eTeamType.Free4All == cGame.m_axPlayerList[i].m_eTeam )
                        {
                            if ( cGame.m_axPlayerList[i].m_fHealth <= lowesthealth )
                            {
                                lowesthealth = cGame.m_axPlayerList[i].m_fHealth;
                                m_iTargetIndex = i;
                                this.m_xTargetPlayer = cGame.m_axPlayerList[this.m_iTargetIndex];
                                this.m_bGotTarget = true;
                            }
                        }
                        else
                        {
                            if ( cGame.m_axPlayerList[i].m_fHealth <= lowesthealth )
                            {
                                lowesthealth = cGame.m_axPlayerList[i].m_fHealth;
                                m_iTargetIndex = i;
                                this.m_xTargetPlayer = cGame.m_axPlayerList[this.m_iTargetIndex];
                                this.m_bGotTarget = true;
                            }
                        }
                    }
                }
            }
            return this.m_bGotTarget;
        }

        private float getTargetDistance(Player playerA, Player playerB)
        {
            // Full 3D distance, so height differences count too.
            return (playerA.Transform.Position - playerB.Transform.Position).Length();
        }

        private void Abilities(Xen.UpdateState p_xState)
        {
            this.ShootMissile(p_xState);
            this.ThrowGrenade(p_xState);
            this.Melee(p_xState);
            this.Dash(p_xState);
            this.Lannefen(p_xState);
            this.ShockBomb(p_xState);
        }

        public override void Release()
        {
           this.m_xPlayer = null;

            base.Release();
        }
     
    }
}
