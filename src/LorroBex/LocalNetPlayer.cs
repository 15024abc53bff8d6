/*
 * Holds a local network player: the controller index, the PlayerIndex, the shared Player object
 * for that slot, and the NetworkGamer that supplies the gamertag.
 */
namespace LorroBex
{
    /// <summary>
    /// This class is a LocalNetPlayer.
    /// It contains informations about a local player on this network session.
    /// </summary>
    class LocalNetPlayer
    {
        int m_iControllerIdx;
        Microsoft.Xna.Framework.PlayerIndex m_eIdx;
        Player m_xPlayer;
        Microsoft.Xna.Framework.Net.NetworkGamer m_xGamer;

        public LocalNetPlayer(int p_iControllerIdx, Microsoft.Xna.Framework.PlayerIndex p_eIdx, Microsoft.Xna.Framework.Net.NetworkGamer p_xNetGamer)
        {
            m_iControllerIdx = p_iControllerIdx;
            m_eIdx = p_eIdx;
            // Looks up the player in cGame.m_axPlayerList by the PlayerIndex cast to int (One is
            // 0, Four is 3). The slot is only filled once cGame.Init has created the four players,
            // so building this earlier stores null.
            m_xPlayer = cGame.m_axPlayerList[(int)m_eIdx];
            m_xGamer = p_xNetGamer;
        }

        /// <summary>
        /// Clears only the Player reference, so GetPlayer returns null afterwards. The gamer, the
        /// index and the controller index stay readable.
        /// </summary>
        public void Destroy()
        {
            m_xPlayer = null;
        }

        public Player GetPlayer()
        {
            return m_xPlayer;
        }

        public Microsoft.Xna.Framework.PlayerIndex GetPlayerIdx()
        {
            return m_eIdx;
        }

        public string GetGamertag()
        {
            return m_xGamer.Gamertag;
        }

        public int GetControllerIdx()
        {
            return m_iControllerIdx;
        }
    }
}
