/*
 * Loads per-level tuning values for eight player abilities from XML files under Content/XML, and
 * lays out the bars of a loading screen. Each *DataLevel constructor first calls GetLevels, which
 * scans its file for elements named Level0, Level1 and so on in that order and counts them. It
 * then allocates an array of that length and calls LoadData, which scans the file again and copies
 * recognised child elements into the entry for the current level. Both passes use the same
 * name-matching rule, so LoadData's level index stays inside the array. MissileDataLevel adds a
 * middle pass that counts SubLevel0, SubLevel1 and so on inside each level, and stores its values
 * in a two-dimensional array. LoadScreen sizes three cResourceBar objects from the window size and
 * adds one of nine background textures, chosen at random, when content is loaded.
 */
using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    #region Player Data
    /// <summary>
    /// Holds one dash entry per level, read from DashData.xml during construction; aDashData[n]
    /// receives the values found inside element Leveln.
    /// </summary>
    public class DashDataLevel
    {
        /// <summary>
        /// Relative path of the XML source; it is set in the constructor before either pass runs,
        /// because both passes open the file through it.
        /// </summary>
        string sXmlFilename;
        /// <summary>
        /// Number of consecutive numbered levels found by GetLevels; it equals the length of
        /// aDashData.
        /// </summary>
        public int iLevelsCnt;

        public DashData[] aDashData;
        /// <summary>
        /// Order matters here: the file name must be set before GetLevels, and the array must be
        /// allocated from the count before LoadData writes into it. If the file has no Level0, the
        /// count is 0 and the array is empty. The file is opened once per pass, and a missing file
        /// makes XmlReader.Create throw out of the constructor.
        /// </summary>
        public DashDataLevel()
        {
            sXmlFilename = "Content/XML/DashData.xml";
            iLevelsCnt = GetLevels();
            aDashData = new DashData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Counts levels by matching only the next expected name. It waits for a start tag named
        /// "Level" + iCount, reads on to the end tag with that name, then increments iCount and
        /// waits for the next number. Levels must therefore start at 0 and run without gaps:
        /// Level0, Level1, Level3 gives 2, because Level3 never equals the awaited Level2.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    // Reads through the level's contents, skipping nested elements, until the end
                    // tag with the same name closes the level.
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {                            
                            iCount++;                            
                            break;
                        }

                }
            // At end of file iCount is the number of levels whose end tag was reached; a level
            // whose end tag is never seen is not counted.
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;
            
        }
        /// <summary>
        /// Walks the file with the same Level-matching rule as GetLevels, so iCount covers exactly
        /// the indices 0 to iLevelsCnt - 1. Inside a level, each node's Name is compared with the
        /// known tags. Whitespace and unlisted elements match no case and are passed over, so an
        /// absent tag leaves its field as it was. If a tag repeats inside one level, the later
        /// value wins.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        // The end-tag test runs before the switch so the level index advances as
                        // soon as the level closes; break returns to the outer loop to wait for
                        // the next numbered level.
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        // ReadElementContentAsFloat reads the element's text, moves past its end
                        // tag and leaves the reader on the following node; text that is not a
                        // number makes it throw, which aborts construction.
                        switch (xmlReader.Name)
                        {
                            case "CastTime":
                                {
                                    aDashData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CooldownTime":
                                {
                                    aDashData[iCount].fCooldownTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "MoveSpeed":
                                {
                                    aDashData[iCount].fMoveSpeed = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "KnockbackDistance":
                                {
                                    aDashData[iCount].fKnockbackDistance = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Range":
                                {
                                    aDashData[iCount].fRange = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            // In this file the stun tag is spelled Stun, and its value goes into
                            // fStunTime.
                            case "Stun":
                                {
                                    aDashData[iCount].fStunTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Same count-then-fill loading as DashDataLevel, from LannefenData.xml into aLannefenData,
    /// with one entry per numbered Level element.
    /// </summary>
    public class LannefenDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;

        public LannefenData[] aLannefenData;
        public LannefenDataLevel()
        {
            sXmlFilename = "Content/XML/LannefenData.xml";
            // The count has to exist before the array is created; LoadData indexes aLannefenData
            // with the same counter rule, so no index goes past iLevelsCnt - 1.
            iLevelsCnt = GetLevels();
            aLannefenData = new LannefenData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Counts Level0, Level1 and so on, stopping at the first missing number; levels that are
        /// out of order or have other names add nothing.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Fills aLannefenData level by level; a tag outside any matched Level element is never
        /// read into an entry.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        // Percent values are stored exactly as written in the file, with no
                        // scaling, unlike ScaleReductionPercent in ShieldDataLevel.
                        switch (xmlReader.Name)
                        {
                            case "CastTime":
                                {
                                    aLannefenData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CooldownTime":
                                {
                                    aLannefenData[iCount].fCooldownTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "HealthAddPerSec":
                                {
                                    aLannefenData[iCount].fHealthAddPerSec = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "RegenPercent":
                                {
                                    aLannefenData[iCount].fRegenPercent = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "DrainPercent":
                                {
                                    aLannefenData[iCount].fDrainPercent = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "RecoverTime":
                                {
                                    aLannefenData[iCount].fRecoverTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads one remote-mine entry per level from RemoteMineData.xml using the same two passes;
    /// besides floats, it reads a model name string and a collision box built from three separate
    /// tags.
    /// </summary>
    public class RemoteMineDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;

        public RemoteMineData[] aRemoteMineData;
        public RemoteMineDataLevel()
        {
            sXmlFilename = "Content/XML/RemoteMineData.xml";
            iLevelsCnt = GetLevels();
            aRemoteMineData = new RemoteMineData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Level counting is identical to the other loaders: numbered from 0, in order, with no
        /// gaps.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Walks levels with the same counter as GetLevels and copies each recognised tag into
        /// aRemoteMineData[iCount].
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        switch (xmlReader.Name)
                        {
                            // ReadElementContentAsString returns the element's text unchanged; no
                            // number parsing happens for Model.
                            case "Model":
                                {
                                    aRemoteMineData[iCount].sModel = xmlReader.ReadElementContentAsString();
                                }
                                break;

                            case "Range":
                                {
                                    aRemoteMineData[iCount].fRange = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CastTime":
                                {
                                    aRemoteMineData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CooldownTime":
                                {
                                    aRemoteMineData[iCount].fCooldownTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "SelfExplodeTime":
                                {
                                    aRemoteMineData[iCount].fSelfExplodeTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "ExplodeTime":
                                {
                                    aRemoteMineData[iCount].fExplodeTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "MoveSpeed":
                                {
                                    aRemoteMineData[iCount].fMoveSpeed = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Damage":
                                {
                                    aRemoteMineData[iCount].fDamage = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            // vCollbox is filled one component per tag: CollboxX 1, CollboxY 2 and
                            // CollboxZ 0.5 give (1, 2, 0.5), and a missing tag leaves that
                            // component as it was.
                            case "CollboxX":
                                {
                                    aRemoteMineData[iCount].vCollbox.X = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CollboxY":
                                {
                                    aRemoteMineData[iCount].vCollbox.Y = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CollboxZ":
                                {
                                    aRemoteMineData[iCount].vCollbox.Z = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Scale":
                                {
                                    aRemoteMineData[iCount].fScale = xmlReader.ReadElementContentAsFloat();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads melee values per level from MeleeData.xml; its cooldown tag is spelled Cooldown, and
    /// it also reads an integer hit count.
    /// </summary>
    public class MeleeDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;

        public MeleeData[] aMeleeData;
        public MeleeDataLevel()
        {
            sXmlFilename = "Content/XML/MeleeData.xml";
            iLevelsCnt = GetLevels();
            aMeleeData = new MeleeData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Same level count as the other loaders; the result sizes aMeleeData.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Fills aMeleeData with the shared level walk; only the tag names listed in the switch
        /// have any effect.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        switch (xmlReader.Name)
                        {
                            case "Model":
                                {
                                    aMeleeData[iCount].sModel = xmlReader.ReadElementContentAsString();
                                }
                                break;

                            // In this file a CooldownTime tag matches no case and is ignored; only
                            // Cooldown sets fCooldownTime.
                            case "Cooldown":
                                {
                                    aMeleeData[iCount].fCooldownTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "KnockbackDistance":
                                {
                                    aMeleeData[iCount].fKnockbackDistance = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CastTime":
                                {
                                    aMeleeData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Damage":
                                {
                                    aMeleeData[iCount].fDamage = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "StunTime":
                                {
                                    aMeleeData[iCount].fStunTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            // Hits is parsed with ReadElementContentAsInt, so a fractional value
                            // such as 2.5 makes it throw.
                            case "Hits":
                                {
                                    aMeleeData[iCount].iHits = xmlReader.ReadElementContentAsInt();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads jetpack values from JetpackData.xml; each level supplies only a regen percent, a drain
    /// percent and a move speed, all read as floats.
    /// </summary>
    public class JetpackDataLevel
    {
        string sXmlFilename;
       public int iLevelsCnt;

        public JetpackData[] aJetpackData;
        public JetpackDataLevel()
        {
            sXmlFilename = "Content/XML/JetpackData.xml";
            iLevelsCnt = GetLevels();
            aJetpackData = new JetpackData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Counts consecutive numbered levels; the count sizes aJetpackData.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Copies the three recognised tags into aJetpackData[iCount] for each matched level and
        /// ignores everything else.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        switch (xmlReader.Name)
                        {
                            case "RegenPercent":
                                {
                                    aJetpackData[iCount].fRegenPercent = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "DrainPercent":
                                {
                                    aJetpackData[iCount].fDrainPercent = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "MoveSpeed":
                                {
                                    aJetpackData[iCount].fMoveSpeed = xmlReader.ReadElementContentAsFloat();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads missile values that vary by level and, within each level, by sub-level, from
    /// MissileData.xml in three passes: count levels, count sub-levels per level, then fill.
    /// </summary>
    public class MissileDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;
        /// <summary>
        /// Sub-level count per level as returned by GetSubLevels; index n belongs to Leveln.
        /// </summary>
        public int[] iSubLevelsCnt;
        /// <summary>
        /// Copy of iSubLevelsCnt made in the constructor; it holds the same counts in a separate
        /// array.
        /// </summary>
        public int[] iLevelSubLevels;
        /// <summary>
        /// Indexed [level, sub-level]. The second dimension is the largest sub-level count of any
        /// level, so rows of levels with fewer sub-levels end in entries that are never filled;
        /// iLevelSubLevels tells how many entries of a row are real.
        /// </summary>
        public MissileData[,] xMissileData;

        /// <summary>
        /// GetSubLevels sizes its result with iLevelsCnt, so GetLevels must run first. For example,
        /// Level0 with 3 sub-levels and Level1 with 5 give iSubLevelsCnt {3, 5}, iMaxSubLevels 5
        /// and a 2 by 5 array in which [0, 3] and [0, 4] stay unfilled. With no levels the array is
        /// 0 by 0.
        /// </summary>
        public MissileDataLevel()
        {
            sXmlFilename = "Content/XML/MissileData.xml";
            iLevelsCnt = GetLevels();
            iSubLevelsCnt = GetSubLevels();
            iLevelSubLevels = new int[iLevelsCnt];
            int iMaxSubLevels = 0;
            for (int i = 0; i < iLevelsCnt; i++)
            {
                iLevelSubLevels[i] = iSubLevelsCnt[i];                
                if (iMaxSubLevels < iSubLevelsCnt[i])
                {
                    iMaxSubLevels = iSubLevelsCnt[i];
                }
            }
            xMissileData = new MissileData[iLevelsCnt, iMaxSubLevels];
            LoadData();
        }
        /// <summary>
        /// Counts numbered levels the same way as the other loaders; the result drives every later
        /// array size in this class.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;
        }
        /// <summary>
        /// Re-reads the file, tracking the level index as GetLevels does and, inside each level,
        /// counting SubLevel0, SubLevel1 and so on with the same name-matching rule. The count is
        /// written into the level's slot each time a sub-level closes, so a level without SubLevel0
        /// keeps 0. The sub-level counter is reset when a level closes, so numbering restarts at
        /// SubLevel0 in every level.
        /// </summary>
        public int[] GetSubLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCountLevels = 0, iCountSubLevels=0;
            int[] iSubLevels = new int[iLevelsCnt];
            while (xmlReader.Read())
            {
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCountLevels))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCountLevels))
                        {
                            iCountLevels++;
                            iCountSubLevels = 0;
                            break;
                        }

                        // Sub-levels must be numbered without gaps: SubLevel0 followed by
                        // SubLevel2 records 1, because SubLevel2 never equals the awaited
                        // SubLevel1.
                        if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "SubLevel" + iCountSubLevels))
                        {
                            while (xmlReader.Read())
                            {
                                if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "SubLevel" + iCountSubLevels))
                                {
                                    iCountSubLevels++;
                                    // iCountLevels here is below iLevelsCnt, because the same
                                    // level matching produced that count, so the write stays
                                    // inside iSubLevels.
                                    iSubLevels[iCountLevels] = iCountSubLevels;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            xmlReader.Close();
            return iSubLevels;
        }
        /// <summary>
        /// Walks levels and sub-levels with the same counters as GetSubLevels, so [iCount,
        /// iSubLevelCnt] always addresses an existing slot. Value tags are recognised only inside a
        /// SubLevel element; one placed directly inside a Level is ignored.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iSubLevelCnt=0;
            while (xmlReader.Read())
            {
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            iSubLevelCnt = 0;
                            break;
                        }

                        if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "SubLevel" + iSubLevelCnt))
                        {
                            while (xmlReader.Read())
                            {
                                // Here the switch runs before the end-tag test. After a value is
                                // read, the reader sits on the node following it, and that node is
                                // then checked for the sub-level's end tag.
                                switch (xmlReader.Name)
                                {
                                    case "Model":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].sModel = xmlReader.ReadElementContentAsString();
                                        }
                                        break;

                                    case "ChargeTime":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fChargeTime = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "CooldownTime":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fCooldownTime = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "Scale":
                                        {
                                            // A single Scale number becomes a uniform scale: 2
                                            // gives (2, 2, 2).
                                            xMissileData[iCount, iSubLevelCnt].vScale = Vector3.One * xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "MoveSpeed":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fMoveSpeed = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "KnockbackDistance":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fKnockbackDistance = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "Damage":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fDamage = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;

                                    case "Range":
                                        {
                                            xMissileData[iCount, iSubLevelCnt].fRange = xmlReader.ReadElementContentAsFloat();
                                        }
                                        break;
                                }

                                // Advancing iSubLevelCnt at the end tag makes the level loop wait
                                // for the next numbered sub-level; the counter returns to 0 only
                                // when the level closes.
                                if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "SubLevel" + iSubLevelCnt))
                                {
                                    iSubLevelCnt++;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads ultimate values from UltimateData.xml, one entry per level; all nine recognised tags
    /// are read as floats.
    /// </summary>
    public class UltimateDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;

        public UltimateData[] aUltimateData;
        public UltimateDataLevel()
        {
            sXmlFilename = "Content/XML/UltimateData.xml";
            iLevelsCnt = GetLevels();
            aUltimateData = new UltimateData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Counts numbered levels from 0 until the next expected number is missing.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Fills aUltimateData through the shared level walk; each tag sets one field of the
        /// current level's entry.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        switch (xmlReader.Name)
                        {
                            case "MaxScale":
                                {
                                    aUltimateData[iCount].fMaxScale = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "StartScale":
                                {
                                    aUltimateData[iCount].fStartScale = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "KnockbackDistance":
                                {
                                    aUltimateData[iCount].fKnockbackDistance = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Damage":
                                {
                                    aUltimateData[iCount].fDamage = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            // The tag here is Cooldown, stored in fCooldown; a CooldownTime tag
                            // would be ignored in this file.
                            case "Cooldown":
                                {
                                    aUltimateData[iCount].fCooldown = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CastTime":
                                {
                                    aUltimateData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "ChargeRate":
                                {
                                    aUltimateData[iCount].fChargeRate = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "LannefenCost":
                                {
                                    aUltimateData[iCount].fLannefenCost = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "LannefenTickCost":
                                {
                                    aUltimateData[iCount].fLannefenTickCost = xmlReader.ReadElementContentAsFloat();
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }

    /// <summary>
    /// Loads shield values from ShieldData.xml, one entry per level; three tags are transformed
    /// while reading instead of being stored as written.
    /// </summary>
    public class ShieldDataLevel
    {
        string sXmlFilename;
        public int iLevelsCnt;

        public ShieldData[] aShieldData;
        public ShieldDataLevel()
        {
            sXmlFilename = "Content/XML/ShieldData.xml";
            iLevelsCnt = GetLevels();
            aShieldData = new ShieldData[iLevelsCnt];
            LoadData();
        }
        /// <summary>
        /// Counts consecutive numbered levels; the count sizes aShieldData.
        /// </summary>
        public int GetLevels()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount = 0, iLevels = 0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }

                }
            iLevels = iCount;
            xmlReader.Close();
            return iLevels;

        }
        /// <summary>
        /// Fills aShieldData with the shared level walk and applies the conversions below for the
        /// affected tags.
        /// </summary>
        public void LoadData()
        {
            XmlReader xmlReader = XmlReader.Create(sXmlFilename);
            int iCount=0;
            while (xmlReader.Read())
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Level" + iCount))
                {
                    while (xmlReader.Read())
                    {
                        if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "Level" + iCount))
                        {
                            iCount++;
                            break;
                        }
                        switch (xmlReader.Name)
                        {
                            case "Model":
                                {
                                    aShieldData[iCount].sModel = xmlReader.ReadElementContentAsString();
                                }
                                break;

                            case "StartScale":
                                {
                                    aShieldData[iCount].fStartScale = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "ScaleReductionPercent":
                                {
                                    // Stores the complement of the file value: 0.25 in the file
                                    // becomes 0.75 in fScaleReductionPercent, and 0 becomes 1.
                                    aShieldData[iCount].fScaleReductionPercent = 1-xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CooldownTime":
                                {
                                    // The file tag is CooldownTime, but the value goes into
                                    // fCooldown.
                                    aShieldData[iCount].fCooldown = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "CastTime":
                                {
                                    aShieldData[iCount].fCastTime = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "DecreaseRate":
                                {
                                    aShieldData[iCount].fDecreaseRate = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "RegenRate":
                                {
                                    aShieldData[iCount].fRegenRate = xmlReader.ReadElementContentAsFloat();
                                }
                                break;

                            case "Reflect":
                                {
                                    // Reflect is written as an integer and passed to
                                    // Convert.ToBoolean, so 0 gives false and any other integer,
                                    // such as 1 or 2, gives true; text such as true makes
                                    // ReadElementContentAsInt throw.
                                    aShieldData[iCount].bReflect = Convert.ToBoolean(xmlReader.ReadElementContentAsInt());
                                }
                                break;

                            case "Absorb":
                                {
                                    // Absorb follows the same integer-to-bool rule as Reflect.
                                    aShieldData[iCount].bAbsorb = Convert.ToBoolean(xmlReader.ReadElementContentAsInt());
                                }
                                break;
                        }
                    }
                }
            xmlReader.Close();
        }
    }
    #endregion Player Data   

    #region Menu    
    /// <summary>
    /// Holds the three bars of the loading screen: a full-window background, a progress bar near
    /// the top, and a text strip centred on that bar. As a Xen.IContentOwner it gets its background
    /// texture through LoadContent.
    /// </summary>
    public class LoadScreen : Xen.IContentOwner
    {
        #region Fields
        public cResourceBar xLoadingBg;
        public cResourceBar xLoadingBar;
        public cResourceBar xLoadingText;
        #endregion

        #region Constructor
        /// <summary>
        /// All three bars begin with their texture lists emptied here; the only texture this class
        /// adds is the background's, in LoadContent.
        /// </summary>
        public LoadScreen()
        {
            xLoadingBg = new cResourceBar();
            xLoadingBar = new cResourceBar();
            xLoadingText = new cResourceBar();
            xLoadingBg.RemoveAllTextures();
            xLoadingBar.RemoveAllTextures();
            xLoadingText.RemoveAllTextures();
            // Adding this object to the shared content register is what lets the register call
            // LoadContent and UnloadContent through the IContentOwner interface.
            cGame.s_xContentRegister.Add (this);
            xLoadingBg.SetSize(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
            xLoadingBg.SetPosition(Vector2.Zero);
            xLoadingBg.SetPercent(1f);
            // Bar geometry is relative to the window. At 1280 by 720 the bar is 995.84 by 74.88 at
            // (140.8, 14.4), leaving margins of 0.11 of the width on the left and 0.112 on the
            // right.
            xLoadingBar.SetSize(new Vector2(cGame.s_WindowWidth * 0.778f, cGame.s_WindowHeight * 0.104f));
            xLoadingBar.SetPosition(new Vector2(cGame.s_WindowWidth * 0.11f, cGame.s_WindowHeight * 0.02f));
            xLoadingBar.SetPercent(0f);
            // The text strip is sized and placed from the bar's Size and Position, so the bar must
            // be set up first. At 1280 by 720 the strip is 199.168 by 37.44 at (539.136, 28.8).
            // Its centre x, 638.72, matches the bar's, and a y of twice the bar's top puts it
            // inside the bar's height.
            xLoadingText.SetSize (new Vector2 (xLoadingBar.Size.X * 0.2f, xLoadingBar.Size.Y * 0.5f));
            xLoadingText.SetPosition(new Vector2(xLoadingBar.Position.X + xLoadingBar.Size.X * 0.5f - xLoadingText.Size.X * 0.5f, xLoadingBar.Position.Y * 2f));
            // The bar starts at 0 percent, set above, with regeneration switched on at 0.15; how
            // these settings move the bar is up to cResourceBar.
            xLoadingBar.RegenEnabled = true;
            xLoadingBar.RegenPercent = 0.15f;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Picks one background from the value of cMath.s_Random.Next(0, 9). The branches cover 0
        /// through 8, and each adds one texture to xLoadingBg; any other value adds none. The bar
        /// and text strip receive no texture here.
        /// </summary>
        public void LoadContent(Xen.ContentState state)
        {
            int iLoadingScreen = cMath.s_Random.Next(0, 9);
            if (iLoadingScreen == 0)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Blaster"));
            }
            else if (iLoadingScreen == 1)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Jetpack"));
            }
            else if (iLoadingScreen == 2)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Melee"));
            }
            else if (iLoadingScreen == 3)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Shield"));
            }
            else if (iLoadingScreen == 4)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Steam"));
            }
            else if (iLoadingScreen == 5)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Controls"));
            }
            else if (iLoadingScreen == 6)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Lannefen"));
            }
            else if (iLoadingScreen == 7)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Grenade"));
            }
            else if (iLoadingScreen == 8)
            {
                xLoadingBg.AddTexture(state.Load<Texture2D>("Texture2D/Loading screen/Dash"));
            }            
        }
        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {

        }
        /// <summary>
        /// Releases each bar and then drops the references. Afterwards the fields are null, so any
        /// later call that touches them, LoadContent included, would throw a
        /// NullReferenceException.
        /// </summary>
        public void Release()
        {
            xLoadingBg.Release();
            xLoadingBar.Release();
            xLoadingText.Release();
            xLoadingBg = null;
            xLoadingBar = null;
            xLoadingText = null;
        }
        #endregion
    }
    #endregion Menu
}
