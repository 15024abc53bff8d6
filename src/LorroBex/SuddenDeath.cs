/*
 * Runs a sudden-death round among players tied on the scoreboard. The constructor prepares a
 * banner and a draw text, gathers the tied players, replaces all lights with one magenta point
 * light, revives tied players at 1 health and switches the music. Each Update counts down the
 * banner, updates tied players' button layouts, tops up Lannefen, forces ability levels and
 * removes dead players. One survivor becomes Winner.s_xPlayer. No survivors triggers a timed draw,
 * and both paths destroy the entity. Release tears down the texts, audio and SuddenDeathState and
 * resets round variables.
 */
using Xen;

namespace LorroBex
{
    public class SuddenDeath : Entity
    {
        /// <summary>
        /// Static and shared. Dead players' slots are set to null rather than removed, so indices
        /// stay stable.
        /// </summary>
        public static Player[] m_xPlayers;
        public int iNrOfTie;
        public static int iNrOfPlaying = 0;

        //Text
        private cText m_xSuddenDeathText;
        /// <summary>
        /// The banner lasts m_fShowText seconds, counted by adding delta time to the tick.
        /// </summary>
        private float m_fShowText;
        private float m_fShowTextTick;

        private cText m_xSDDrawText;
        private float m_fSDDrawText;
        private float m_fSDDrawTextTick;

     
        public SuddenDeath()
            : base()
        {
            m_xSuddenDeathText = new cText();
            m_xSuddenDeathText.Font = cGame.s_xFontRoundStart;
            m_xSuddenDeathText.Text = "SUDDEN DEATH";
            // Centred horizontally by subtracting half the text width: a 1280-wide window and
            // 400-wide text give x = 640 - 200 = 440.
            m_xSuddenDeathText.Position = new Microsoft.Xna.Framework.Vector2(cGame.s_WindowWidth * 0.5f - m_xSuddenDeathText.Size.X * 0.5f, cGame.s_WindowHeight * -0.4f);
            m_xSuddenDeathText.Color = new Microsoft.Xna.Framework.Color(1.0f, 0, 0);
            m_xSuddenDeathText.bDraw = false;
            m_fShowText = 5;
            m_fShowTextTick = 0;

            m_xSDDrawText = new cText();
            m_xSDDrawText.Font = cGame.s_xFontRoundStart;
            m_xSDDrawText.Text = "DRAW";
            m_xSDDrawText.Position = new Microsoft.Xna.Framework.Vector2(cGame.s_WindowWidth * 0.5f - m_xSDDrawText.Size.X * 0.5f, cGame.s_WindowHeight * -0.75f);
            m_xSDDrawText.Color = Microsoft.Xna.Framework.Color.Brown;
            m_xSDDrawText.bDraw = false;
            m_fSDDrawText = 5;
            m_fSDDrawTextTick = 0;

            // Must run after both texts exist and before the revive loop, because it shows the
            // banner and sets iNrOfTie. With no tie it destroys the entity through NoTie and
            // iNrOfTie stays 0, so the loop below is skipped.
            SortingLeaders();

            // Clears every light before this entity adds its own point light.
            cGame.s_xLightCollection.RemoveAllLights();

            // Lights
            AddComponent(new TransformComponent(this, cLevel.s_xWorldBounds.vCenter + new Microsoft.Xna.Framework.Vector3(-360, 500, 0)));
            AddComponent(new PointLightComponent(this, Microsoft.Xna.Framework.Vector3.Zero, true, 3500, Microsoft.Xna.Framework.Color.Magenta, 0.1f));



            for (int i = 0; i < iNrOfTie; i++)
            {
                // Only tied players still marked as playing are re-enabled, at 1 health.
                if (m_xPlayers[i].bPlaying)
                {
                    m_xPlayers[i].Enabled = true;
                    m_xPlayers[i].Health = 1;
                }
            }

            cAudioManager.GetInstance().Pause("Music");
            LorroBex.State.GetInstance().xBGMSD.Audio.PlayCue("BGMSuddenDeath", true);
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            // Once the tick reaches 5 seconds the banner is hidden and the tick stops growing.
            if (m_fShowTextTick >= m_fShowText)
            {
                m_xSuddenDeathText.bDraw = false;
            }
            else
            {
                m_fShowTextTick += p_xState.DeltaTimeSeconds;
            }
            
            // Slots nulled by RemovePlayer are skipped.
            for (int i = 0; i < iNrOfTie; i++)
            {
                if (m_xPlayers[i] != null)
                {
                    m_xPlayers[i].BtnLayout.bEnabled = true;
                    m_xPlayers[i].BtnLayout.Update(m_xPlayers[i], p_xState);
                }
             }

            AbilityBoost(p_xState);

            RemovePlayer(p_xState);
        }

        private void NoTie()
        {
            // Without a tie, the first player after the tournament sort of the full player list is
            // taken as the winner.
            m_xPlayers = Scoreboard.BubbleSortPlayersTournament(cGame.m_axPlayerList);

            Winner.s_xPlayer = m_xPlayers[0];
            Destroy();
            return;
        }

        private void SDDraw(Xen.UpdateState p_xState)
        {
            m_xSDDrawText.bDraw = true;

            // Called on each update while no one is left. The draw text shows until its 5-second
            // tick runs out, then the entity is destroyed.
            if (m_fSDDrawTextTick >= m_fSDDrawText)
            {
                m_xSDDrawText.bDraw = false;
                Destroy();
                return;
            }
            else
            {
                m_fSDDrawTextTick += p_xState.DeltaTimeSeconds;
            }
        }

        private void SortingLeaders()
        {
            m_xPlayers = Scoreboard.GetTiePlayers();

            // Disables every layout in the first four player slots, then re-enables only those of
            // tied players.
            for (int i = 0; i < 4; i++)
            {
                cGame.m_axPlayerList[i].BtnLayout.bEnabled = false;
            }

            if (m_xPlayers != null)
            {
                m_xSuddenDeathText.bDraw = true;
                for (int i = 0; i < m_xPlayers.Length; i++)
                {
                    // Enables both the tied player's layout and the one in the list slot at its
                    // index, but only when that slot holds the same player index.
                    if (cGame.m_axPlayerList[(int)m_xPlayers[i].m_ePlayerIndex].m_ePlayerIndex == m_xPlayers[i].m_ePlayerIndex)
                    {
                        m_xPlayers[i].BtnLayout.bEnabled = true;
                        cGame.m_axPlayerList[(int)m_xPlayers[i].m_ePlayerIndex].BtnLayout.bEnabled = true;
                        
                    }
                     
                }
                
                // iNrOfPlaying is static, so the living count is shared with other code.
                iNrOfTie = m_xPlayers.Length;
                iNrOfPlaying = iNrOfTie;
            }

            if (m_xPlayers == null)
            {
                NoTie();
            }
        }

        private void AbilityBoost(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < iNrOfTie; i++)
            {
                if (m_xPlayers[i] != null)
                {
                    // Lannefen rises by 0.5 on each update unless it is already exactly 100.
                    if (m_xPlayers[i].Lannefen == 100)
                        m_xPlayers[i].Lannefen = 100;
                    else
                        m_xPlayers[i].Lannefen += 0.5f;

                    // These levels are reapplied on every update, so anything that lowers them is
                    // undone on the next frame.
                    m_xPlayers[i].PlayerAbilityComponent.Missile.SetLevel(9, 0);
                    m_xPlayers[i].PlayerAbilityComponent.Melee.SetLevel(9);
                    m_xPlayers[i].PlayerAbilityComponent.Shield.SetLevel(9);
                    m_xPlayers[i].PlayerAbilityComponent.Dash.SetLevel(4);
                    m_xPlayers[i].PlayerAbilityComponent.RemoteMine.SetLevel(4);
                }
            }
        }

        private void RemovePlayer(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < iNrOfTie; i++)
            {
                if (m_xPlayers[i] != null)
                {
                    // A death is counted once because the slot is nulled. The player is also
                    // disabled, marked not playing and loses 100 tour points.
                    if (m_xPlayers[i].m_bIsDead == true)
                    {
								iNrOfPlaying--;
                        m_xPlayers[i].Enabled = false;
                        m_xPlayers[i].xPlayerData.iTourPoints -= 100;

                        m_xPlayers[i].bPlaying = false;
                        m_xPlayers[i] = null;
                    }
                }
            }

            // With one player left, the remaining entry still marked playing becomes the winner.
            if (iNrOfPlaying == 1)
            {
                for (int i = 0; i < 4; i++)
                {
						if (m_xPlayers[i] != null)
						{
							if (m_xPlayers[i].bPlaying)
							{
								Winner.s_xPlayer = m_xPlayers[i];
								Destroy();
								return;
							}
						}
                }
            }

            // If the last two die in the same update, the count goes from 2 to 0 and the draw path
            // runs instead of a winner.
            if (iNrOfPlaying == 0)
            {
                SDDraw(p_xState);
            }
        }

        public override void Release()
        {
            // Base release runs first, then this entity's texts and shared references are dropped.
            base.Release();

            m_xPlayers = null;

            if (m_xSuddenDeathText != null)
            {
                m_xSuddenDeathText.Release();
                m_xSuddenDeathText = null;
            }

            if (m_xSDDrawText != null)
            {
                m_xSDDrawText.Release();
                m_xSDDrawText = null;
            }

            // Stops all audio, unlinks the state's static reference, releases the state with true
            // and resets round variables for the next round.
            cAudioManager.GetInstance().StopAllImmediate();
            SuddenDeathState.s_xSuddenDeath = null;
            State.GetInstance().xSuddenDeathState.Release(true);

            GamePlayState.ResetRoundVariables();

        }

    }



}
