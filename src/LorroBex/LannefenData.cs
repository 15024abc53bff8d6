/*
 * Plain float settings for the Lannefen ability: timings and percentage rates.
 */
namespace LorroBex
{
    public struct LannefenData
    {
        public float fCastTime;
        public float fCooldownTime;
        public float fHealthAddPerSec;
        public float fRegenPercent;
        public float fDrainPercent;
        public float fRecoverTime;
    };
}
