/*
 * Owns a player's eight abilities, built from the parent entity in a fixed order and tracked both
 * in named fields and in a list. Levels are read out into a PlayerData snapshot, or a half-way
 * preset, and each snapshot is pushed back through SetLevels, so the abilities hold exactly the
 * returned levels. Release releases every listed ability and clears all references. A settings
 * struct for the Dash ability sits in the same file.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Xen;

namespace LorroBex
{
    public class PlayerAbilityComponent : Component
    {
        /// <summary>
        /// Holds the same objects as the fields below. Only Release walks it.
        /// </summary>
        private List<Ability> m_axAbilityList;

        private Dash m_xDash;
        private Jetpack m_xJetpack;
        private RemoteMine m_xRemoteMine;
        private Missile m_xMissile;
        private Melee m_xMelee;
        private Lannefen m_xLannefen;
        private Ultimate m_xUltimate;
        private Shield m_xShield;

        /// <summary>
        /// Every ability gets the parent. Missile casts it to Player, so the parent must be a
        /// Player.
        /// </summary>
        public PlayerAbilityComponent(Entity p_xParent)
        {
            m_xParent = p_xParent;
            m_xType = ComponentType.PlayerAbility;

            m_xDash = new Dash(p_xParent);
            m_xJetpack = new Jetpack(p_xParent);
            m_xRemoteMine = new RemoteMine(p_xParent);
            m_xMissile = new Missile(p_xParent);
            m_xMelee = new Melee(p_xParent);
            m_xLannefen = new Lannefen(p_xParent); 
            m_xUltimate = new Ultimate(p_xParent);
            m_xShield = new Shield(p_xParent);

            m_axAbilityList = new List<Ability>();
            m_axAbilityList.Add(m_xDash);
            m_axAbilityList.Add(m_xJetpack);
            m_axAbilityList.Add(m_xRemoteMine);
            m_axAbilityList.Add(m_xMissile);
            m_axAbilityList.Add(m_xMelee);
            m_axAbilityList.Add(m_xLannefen);
            m_axAbilityList.Add(m_xUltimate);
            m_axAbilityList.Add(m_xShield);
        }

        /// <summary>
        /// Copies each ability's current level and re-applies them through SetLevels, which also
        /// resets the missile to sub-level 0. Ability points come from the owner's player data.
        /// </summary>
        public PlayerData GetAbilityLevels()
        {
            PlayerData pd = new PlayerData();

            pd.iDashLevel = m_xDash.iLevel;
            pd.iJetpackLevel = m_xJetpack.iLevel;
            pd.iRemoteMineLevel = m_xRemoteMine.iLevel;
            pd.iMissileLevel = m_xMissile.iLevel;
            pd.iMeleeLevel = m_xMelee.iLevel;
            pd.iLannefenLevel = m_xLannefen.iLevel;
            pd.iUltimateLevel = m_xUltimate.iLevel;
            pd.iShieldLevel = m_xShield.iLevel;
            SetLevels(ref pd);

            pd.iAbilityPoints = ((Player)m_xParent).xPlayerData.iAbilityPoints;
            return pd;
        }

        /// <summary>
        /// Each level becomes (int)(count * 0.5) - 1. For example, 4 or 5 levels give 1, and 1
        /// level gives -1, which Missile's SetLevel clamps to 0 while the returned PlayerData keeps
        /// -1. Ability points are fixed at 2.
        /// </summary>
        public PlayerData GetAbilityLevelsPresetHalf()
        {
            PlayerData pd = new PlayerData();

            pd.iDashLevel = (int)(Globals.s_DashData.iLevelsCnt * 0.5) - 1;
            pd.iJetpackLevel = (int)(Globals.s_JetpackData.iLevelsCnt * 0.5) - 1;
            pd.iRemoteMineLevel = (int)(Globals.s_RemoteMineData.iLevelsCnt * 0.5) - 1;
            pd.iMissileLevel = (int)(Globals.s_MissileData.iLevelsCnt * 0.5) - 1;
            pd.iMeleeLevel = (int)(Globals.s_MeleeData.iLevelsCnt * 0.5) - 1;
            pd.iLannefenLevel = (int)(Globals.s_LannefenData.iLevelsCnt * 0.5) - 1;
            pd.iUltimateLevel = (int)(Globals.s_UltimateData.iLevelsCnt * 0.5) - 1;
            pd.iShieldLevel = (int)(Globals.s_ShieldData.iLevelsCnt * 0.5) - 1;
            SetLevels(ref pd);

            pd.iAbilityPoints = 2;
            return pd;
        }

        /// <summary>
        /// Missile takes an explicit sub-level of 0, so applying levels always starts the missile
        /// uncharged.
        /// </summary>
        public void SetLevels(ref PlayerData pd)
        {
            m_xDash.SetLevel    (pd.iDashLevel      );
            m_xJetpack.SetLevel (pd.iJetpackLevel   );
            m_xRemoteMine.SetLevel(pd.iRemoteMineLevel);
            m_xMissile.SetLevel(pd.iMissileLevel, 0);
            m_xMelee.SetLevel   (pd.iMeleeLevel     );
            m_xLannefen.SetLevel(pd.iLannefenLevel  );
            m_xUltimate.SetLevel(pd.iUltimateLevel  );
            m_xShield.SetLevel  (pd.iShieldLevel    );
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an entry that has not been visited yet. Each
        /// ability's own Release runs first; Missile's unregisters from updates.
        /// </summary>
        public override void Release()
        {
            if (m_axAbilityList != null)
            {
                for (int b = m_axAbilityList.Count - 1; b >= 0; b--)
                {
                    m_axAbilityList[b].Release();
                    m_axAbilityList[b] = null;
                    m_axAbilityList.RemoveAt(b);
                }
            }

            m_xDash = null;
            m_xJetpack = null;
            m_xRemoteMine = null;
            m_xMissile = null;
            m_xMelee = null;
            m_xLannefen = null;
            m_xUltimate = null;
            m_xShield = null;
            // After this, every ability getter returns null.
            m_axAbilityList = null;
            
            base.Release();
        }

        /// <summary>
        /// The setters replace only the field. The list keeps the old object, so Release releases
        /// the old one, not the new one.
        /// </summary>
        public Jetpack Jetpack
        {
            get { return m_xJetpack; }
            set { m_xJetpack = value; }
        }
        public Dash Dash
        {
            get { return m_xDash; }
            set { m_xDash = value; }
        }
        public RemoteMine RemoteMine
        {
            get { return m_xRemoteMine; }
            set { m_xRemoteMine = value; }
        }
        public Missile Missile
        {
            get { return m_xMissile; }
            set { m_xMissile = value; }
        }
        public Melee Melee
        {
            get { return m_xMelee; }
            set { m_xMelee = value; }
        }
        public Lannefen Lannefen
        {
            get { return m_xLannefen; }
            set { m_xLannefen = value; }
        }
        public Ultimate Ultimate
        {
            get { return m_xUltimate; }
            set { m_xUltimate = value; }
        }
        public Shield Shield
        {
            get { return m_xShield; }
            set { m_xShield = value; }
        }

    }

    /// <summary>
    /// Plain float settings for the Dash ability.
    /// </summary>
    public struct DashData
    {
        public float fCastTime;
        public float fCooldownTime;
        public float fMoveSpeed;
        public float fKnockbackDistance;
        public float fRange;
        public float fStunTime;
    };
}
