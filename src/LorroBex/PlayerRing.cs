/*
 * Draws a spinning additive ring mesh under a player. The ring is parented to the player entity
 * and picks a per-player colour mesh by player index. Every update it follows the player's feet,
 * spins unless the player is stunned or immobilised, and hides while the player is dead.
 * SetTexColor swaps the mesh for one chosen by Color value.
 */
using System.Linq;

using Xen;
using Xen.Ex;
using Xen.Ex.Graphics;
using Xen.Ex.Material;

using Microsoft.Xna.Framework;



namespace LorroBex
{
    public class PlayerRing : Entity, IContentOwner
    {
        public PlayerRing(Entity p_xEntity)
        {
            BaseParent = p_xEntity;
            eType = EntityType.PlayerRing;

            cGame.s_xContentRegister.Add(this);
            
            bDrawAdditive = true;

            m_bRotate = true;

            // The ring starts at the parent's X and Z and at the bottom of its collision box, so
            // the parent's transform and collider must exist before the ring is built.
            AddComponent(new TransformComponent(this, new Vector3(BaseParent.Transform.Position.X, BaseParent.Collider.CollBox.Min.Y, BaseParent.Transform.Position.Z)));
            // The mesh path comes from the player index; e.g. index 1 gives Texture2D\Player
            // Ring\player_ring_red. BaseParent must be a Player with an index from 0 to 3, or the
            // cast or array lookup throws.
            AddComponent(new MeshComponent(this, s_sPlayerRingTexturePath + "player_ring_" + s_asPlayerTextureFilename[(int)((Player)BaseParent).PlayerIndex]));
            
            m_xMesh.Model.LightCollection = null;

            Transform.Scale = new Vector3 (1.7f, 1f, 1.7f);
        }

        public void LoadContent(ContentState state)
        {
            
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {

        }

        public static string s_sPlayerRingTexturePath = "Texture2D\\Player Ring\\";
        /// <summary>
        /// Colour names indexed by player index, from 0 blue to 3 yellow; SetTexColor uses the same
        /// indices.
        /// </summary>
        public static readonly string[] s_asPlayerTextureFilename = { "blue", "red", "green", "yellow" };
        private const string s_TextureNumber = "1";
        private const string m_sTextureName = "TriSaw_";
        private const string m_sMeshName = "player_ring_";
        private bool m_bRotate;

        /* Everthing to release if Entity has been removed from the game */
        public override void Release()
        {
            base.Release();
        }

        /// <summary>
        /// Releases the current mesh, then adds a new mesh component for the colour. Only Blue, Red
        /// and Green match exactly; any other Color falls back to yellow.
        /// </summary>
        public void SetTexColor(Color p_xColor)
        {
            m_xMesh.Release();
            string sMeshName;

            if (p_xColor == Color.Blue)
            {
                sMeshName = s_sPlayerRingTexturePath + "player_ring_" + s_asPlayerTextureFilename[0];
            }
            else if (p_xColor == Color.Red)
            {
                sMeshName = s_sPlayerRingTexturePath + "player_ring_" + s_asPlayerTextureFilename[1];
            }
            else if (p_xColor == Color.Green)
            {
                sMeshName = s_sPlayerRingTexturePath + "player_ring_" + s_asPlayerTextureFilename[2];
            }
            else
            {
                sMeshName = s_sPlayerRingTexturePath + "player_ring_" + s_asPlayerTextureFilename[3];
            }

            AddComponent(new MeshComponent(this, sMeshName));
        }

        private void SetTexture(Microsoft.Xna.Framework.Graphics.Texture2D p_xTex)
        {
            ((TextureComponent)GetComponent(ComponentType.Texture)).Texture = p_xTex;
            ((TextureComponent)GetComponent(ComponentType.Texture)).ApplyTexture();
        }

        public override void Update(UpdateState p_xState)
        {
            // Visibility follows the death flag and is set before the active check, so it is
            // updated even while the player is inactive.
            if (((Player)BaseParent).m_bIsDead)
            {
                Mesh.m_bDrawThis = false;
            }
            else
            {
                Mesh.m_bDrawThis = true;
            }

            if (!((Player)BaseParent).m_bIsActive)
            {
                return;
            }		

            if (m_xTransform != null)
            {
                m_bRotate = true;

                // Spinning is decided again every update, and it stops only while the player is
                // stunned or immobilised.
                if( ((Player)BaseParent).CheckState(Player.PlayerState.STUNNED) || ((Player)BaseParent).CheckState(Player.PlayerState.IMMOBILIZED) )
                {
                    m_bRotate = false;
                }

                if (m_bRotate)
                {
                    // Y rotation drops by a fixed 1.3 per update, not scaled by frame time, so the
                    // spin speed depends on the update rate.
                    m_xTransform.SetRotationY(m_xTransform.Rotation.Y - 1.3f);
                }
            }


            
            // Position is reset every update to follow the player: 30 above the collider's bottom
            // and 20 toward negative Z from the player.
            m_xTransform.SetX(BaseParent.Transform.Position.X);
            m_xTransform.SetY(BaseParent.Collider.CollBox.Min.Y + 30);
            m_xTransform.SetZ(BaseParent.Transform.Position.Z - 20);
 

            base.Update(p_xState);
        }

        private const float LimitY = 120.0f;
    }
}
