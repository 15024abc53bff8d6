/*
 * Declares shared enums and plain data structs for entity kinds, level alignment, level size,
 * per-player statistics and the tuning values of each ability; none of them has any behavior.
 * Because they are structs, each is copied on assignment, so changing a copy read from a field or
 * collection leaves the stored value untouched.
 */
using Xen;
using Xen.Camera;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Xen.Ex.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;



namespace LorroBex
{
    /// <summary>
    /// Member order fixes the integer values, from Player as 0 to Geometry as 20, so reordering
    /// members changes any value cast to or stored as an int.
    /// </summary>
    public enum EntityType
    {
        Player, Missile, RemoteMine, Ultimate, Melee, LevelPiece, LightDrone, Grabber, 
        Stomper, StomperDeadly, SteamCloud, Default, Shield, PlayerRing, SteamMachine, Facelift, UltimateCollision, Globe, Hud, StaticColliderBox, Geometry
    }

    /// <summary>
    /// Top through Error are distinct powers of two, so they can be ORed together; for example, Top
    /// | Left gives 9. ALL is 0, so a mask test against it is always true, and it must be compared
    /// with == instead.
    /// </summary>
    public enum LevelAlignment
    {
        ALL = 0,
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        Center = 16,
        Error = 32
    }

    internal struct WorldBounds
    {
        public Vector3 vCenter;
    }

    internal struct LevelInfo
    {
        /// <summary>
        /// All four sizes are ints, and a default LevelInfo has them all at 0.
        /// </summary>
        public int fWidth, fHeight;
        public int fCenterWidth, fCenterHeight;
    }

    public struct PlayerData
    {
        /// <summary>
        /// Each running total sits beside its per-name counterpart, and nothing in the struct keeps
        /// the two in step.
        /// </summary>
        public int iLannefenLevel;
        public int iDashLevel;
        public int iJetpackLevel;
        public int iMeleeLevel;
        public int iMissileLevel;
        public int iRemoteMineLevel;
        public int iShieldLevel;
        public int iUltimateLevel;
        public int iAbilityPoints;
        public int iPlayerDeaths;
        public int iPlayerDeathsTotal;
        public int iPlayerKills;
        public int iPlayerKillsTotal;
        public int iPlayerDamageTaken;
        public int iPlayerDamageDone;
        public int iPlayerDamageTakenTotal;
        public int iPlayerDamageDoneTotal;
        public int iTourPoints;

        public int iRoundPosition;
        public int iTourPosition;
        public int iScore;
        public int iPlayerPoints;
        public int iStompCount;
        /// <summary>
        /// In a default PlayerData, xColor is a zeroed Color, which is transparent black.
        /// </summary>
        public Color xColor;
        public int iControllerIdx;

    };

    public struct MissileData
    {
        public Entity xOwner;
        /// <summary>
        /// In a default MissileData, sModel and sTexture are null.
        /// </summary>
        public string sModel;
        public string sTexture;
        public float fChargeTime;
        public float fCooldownTime;
        public Vector3 vScale;
        public float fMoveSpeed;
        public float fKnockbackDistance;
        public float fDamage;
        public float fRange;
    };

    public struct MeleeData
    {
        public Entity xOwner;
        public string sModel;
        public float fCooldownTime;
        public float fKnockbackDistance;
        public float fCastTime;
        public float fDamage;
        public float fStunTime;
        public int iHits;
    };

    public struct RemoteMineData
    {
        public string sModel;
        public float fRange;
        public float fCastTime;
        public float fCooldownTime;
        public float fSelfExplodeTime;
        public float fExplodeTime;
        public float fMoveSpeed;
        public float fDamage;
        public Vector3 vCollbox;
        public float fScale;
    };

    public struct JetpackData
    {
        public float fRegenPercent;
        public float fDrainPercent;
        public float fMoveSpeed;
    };

    public struct ShieldData
    {
        public string sModel;
        public float fStartScale;
        public float fScaleReductionPercent;
        public float fCooldown;
        public float fCastTime;
        public float fDecreaseRate;
        public float fRegenRate;
        public float fShieldHealthDecrPerDamage;
        /// <summary>
        /// bReflect and bAbsorb are independent flags, and nothing here stops both from being true.
        /// </summary>
        public bool bReflect;
        public bool bAbsorb;
    };

    public struct UltimateData
    {
        public float fMaxScale;
        public float fStartScale;
        public float fKnockbackDistance;
        public float fDamage;
        public float fCooldown;
        public float fCastTime;
        public float fChargeRate;
        public float fLannefenCost, fLannefenTickCost;
    };
}
