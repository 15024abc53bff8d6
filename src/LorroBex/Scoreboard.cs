/*
 * Shows an end-of-round results board: a 3D frame slides from vSTART_POS to vSTOP_POS, and two
 * screen-space tables of TextElements are filled in turn. The first table shows the round's kills,
 * deaths, damage and awarded ability points; the second shows tournament totals. Update drives the
 * sequence: when the MoveComponent reports the slide done, it calls FirstText, folds round stats
 * into running totals and creates a flickering point light; nine seconds after the first Update it
 * calls SecondText and zeroes the round stats. Draw renders only as many ranked rows as there are
 * playing slots, relying on the sort helpers to push non-playing slots to the end with a -100
 * score. The static helpers count, list, sort, total and find ties among playing entries of
 * cGame.m_axPlayerList, and Release hands control to the next game state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

using Xen;

using Xen.Camera;
using Xen.Graphics;

using Xen.Ex.Graphics;
using Xen.Ex.Graphics2D;

namespace LorroBex
{
    /// <summary>
    /// Registers itself for GUI drawing in its constructor and unregisters in Release; between
    /// those, Update advances the timed sequence and Draw renders the TextElement grids.
    /// </summary>
    class Scoreboard : Entity, IDraw
    {
        /// <summary>
        /// Indexes every TextElement array; values run 0 to 12. Player rows use PlayerIdx, Kills,
        /// Deaths, DamageDone, NewPoints, TotalDamage, TotalPoints and Stomps. Position uses only
        /// PositionFirst to PositionLast, and Headline uses the column names plus Rounds.
        /// </summary>
        enum TextEnum
        {
            PlayerIdx, 
            Kills,
            Deaths,
            NewPoints,
            TotalPoints,
            DamageDone,
            TotalDamage,
            PositionFirst,
            PositionSecond,
            PositionThird,
            PositionLast,
            Rounds,
            Stomps,
            
            /// <summary>
            /// Must stay last, so it equals the count of entries (13): array sizes, the
            /// constructor's fill loops and the nine-second delay (Size minus 4) derive from it.
            /// Draw, SecondText and the colour loop count from a literal 12 instead, which matches
            /// only while thirteen entries precede Size.
            /// </summary>
            Size
        };

        /// <summary>
        /// Start and end of the frame's slide; only Y differs, so the frame moves 1000 units along
        /// Y.
        /// </summary>
        Vector3 vSTART_POS = new Vector3(1500.0f, 3000.0f, 1200.0f);
        Vector3 vSTOP_POS = new Vector3(1500.0f, 2000.0f, 1200.0f);

        /// <summary>
        /// Ability points awarded by rank through GetNewPoints: 5 for first, 4 for second, and 3
        /// for third and any lower rank.
        /// </summary>
        const int iONE_NEW_POINTS = 5;
        const int iTWO_NEW_POINTS = 4;
        const int iTHREE_NEW_POINTS = 3;
        const int iFOUR_NEW_POINTS = 3;

        /// <summary>
        /// m_fFirstText is the delay in seconds before SecondText replaces the first table.
        /// m_fFirstTextTick accumulates DeltaTimeSeconds from the first Update onward.
        /// </summary>
        float m_fFirstText, m_fFirstTextTick;
        const float fTIME_TO_LIVE = 10.0f;

        /// <summary>
        /// Created in Update only after the slide is reported done, so it is null until then;
        /// Release checks for null before releasing it.
        /// </summary>
        PointLightComponent m_xLight;
        /// <summary>
        /// m_bLight is a one-shot request to create the light, cleared as soon as the light is
        /// made. m_bLightSwitch enables the flicker once the light exists. m_fLightTime is the
        /// flicker start in seconds, and m_fLightTimeTick is the time elapsed since the first
        /// Update.
        /// </summary>
        bool m_bLightSwitch, m_bLight;
        float m_fLightTime, m_fLightTimeTick;

        /// <summary>
        /// Assigned to the inherited fTimeToLive at the moment the second table is written.
        /// </summary>
        const float fSECOND_TEXT_SHOW_TIME = 3.0f;

        /// <summary>
        /// Column headings and the round caption, indexed by TextEnum, drawn in the gold colour the
        /// constructor sets.
        /// </summary>
        public TextElement[] Headline;

        /// <summary>
        /// Top-ranked row. After sorting, entry 0 of the sorted array fills this row, so it follows
        /// rank, not a controller slot.
        /// </summary>
        public TextElement[] PlayerOne;

        /// <summary>
        /// Second-ranked row, drawn only while at least two slots are playing.
        /// </summary>
        public TextElement[] PlayerTwo;

        /// <summary>
        /// Third-ranked row, drawn only while three or more slots are playing.
        /// </summary>
        public TextElement[] PlayerThree;

        /// <summary>
        /// Fourth-ranked row, drawn only while all four slots are playing.
        /// </summary>
        public TextElement[] PlayerFour;

        /// <summary>
        /// Rank labels such as "1." placed left of each row; only the PositionFirst to PositionLast
        /// slots are written or drawn.
        /// </summary>
        public TextElement[] Position;

        /// <summary>
        /// True until SecondText has run; it keeps the switch to the second table from happening
        /// more than once.
        /// </summary>
        bool m_bFirstText;

        /// <summary>
        /// Layout values are fractions of the window size, taken once in the constructor, so a
        /// later window resize does not move the text. fTextOffsetHeight is the step between rows,
        /// and fTextOffsetWidth is the step between columns.
        /// </summary>
        float fTextOffsetHeight, fTextOffsetWidth;
        /// <summary>
        /// Leftward shifts for number columns, chosen by the text's character count so that longer
        /// numbers start further left: 0.005, 0.015, 0.025, 0.035 and 0.045 of the window width.
        /// </summary>
        float m_fNegativeOffsetWidth, m_fNegativeOffsetWidthMD, m_fNegativeOffsetWidthEMD, m_fNegativeOffsetWidthEEMD, m_fNegativeOffsetWidthEEMD2;

        /// <summary>
        /// Y of the heading line and X base of the data columns; column j sits at
        /// m_fPlayerDataWidth plus j times fTextOffsetWidth.
        /// </summary>
        float m_fPlayerDataHeight;
        float m_fPlayerDataWidth;

        /// <summary>
        /// m_fPositionHeight is the Y of the top-ranked row; each lower rank adds one
        /// fTextOffsetHeight.
        /// </summary>
        float m_fPositionHeight;
        float m_fPositionWidth;

        /// <summary>
        /// X bases for headings: m_fHeadlinePosWidth in the first table and m_fHeadlinePosWidthST
        /// in the second.
        /// </summary>
        float m_fHeadlinePosWidth, m_fHeadlinePosWidthST, m_fHeadlineOffsetHeightST;
        /// <summary>
        /// X of the player-name column, also used for the Rounds caption so the caption lines up
        /// with the names.
        /// </summary>
        float m_fPlayerPosWidth;
        /// <summary>
        /// X of the rank labels, left of the names (0.175 against 0.28 of the width).
        /// </summary>
        float m_fPlacementPosWidth;

        /// <summary>
        /// Loop counters kept as fields and reused by FirstText, SecondText and Draw.
        /// m_fNrOfPlayers is an int count of playing slots that Draw recomputes every frame.
        /// </summary>
        int iCtr, jCtr, m_fNrOfPlayers;

        /// <summary>
        /// Sets up timers, layout values and text elements, registers for GUI drawing, and starts
        /// the frame moving toward vSTOP_POS; Update takes over from there.
        /// </summary>
        public Scoreboard()
        {
            m_bLightSwitch = false;
            // The light flicker begins 3.7 seconds after the first Update, provided the light has
            // been created by then.
            m_fLightTime = 3.7f;
            m_fLightTimeTick = 0.0f;

            m_fNrOfPlayers = 0;

            // Adds the scoreboard to the screen GUI draw list so that Draw is called. Release
            // removes it, so every constructed Scoreboard must be released to leave that list.
            cGame.s_xDrawTargetScreenGui.Add(this);

            m_bFirstText = true;
            // Size is 13, so the second table appears 9 seconds after the first Update. That delay
            // includes the slide, so the first table stays visible for 9 seconds minus the slide's
            // duration.
            m_fFirstText = (float)TextEnum.Size - 4.0f;
            m_fFirstTextTick = 0.0f;

            #region Init Postitions
            // Step between rows. For a 720-pixel-high window it is -86.4, so the top row's Y of
            // -252 becomes -338.4, -424.8 and -511.2 for the next three ranks.
            fTextOffsetHeight = cGame.s_WindowHeight * -0.12f;

            // For a 1280-pixel-wide window this is 147.2. With m_fPlayerDataWidth at 460.8,
            // columns 1 to 4 fall at 608, 755.2, 902.4 and 1049.6.
            fTextOffsetWidth = cGame.s_WindowWidth * 0.115f;
            // For a 1280-pixel-wide window these shifts are 6.4, 19.2, 32, 44.8 and 57.6.
            m_fNegativeOffsetWidth = cGame.s_WindowWidth * 0.005f;
            m_fNegativeOffsetWidthMD = cGame.s_WindowWidth * 0.015f;
            m_fNegativeOffsetWidthEMD = cGame.s_WindowWidth * 0.025f;
            m_fNegativeOffsetWidthEEMD = cGame.s_WindowWidth * 0.035f;
            m_fNegativeOffsetWidthEEMD2 = cGame.s_WindowWidth * 0.045f;

            // Heading line Y; for a 720-pixel-high window it is -185.76, against -252 for the
            // first row.
            m_fPlayerDataHeight = cGame.s_WindowHeight * -0.258f;
            m_fPlayerDataWidth = cGame.s_WindowWidth * 0.36f;

            m_fPositionHeight = cGame.s_WindowHeight * -0.35f;
            m_fPositionWidth = cGame.s_WindowWidth * 0.45f;

            // Headings start 0.01 of the width before their data columns in the first table (0.35
            // against 0.36), and 0.03 before them in the second (0.33).
            m_fHeadlinePosWidth = cGame.s_WindowWidth * 0.35f;
            m_fHeadlinePosWidthST = cGame.s_WindowWidth * 0.33f;
            m_fHeadlineOffsetHeightST = cGame.s_WindowHeight * 0.03f;
            m_fPlayerPosWidth = cGame.s_WindowWidth * 0.28f;
            m_fPlacementPosWidth = cGame.s_WindowWidth * 0.175f;

            #endregion

            // Each array holds one element per TextEnum value, so any TextEnum index is in range.
            Headline = new TextElement[(int)TextEnum.Size];

            PlayerOne = new TextElement[(int)TextEnum.Size];

            PlayerTwo = new TextElement[(int)TextEnum.Size];

            PlayerThree = new TextElement[(int)TextEnum.Size];

            PlayerFour = new TextElement[(int)TextEnum.Size];

            Position = new TextElement[(int)TextEnum.Size];

            //Layout
            for (iCtr = 0; iCtr < (int)TextEnum.Size; iCtr++)
            {
                // Every slot gets its own TextElement, so the arrays never hold null when Draw
                // visits all thirteen.
                Headline[iCtr] = new TextElement();
                PlayerOne[iCtr] = new TextElement();
                PlayerTwo[iCtr] = new TextElement();
                PlayerThree[iCtr] = new TextElement();
                PlayerFour[iCtr] = new TextElement();
                Position[iCtr] = new TextElement();
            }

            for (iCtr = 0; iCtr < (int)TextEnum.Size; iCtr++)
            {
                // Headline uses the headline font; every other array uses the player-data font.
                Headline[iCtr].Font = cGame.s_xFontHeadlines;
                PlayerOne[iCtr].Font = cGame.s_xFontPlayerData;
                PlayerTwo[iCtr].Font = cGame.s_xFontPlayerData;
                PlayerThree[iCtr].Font = cGame.s_xFontPlayerData;
                PlayerFour[iCtr].Font = cGame.s_xFontPlayerData;
                Position[iCtr].Font = cGame.s_xFontPlayerData;
            }

            // Counts i from 12 down to 0, covering all thirteen slots. Only Headline and Position
            // get fixed colours here; player rows are coloured later from the colour of the player
            // sorted into each row.
            for (int i = 12; i >= 0; --i)
            {
                m_fNrOfPlayers = 0;

                Headline[i].Colour = Color.Gold;

                Position[i].Colour = Color.White;
            }

            // Adds the frame mesh, places the entity at vSTART_POS and attaches a move component,
            // before the scale and MoveTo calls below.
            AddComponent(new MeshComponent(this, "Models\\Scoreboard\\ScoreFrame"));
            AddComponent(new TransformComponent(this, vSTART_POS));
            AddComponent(new MoveComponent(this, 4.5f));

            this.Transform.Scale = new Vector3(9.0f, 7.0f, 3.0f);

            // Starts the slide; Update watches Move.bMoveToOnMoveToDone to learn when it has
            // ended.
            this.Move.MoveTo(vSTOP_POS, true, true);
        }

        /// <summary>
        /// Returns a new four-entry array ranked by this round's kills, highest first. Playing
        /// slots get iScore set to iPlayerKills. Non-playing slots get a PlayerData whose iScore is
        /// -100, so they sort after playing slots. The nested loop swaps whenever a later entry
        /// scores higher, leaving slot i holding the maximum of the rest; tied entries keep no
        /// guaranteed order. Example: kills 3, 0, 5 plus an empty slot sort to 5, 3, 0, -100, and
        /// the empty slot then reads 0.
        /// </summary>
        public static Player[] BubbleSortPlayers(Player[] axPlayers)
        {
            Player[] axPlayer = new Player[4];
            PlayerData xTemp = new PlayerData();
            xTemp.iScore = -100;

            for (int zi = 0; zi < 4; zi++)
            {
                // Tests playing status in cGame.m_axPlayerList while taking the entry from the
                // argument. Callers in this file pass that same list, so the two agree.
                if (cGame.m_axPlayerList[zi].bPlaying == true)
                {
                    axPlayer[zi] = axPlayers[zi];
                    // Stores the round score in the player's data; FirstText uses it for rank
                    // ties, and Update later adds it to iTourPoints.
                    axPlayer[zi].xPlayerData.iScore = axPlayer[zi].xPlayerData.iPlayerKills;
                }
                else
                {
                    axPlayer[zi] = axPlayers[zi];
                    // Replaces the slot's data with the -100 placeholder, so it ranks below
                    // playing slots.
                    axPlayer[zi].xPlayerData = xTemp;
                }
            }

            for (int i = 0; i < 4; i++)
            {
                // j starts at i, so each slot is also compared with itself; that comparison never
                // swaps.
                for (int j = i; j < 4; j++)
                {
                    if (axPlayer[i].xPlayerData.iScore < axPlayer[j].xPlayerData.iScore)
                    {
                        Player xTemp1;
                        xTemp1 = axPlayer[i];
                        axPlayer[i] = axPlayer[j];
                        axPlayer[j] = xTemp1;
                    }
                }
            }

            // Cleanup after sorting: non-playing entries are set to 0 instead of -100, and any
            // remaining score at or below -100 is raised by 100.
            for (int zi = 0; zi < 4; zi++)
            {
                if (axPlayer[zi].bPlaying == false)
                {
                    axPlayer[zi].xPlayerData.iScore
                        = 0;
                }
                if (axPlayer[zi].xPlayerData.iScore
                    <= -100)
                {
                    axPlayer[zi].xPlayerData.iScore
                        += 100;
                }
            }
            return axPlayer;
        }

        /// <summary>
        /// Same ranking as BubbleSortPlayers, but on tournament points. Playing slots get
        /// iTourPoints set to iPlayerKillsTotal, so the order reflects kills across all rounds.
        /// Non-playing slots get -100, sink to the end, and are reset to 0 for display.
        /// </summary>
        public static Player[] BubbleSortPlayersTournament(Player[] axPlayers)
        {
            Player[] axPlayer = new Player[4];
            PlayerData xTemp = new PlayerData();
            xTemp.iTourPoints = -100;

            int i;
            for (i = 0; i < 4; i++)
            {
                if (cGame.m_axPlayerList[i].bPlaying == true)
                {
                    axPlayer[i] = axPlayers[i];
                    // Overwrites iTourPoints with the kill total, replacing whatever Update added
                    // to it when the slide ended.
                    axPlayer[i].xPlayerData.iTourPoints = axPlayer[i].xPlayerData.iPlayerKillsTotal;
                }
                else
                {
                    axPlayer[i] = axPlayers[i];
                    axPlayer[i].xPlayerData = xTemp;
                }
            }
            int j, k;
            Player xTemp1;
            for (j = 0; j < 4; j++)
            {
                for (k = j; k < 4; k++)
                {
                    // Descending exchange sort, using the same pattern as the round version.
                    // Example: totals 2, 9, 9, -100 end as 9, 9, 2, -100 after the first two
                    // passes.
                    if (axPlayer[j].xPlayerData.iTourPoints < axPlayer[k].xPlayerData.iTourPoints)
                    {
                        xTemp1 = axPlayer[j];
                        axPlayer[j] = axPlayer[k];
                        axPlayer[k] = xTemp1;
                    }
                }
            }
            int l = 1;
            if (axPlayer[0].xPlayerData.iTourPoints == axPlayer[1].xPlayerData.iTourPoints)
            {
                ++l;
                if (axPlayer[1].xPlayerData.iTourPoints == axPlayer[2].xPlayerData.iTourPoints)
                {
                    ++l;
                    if (axPlayer[2].xPlayerData.iTourPoints == axPlayer[3].xPlayerData.iTourPoints)
                    {
                        ++l;
                    }
                }
            }
            for (int zi = 0; zi < 4; zi++)
            {
                // Non-playing entries are reset to 0, so the table shows 0 rather than the -100
                // placeholder.
                if (axPlayer[zi].bPlaying == false)
                {
                    axPlayer[zi].xPlayerData.iTourPoints
                        = 0;
                }
                if (axPlayer[zi].xPlayerData.iTourPoints
                    <= -100)
                {
                    axPlayer[zi].xPlayerData.iTourPoints
                        += 100;
                }
            }
            return axPlayer;
        }

        //First Text
        public void FirstText()
        {
            // Fills the first table from BubbleSortPlayers. Each row gets the sorted player's
            // colour, player number, kills, deaths, damage times ten, and the ability points
            // earned for its rank; those points are also added to that player's iAbilityPoints.
            // Rank starts at 1 and advances only when the next row's score differs, so tied
            // players share a rank and its points. Update calls this when the slide is reported
            // done, before it adds the round stats to the totals.
            Player[] axSorted = new Player[4];
            axSorted = BubbleSortPlayers(cGame.m_axPlayerList);

            #region Coloring
            Color xColorTemp = new Color();
            // Colours every slot of each row, including slots this table leaves empty, with the
            // colour of the player ranked into that row.
            for (int i = 0; i < (int)TextEnum.Size; i++)
            {
                {
                    // Set the text colour.
                    xColorTemp = axSorted[0].xPlayerData.xColor;
                    PlayerOne[i].Colour = xColorTemp;

                    xColorTemp = axSorted[1].xPlayerData.xColor;
                    PlayerTwo[i].Colour = xColorTemp;

                    xColorTemp = axSorted[2].xPlayerData.xColor;
                    PlayerThree[i].Colour = xColorTemp;

                    xColorTemp = axSorted[3].xPlayerData.xColor;
                    PlayerFour[i].Colour = xColorTemp;
                }
            }
            #endregion

            // Dense rank shared across rows: scores 5, 5, 3, 0 give ranks 1, 1, 2, 3 and ability
            // points 5, 5, 4, 3.
            int position = 1;

            // The round caption shares the name column's X and the heading line's Y.
            Headline[(int)TextEnum.Rounds].Position = new Vector2(m_fPlayerPosWidth, m_fPlayerDataHeight);

            // bLastRound replaces the count with FINAL ROUND; otherwise iRoundCount 3 with
            // iRoundLimit 5 reads "Round 2 of 5".
            if (GamePlayState.bLastRound == true)
            {
                Headline[(int)TextEnum.Rounds].Text.SetText("FINAL ROUND");
            }
            else
            {
                Headline[(int)TextEnum.Rounds].Text.SetText("Round " + (GamePlayState.iRoundCount - 1) + " of " + GamePlayState.iRoundLimit);
            }

            // Headings for columns 1 to 4; index 0 writes nothing, since the round caption already
            // sits above the names. Each heading's X is m_fHeadlinePosWidth plus the column index
            // times fTextOffsetWidth: KILLS lands at 595.2 for a 1280-pixel-wide window.
            for (iCtr = 0; iCtr < 5; iCtr++ )
            {
                 if (iCtr == 1 )
                 {
                     Headline[(int)TextEnum.Kills].Position 
                         = new Vector2(m_fHeadlinePosWidth + fTextOffsetWidth * iCtr, m_fPlayerDataHeight );
                     Headline[(int)TextEnum.Kills].Text.SetText("KILLS");
                }
                 else if (iCtr == 2 )
                 {
                     Headline[(int)TextEnum.Deaths].Position 
                         = new Vector2(m_fHeadlinePosWidth + fTextOffsetWidth * iCtr, m_fPlayerDataHeight );
                     Headline[(int)TextEnum.Deaths].Text.SetText("DEATHS");
                }
                else if (iCtr == 3 )
                {
                    Headline[(int)TextEnum.DamageDone].Position
                        = new Vector2(m_fHeadlinePosWidth + fTextOffsetWidth * iCtr, m_fPlayerDataHeight);
                    // AppendLine adds to any existing text rather than replacing it. The elements
                    // start empty, and SecondText clears every element before writing its own
                    // headings.
                    Headline[(int)TextEnum.DamageDone].Text.AppendLine("DAMAGE");
                }
                 else if (iCtr == 4 )
                 {
                     Headline[(int)TextEnum.NewPoints].Position 
                         = new Vector2(m_fHeadlinePosWidth + fTextOffsetWidth * iCtr, m_fPlayerDataHeight );
                     Headline[(int)TextEnum.NewPoints].Text.AppendLine("POINTS");
                }
            }

            // One pass per rank. Each branch writes one of the four row arrays with the same five
            // columns, at Y equal to m_fPositionHeight plus the rank index times
            // fTextOffsetHeight.
            for (iCtr = 0; iCtr < 4; iCtr++)
            {
                if (iCtr == 0)
                {
                    for (jCtr = 0; jCtr < 5; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerOne[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight);
                            // Shows the one-based controller number of the player ranked here, so
                            // row order and player number can differ.
                            PlayerOne[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerOne[(int)TextEnum.Kills].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight);
                            // Kills and deaths sit at fixed column positions whatever their
                            // length.
                            PlayerOne[(int)TextEnum.Kills].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerKills);
                        }
                        if (jCtr == 2)
                        {
                            PlayerOne[(int)TextEnum.Deaths].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight);
                            PlayerOne[(int)TextEnum.Deaths].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDeaths);
                        }
                        if (jCtr == 3)
                        {
                            // Damage is shown at ten times its stored value. The text is set
                            // before positioning, because its character count selects the leftward
                            // shift below.
                            PlayerOne[(int)TextEnum.DamageDone].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDone * 10);
                            // Longer numbers shift further left. For a 1280-pixel-wide window,
                            // stored damage 42 shows as 420 (three characters) at 902.4 - 6.4 =
                            // 896, and 1234 shows as 12340 (five characters) at 870.4. Lengths
                            // five and six share a shift, and lengths outside three to eight get
                            // none.
                            if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 3)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 4)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 5)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 6)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 7)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.DamageDone].Text.Length == 8)
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight);
                            }
                            else
                            {
                                PlayerOne[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 4)
                        {
                            PlayerOne[(int)TextEnum.NewPoints].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight);
                            // Adds the rank's points to the player's ability points; GetNewPoints
                            // is called again on the next line for display and returns the same
                            // value.
                            axSorted[iCtr].xPlayerData.iAbilityPoints += GetNewPoints(position);
                            
                            PlayerOne[(int)TextEnum.NewPoints].Text.SetText(GetNewPoints(position));
                        }

                    }
                    // The rank label goes in Position's PositionFirst slot, which Draw reaches as
                    // loop index 0 plus PositionFirst.
                    Position[(int)TextEnum.PositionFirst].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight);
                    Position[(int)TextEnum.PositionFirst].Text.SetText(position + ".");
                }

                // Same layout as the top row, one fTextOffsetHeight further on, for whoever sorted
                // second.
                if (iCtr == 1)
                {
                    for (jCtr = 0; jCtr < 5; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerTwo[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerTwo[(int)TextEnum.Kills].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.Kills].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerKills);
                        }
                        if (jCtr == 2)
                        {
                            PlayerTwo[(int)TextEnum.Deaths].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.Deaths].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDeaths);
                        }
                        if (jCtr == 3)
                        {
                            // Same length-based damage shift as the top row, applied on this row's
                            // Y.
                            PlayerTwo[(int)TextEnum.DamageDone].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDone * 10);
                            if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 3)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 4)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 5)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 6)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 7)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.DamageDone].Text.Length == 8)
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerTwo[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 4)
                        {
                            PlayerTwo[(int)TextEnum.NewPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            //Award NewPoints
                            axSorted[iCtr].xPlayerData.iAbilityPoints += GetNewPoints(position);
                            PlayerTwo[(int)TextEnum.NewPoints].Text.SetText(GetNewPoints(position));
                        }
                    }
                    // The rank printed here equals the row above whenever their scores tie.
                    Position[(int)TextEnum.PositionSecond].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionSecond].Text.SetText(position + ".");
                }

                // Third row, two fTextOffsetHeight steps from the top row's Y.
                if (iCtr == 2)
                {
                    for (jCtr = 0; jCtr < 5; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerThree[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.PlayerIdx].Text.SetText("Player " + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerThree[(int)TextEnum.Kills].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.Kills].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerKills);
                        }
                        if (jCtr == 2)
                        {
                            PlayerThree[(int)TextEnum.Deaths].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.Deaths].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDeaths);
                        }
                        if (jCtr == 3)
                        {
                            // Same damage scaling and shift as the rows above.
                            PlayerThree[(int)TextEnum.DamageDone].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDone * 10);
                            if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 3)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 4)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 5)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 6)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 7)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.DamageDone].Text.Length == 8)
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerThree[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 4)
                        {
                            PlayerThree[(int)TextEnum.NewPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            //Award NewPoints
                            axSorted[iCtr].xPlayerData.iAbilityPoints += GetNewPoints(position);
                            PlayerThree[(int)TextEnum.NewPoints].Text.SetText(GetNewPoints(position));
                        }
                    }
                    Position[(int)TextEnum.PositionThird].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionThird].Text.SetText(position + ".");
                }

                // With fewer than four playing, this row normally holds a non-playing slot. It is
                // still filled and awarded points, but Draw does not draw it.
                if (iCtr == 3)
                {
                    for (jCtr = 0; jCtr < 5; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerFour[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerFour[(int)TextEnum.Kills].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.Kills].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerKills);
                        }
                        if (jCtr == 2)
                        {
                            PlayerFour[(int)TextEnum.Deaths].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.Deaths].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDeaths);
                        }
                        if (jCtr == 3)
                        {
                            // Same damage scaling and shift as the rows above, on the fourth row's
                            // Y.
                            PlayerFour[(int)TextEnum.DamageDone].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDone * 10);
                            if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 3)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 4)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 5)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 6)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 7)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.DamageDone].Text.Length == 8)
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerFour[(int)TextEnum.DamageDone].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                       }
                       if (jCtr == 4)
                        {
                            PlayerFour[(int)TextEnum.NewPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            //Award NewPoints
                            axSorted[iCtr].xPlayerData.iAbilityPoints += GetNewPoints(position);
                            PlayerFour[(int)TextEnum.NewPoints].Text.SetText(GetNewPoints(position));
                        }
                    }
                    Position[(int)TextEnum.PositionLast].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionLast].Text.SetText(position + ".");
                }

                // Tested after the row is written, so the rank change applies from the next row
                // on. iCtr < 3 keeps iCtr + 1 inside the four-entry array.
                if (iCtr < 3 && axSorted[iCtr].xPlayerData.iScore != axSorted[iCtr + 1].xPlayerData.iScore)
                    position++;
            }
        }

        //SecondText
        public void SecondText()
        {
            // Rebuilds the table for tournament standings from BubbleSortPlayersTournament. Each
            // row shows the player number, total damage times ten, tournament points and, while
            // State.s_bShowStompCount is set, the stomp count. Ranks tie on iTourPoints just as
            // FirstText ties on iScore. Update calls this once after the delay and zeroes the
            // round stats right afterwards, so the stomp counts shown here are read before that
            // reset.
            Player[] axSorted = new Player[4];
            axSorted = BubbleSortPlayersTournament(cGame.m_axPlayerList);

            #region Coloring
            Color xColorTemp = new Color();
            // Recolours the rows, because the tournament order can differ from the round order.
            for (int i = 0; i < (int)TextEnum.Size; i++)
            {
                {
                    // Set the text colour.
                    xColorTemp = axSorted[0].xPlayerData.xColor;
                    PlayerOne[i].Colour = xColorTemp;

                    xColorTemp = axSorted[1].xPlayerData.xColor;
                    PlayerTwo[i].Colour = xColorTemp;

                    xColorTemp = axSorted[2].xPlayerData.xColor;
                    PlayerThree[i].Colour = xColorTemp;

                    xColorTemp = axSorted[3].xPlayerData.xColor;
                    PlayerFour[i].Colour = xColorTemp;
                }
            }
            #endregion

            int position = 1;

            // Clears all thirteen slots of every array, so nothing from the first table remains
            // and the AppendLine headings below start empty. Slots not rewritten here, such as
            // Kills or NewPoints, stay blank.
            for (int i = 12; i >= 0; --i)
            {
                Headline[i].Text.Clear();
                PlayerOne[i].Text.Clear();
                PlayerTwo[i].Text.Clear();
                PlayerThree[i].Text.Clear();
                PlayerFour[i].Text.Clear();
                Position[i].Text.Clear();
            }

            Headline[(int)TextEnum.Rounds].Position = new Vector2(m_fPlayerPosWidth, m_fPlayerDataHeight);

            if (GamePlayState.bLastRound == true)
            {
                Headline[(int)TextEnum.Rounds].Text.SetText("FINAL ROUND");
            }
            else
            {
                Headline[(int)TextEnum.Rounds].Text.SetText("Round " + (GamePlayState.iRoundCount - 1) + " of " + GamePlayState.iRoundLimit);

            }

            // Headings for columns 1 and 2 only. For a 1280-pixel-wide window, TOTAL DMG. starts
            // at 422.4 + 147.2 - 6.4 = 563.2 and TOTAL PTS. at 422.4 + 294.4 = 716.8.
            for (iCtr = 0; iCtr < 3; iCtr++)
            {
                if (iCtr == 1)
                {
                    Headline[(int)TextEnum.TotalDamage].Position
                        = new Vector2(m_fHeadlinePosWidthST + fTextOffsetWidth * iCtr - m_fNegativeOffsetWidth, m_fPlayerDataHeight);
                    Headline[(int)TextEnum.TotalDamage].Text.AppendLine("TOTAL DMG.");
                }
                if (iCtr == 2)
                {
                    Headline[(int)TextEnum.TotalPoints].Position
                        = new Vector2(m_fHeadlinePosWidthST + fTextOffsetWidth * iCtr, m_fPlayerDataHeight);
                    Headline[(int)TextEnum.TotalPoints].Text.AppendLine("TOTAL PTS.");
                }
            }

            // Four columns per row: player number, total damage, tournament points and stomps.
            for (iCtr = 0; iCtr < 4; iCtr++)
            {
                if (iCtr == 0)
                {
                    for (jCtr = 0; jCtr < 4; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerOne[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight);
                            PlayerOne[(int)TextEnum.PlayerIdx].Text.SetText("Player " + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            // Uses the accumulated damage, to which Update added this round's
                            // damage before this runs, with the same length-based left shift as
                            // the first table.
                            PlayerOne[(int)TextEnum.TotalDamage].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDoneTotal * 10);
                            if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 3)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 4)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 5)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 6)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 7)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerOne[(int)TextEnum.TotalDamage].Text.Length == 8)
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerOne[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 2)
                        {
                            // The top row's points use m_fPositionHeight directly; with iCtr at 0
                            // this equals the row formula used elsewhere.
                            PlayerOne[(int)TextEnum.TotalPoints].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight);
                            PlayerOne[(int)TextEnum.TotalPoints].Text.SetText(axSorted[iCtr].xPlayerData.iTourPoints);
                        }
                        // Stomp counts appear only while State.s_bShowStompCount is true; Update
                        // clears that flag right after this call.
                        if (jCtr == 3 && State.s_bShowStompCount == true)
                        {
                            PlayerOne[(int)TextEnum.Stomps].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerOne[(int)TextEnum.Stomps].Text.SetText(axSorted[iCtr].xPlayerData.iStompCount);
                        }

                    }
                    Position[(int)TextEnum.PositionFirst].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight);
                    Position[(int)TextEnum.PositionFirst].Text.SetText(position + ".");
                }

                // Second row of totals, one fTextOffsetHeight from the top row.
                if (iCtr == 1)
                {
                    for (jCtr = 0; jCtr < 4; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerTwo[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            // Same scaled total damage and length-based shift as the top row.
                            PlayerTwo[(int)TextEnum.TotalDamage].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDoneTotal * 10);
                            if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 3)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 4)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 5)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 6)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 7)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerTwo[(int)TextEnum.TotalDamage].Text.Length == 8)
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerTwo[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 2)
                        {
                            PlayerTwo[(int)TextEnum.TotalPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.TotalPoints].Text.SetText(axSorted[iCtr].xPlayerData.iTourPoints);
                        }
                        if (jCtr == 3 && State.s_bShowStompCount == true)
                        {
                            PlayerTwo[(int)TextEnum.Stomps].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerTwo[(int)TextEnum.Stomps].Text.SetText(axSorted[iCtr].xPlayerData.iStompCount);
                        }
                    }
                    Position[(int)TextEnum.PositionSecond].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionSecond].Text.SetText(position + ".");
                }

                // Third row of totals, two fTextOffsetHeight steps from the top row.
                if (iCtr == 2)
                {
                    for (jCtr = 0; jCtr < 4; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerThree[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerThree[(int)TextEnum.TotalDamage].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDoneTotal * 10);
                            if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 3)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 4)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 5)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 6)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 7)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerThree[(int)TextEnum.TotalDamage].Text.Length == 8)
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerThree[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 2)
                        {
                            PlayerThree[(int)TextEnum.TotalPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.TotalPoints].Text.SetText(axSorted[iCtr].xPlayerData.iTourPoints);
                        }
                        if (jCtr == 3 && State.s_bShowStompCount == true)
                        {
                            PlayerThree[(int)TextEnum.Stomps].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerThree[(int)TextEnum.Stomps].Text.SetText(axSorted[iCtr].xPlayerData.iStompCount);
                        }

                    }
                    Position[(int)TextEnum.PositionThird].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionThird].Text.SetText(position + ".");
                }

                // Fourth row of totals; as in the first table, Draw shows it only when all four
                // slots are playing.
                if (iCtr == 3)
                {
                    for (jCtr = 0; jCtr < 4; jCtr++)
                    {
                        if (jCtr == 0)
                        {
                            PlayerFour[(int)TextEnum.PlayerIdx].Position 
                                = new Vector2(m_fPlayerPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.PlayerIdx].Text.SetText("Player " 
                                + ((int)axSorted[iCtr].m_ePlayerIndex + 1));
                        }
                        if (jCtr == 1)
                        {
                            PlayerFour[(int)TextEnum.TotalDamage].Text.SetText(axSorted[iCtr].xPlayerData.iPlayerDamageDoneTotal * 10);
                            if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 3)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 4)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 5)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 6)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 7)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else if (PlayerFour[(int)TextEnum.TotalDamage].Text.Length == 8)
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr - m_fNegativeOffsetWidthEEMD2, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                            else
                            {
                                PlayerFour[(int)TextEnum.TotalDamage].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            }
                        }
                        if (jCtr == 2)
                        {
                            PlayerFour[(int)TextEnum.TotalPoints].Position 
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.TotalPoints].Text.SetText(axSorted[iCtr].xPlayerData.iTourPoints);
                        }
                        if (jCtr == 3 && State.s_bShowStompCount == true)
                        {
                            PlayerFour[(int)TextEnum.Stomps].Position
                                = new Vector2(m_fPlayerDataWidth + fTextOffsetWidth * jCtr, m_fPositionHeight + iCtr * fTextOffsetHeight);
                            PlayerFour[(int)TextEnum.Stomps].Text.SetText(axSorted[iCtr].xPlayerData.iStompCount);
                        }

                    }
                    Position[(int)TextEnum.PositionLast].Position 
                        = new Vector2(m_fPlacementPosWidth, m_fPositionHeight + iCtr * fTextOffsetHeight);
                    Position[(int)TextEnum.PositionLast].Text.SetText(position + ".");
                }

                // Ties on tournament points share a rank, as FirstText does with round scores.
                if (iCtr < 3 && axSorted[iCtr].xPlayerData.iTourPoints != axSorted[iCtr + 1].xPlayerData.iTourPoints)
                    position++;
            }
        }

        /// <summary>
        /// Maps a one-based rank to ability points: 1 gives 5, 2 gives 4, 3 gives 3, and any other
        /// value, including 4, 0 or a negative rank, also gives 3.
        /// </summary>
        private int GetNewPoints(int p_iRank)
        {
            if (p_iRank == 1)
            {
                return iONE_NEW_POINTS;
            }
            else if (p_iRank == 2)
            {
                return iTWO_NEW_POINTS;
            }
            else if (p_iRank == 3)
            {
                return iTHREE_NEW_POINTS;
            }
            else
            {
                return iFOUR_NEW_POINTS;
            }
        }

        /// <summary>
        /// Always passes the cull test, so the text is drawn whenever the scoreboard is in the draw
        /// list.
        /// </summary>
        public bool CullTest(Xen.ICuller culler)
        {
            return true;
        }

        /// <summary>
        /// Counts playing slots each frame, then draws that many ranked rows and rank labels; all
        /// thirteen heading slots are drawn every frame. The count limits only how many rows are
        /// drawn, not which players they show, so it depends on the sort having put playing slots
        /// first.
        /// </summary>
        public void Draw(DrawState state)
        {
            m_fNrOfPlayers = 0;
            for (iCtr = 0; iCtr < 4; iCtr++)
            {
                if(cGame.m_axPlayerList[iCtr].bPlaying)
                {
                    m_fNrOfPlayers++;
                }
            }

            // Walks the slots from 12 down to 0, visiting empty elements as well.
            for (int i = 12; i >= 0; --i)
            {
                Headline[i].Draw(state);
                if (m_fNrOfPlayers > 0)
                {
                    PlayerOne[i].Draw(state);
                }
                if (m_fNrOfPlayers > 1)
                {
                    PlayerTwo[i].Draw(state);
                }
                if (m_fNrOfPlayers > 2)
                {
                    PlayerThree[i].Draw(state);
                }
                if (m_fNrOfPlayers > 3)
                {
                    PlayerFour[i].Draw(state);
                }
            }

            // Rank labels live at PositionFirst (7) through PositionLast (10); with three playing
            // this draws slots 7, 8 and 9.
            for (int i = 0; i < m_fNrOfPlayers; i++)
            {
                Position[i + (int)TextEnum.PositionFirst].Draw(state);
            }
        }

        /// <summary>
        /// Runs after the base update each frame, in three independent steps. First, when the slide
        /// is reported done, fill the first table, request the light and fold the round stats into
        /// the totals. Second, drive the light flicker from elapsed time. Third, after m_fFirstText
        /// seconds, switch once to the second table and reset the round stats.
        /// </summary>
        public override void Update(UpdateState p_xState)
        {
            base.Update(p_xState);

            // This block runs on every Update in which the done flag reads true.
            if (this.Move.bMoveToOnMoveToDone == true)
            {
                // FirstText runs before the totals are updated, so its ranking uses this round's
                // kills alone.
                FirstText();
                m_bLight = true;

                for (int i = 0; i < 4; ++i)
                {
                    // Adds each slot's round stats to its running totals, for all four slots
                    // whether playing or not. The round values are zeroed only later, when the
                    // second table appears.
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerKillsTotal += cGame.m_axPlayerList[i].xPlayerData.iPlayerKills;
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerDeathsTotal += cGame.m_axPlayerList[i].xPlayerData.iPlayerDeaths;
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerDamageDoneTotal += cGame.m_axPlayerList[i].xPlayerData.iPlayerDamageDone;
                    // FirstText's sort set iScore to the round's kills, so tournament points grow
                    // by those kills here.
                    cGame.m_axPlayerList[i].xPlayerData.iTourPoints += cGame.m_axPlayerList[i].xPlayerData.iScore;
                    cGame.m_axPlayerList[i].xPlayerData.iStompCount = cGame.m_axPlayerList[i].xPlayerData.iStompCount;
                }
            }

            if (m_bLight == true)
            {
                // Creates the light on this entity at (0, 0, 600) with the listed values. m_bLight
                // is cleared right after, so each request makes one light.
                m_xLight = new PointLightComponent(this, new Vector3(0.0f, 0.0f, 600.0f), false,
                    3000.00f, new Color(245, 245, 245), 0.115f);

                m_bLight = false;
                m_bLightSwitch = true;
            }

            // Flicker script keyed to elapsed time, starting from m_fLightTime (3.7 s): off after
            // 3.7, on after 3.78, off after 3.8, on after 4.0, off after 4.2, and on for good
            // after 4.6. Each frame sets the intensity once for every threshold passed, and the
            // deepest one wins. Elapsed time counts from the first Update, so a light created
            // after 3.7 s joins the sequence midway.
            if (m_fLightTimeTick > m_fLightTime && m_bLightSwitch == true)
            {
                m_xLight.PointLight.LightIntensity = 0.0f;
                if (m_fLightTimeTick > m_fLightTime + 0.08f)
                {
                    m_xLight.PointLight.LightIntensity = 1.0f;

                    if (m_fLightTimeTick > m_fLightTime + 0.10f)
                    {
                        m_xLight.PointLight.LightIntensity = 0.0f;
                        if (m_fLightTimeTick > m_fLightTime + 0.30f)
                        {
                            m_xLight.PointLight.LightIntensity = 1.0f;

                            if (m_fLightTimeTick > m_fLightTime + 0.50f)
                            {
                                m_xLight.PointLight.LightIntensity = 0.0f;
                                if (m_fLightTimeTick > m_fLightTime + 0.90f)
                                {
                                    m_xLight.PointLight.LightIntensity = 1.0f;
                                }
                            }
                        }
                    }
                }
            }

            // Advances every frame, even before the light exists.
            m_fLightTimeTick += p_xState.DeltaTimeSeconds;

            // Fires once, m_fFirstText (9) seconds after the first Update, because m_bFirstText is
            // cleared inside.
            if (m_fFirstTextTick >= m_fFirstText && m_bFirstText == true)
            {
                m_bFirstText = false;

                SecondText();

                fTimeToLive = fSECOND_TEXT_SHOW_TIME;

                // Zeroes the round stats for all four slots after SecondText has read them; the
                // totals were already accumulated when the slide ended.
                for (int i = 0; i < 4; i++)
                {
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerKills = 0;
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerDeaths = 0;
                    cGame.m_axPlayerList[i].xPlayerData.iPlayerDamageDone = 0;
                    cGame.m_axPlayerList[i].xPlayerData.iScore = 0;
                    cGame.m_axPlayerList[i].xPlayerData.iStompCount = 0;
                }
                State.s_bShowStompCount = false;
            }
            else
            {
                // Reached on every frame except the switch frame, so the tick keeps counting
                // afterwards; m_bFirstText alone stops the switch from repeating.
                m_fFirstTextTick += p_xState.DeltaTimeSeconds;
            }

        }

        /// <summary>
        /// Counts the slots among the four in cGame.m_axPlayerList whose bPlaying is true; the
        /// result is 0 to 4.
        /// </summary>
        public static int GetNrOfPlaying()
        {
            int iRtn = 0;
            for (int i = 0; i < 4; ++i)
            {
                if (cGame.m_axPlayerList[i].bPlaying)
                {
                    iRtn++;
                }
            }
            return iRtn;
        }

        /// <summary>
        /// Returns the playing players in list order, in an array sized to their count, or null
        /// when none are playing; callers must handle null.
        /// </summary>
        public static Player[] GetListOfPlaying()
        {
            int iNrOfPlaying = GetNrOfPlaying();
            if (iNrOfPlaying < 1)
            {
                return null;
            }
            Player[] axPlayers = new Player[iNrOfPlaying];
            int ii = 0;
            for (int i = 0; i < 4; ++i)
            {
                if (cGame.m_axPlayerList[i].bPlaying)
                {
                    axPlayers[ii++] = cGame.m_axPlayerList[i];
                }
            }
            return axPlayers;
        }

        // sort players, based on tournament points
        public static Player[] GetSortedPlayers()
        {
            // Orders the playing players by iTourPoints, highest first, without the -100
            // placeholders the table sorts use. With none playing it returns null from
            // GetListOfPlaying; with one it returns that single player. The swap loop starts j at
            // i + 1, and tied players keep no guaranteed order.
            int iNrOfPlaying = GetNrOfPlaying();
            Player[] axPlayers = GetListOfPlaying();
            if (iNrOfPlaying <= 1)
            {
                return axPlayers;
            }
            for (int i = 0; i < iNrOfPlaying; ++i)
            {
                for (int j = i + 1; j < iNrOfPlaying; ++j)
                {
                    if (axPlayers[i].xPlayerData.iTourPoints < axPlayers[j].xPlayerData.iTourPoints)
                    {
                        Player qTemp = axPlayers[i];
                        axPlayers[i] = axPlayers[j];
                        axPlayers[j] = qTemp;
                    }
                }
            }
            return axPlayers;
        }

        // return team points
        public static int GetTeamPoints(Player.eTeamType p_eTeam)
        {
            // Sums iTourPoints over playing players whose m_eTeam matches. It returns 0 when fewer
            // than two are playing, even if the lone player's team matches. Example: one team's
            // players with 4 and 6 points and another's with 5 give the first team 10.
            int iNrOfPlaying = GetNrOfPlaying();
            Player[] axPlayers = GetListOfPlaying();
            if (iNrOfPlaying <= 1)
            {
                return 0;
            }
            int iTeamPoints = 0;
            for (int i = 0; i < iNrOfPlaying; ++i)
            {
                if (axPlayers[i].m_eTeam == p_eTeam)
                {
                    iTeamPoints += axPlayers[i].xPlayerData.iTourPoints;
                }
            }
            return iTeamPoints;
        }

        /// <summary>
        /// Returns the players tied for the lead on iTourPoints, leader included. It returns null
        /// when fewer than two are playing or when nobody ties the leader. Because the list is
        /// sorted highest first, everyone equal to the leader sits right after it, so copying the
        /// first iNrOfTies + 1 entries collects them. Example: points 7, 7, 4 give one tie and a
        /// two-player result.
        /// </summary>
        public static Player[] GetTiePlayers()
        {
            int iNrOfPlaying = GetNrOfPlaying();
            if (iNrOfPlaying <= 1)
            {
                return null;
            }
            Player[] axSortedPlayers = GetSortedPlayers();
            int iNrOfTies = 0;
            for (int i = 1; i < iNrOfPlaying; ++i)
            {
                if (axSortedPlayers[0].xPlayerData.iTourPoints == axSortedPlayers[i].xPlayerData.iTourPoints)
                {
                    iNrOfTies++;
                }
            }
            if (iNrOfTies == 0)
            {
                return null;
            }
            Player[] axPlayers = new Player[iNrOfTies + 1];
            for (int i = 0; i < iNrOfTies + 1; ++i)
            {
                axPlayers[i] = axSortedPlayers[i];
            }
            return axPlayers;
        }

        /// <summary>
        /// Unregisters from GUI drawing and releases the light if it was created, then picks the
        /// next game state. Sudden death follows when GamePlayState.bGameDone is set. Otherwise, if
        /// the state is still ScoreBoard, content is registered anew, the gameplay state is
        /// released and character customization is created. The mesh component is removed last,
        /// before the base release.
        /// </summary>
        public override void Release()
        {
            cGame.s_xDrawTargetScreenGui.Remove(this);
            if (m_xLight != null)
            {
                m_xLight.Release();
            }

            if (GamePlayState.bGameDone == true)
            {
                State.SetState(State.GameState.SuddenDeath, false);
                State.GetInstance().xSuddenDeathState.Create();
            }
            else if (State.GetGameState() == State.GameState.ScoreBoard)
            {
                // These steps run in order: register new content, collect garbage, release the
                // gameplay state, then set and create character customization.
                State.s_xGame.NewContentRegister();
                System.GC.Collect();
                State.GetInstance().xGamePlayState.Release(false);
                State.SetState(State.GameState.CharacterCustomize, true);
                State.GetInstance().xCharacterCustomizeState.Create(0, true);
            }
            this.RemoveComponentAfterUpdate(this.Mesh);

            base.Release();
        }
    }
}
