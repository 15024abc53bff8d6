/*
 * Checks entity lifetime rules on fresh entities in the running game. Components queued with
 * DestroyComponent or RemoveComponentAfterUpdate are gone from their owner's list one frame later.
 * A child that is destroyed a frame before its parent does not stop the parent's own destroy,
 * which leaves the parent's ComponentList null.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>The entity rules every job rests on: components queued for removal, children destroyed with their parent.</summary>
	[Collection("Game")]
	public class EntityTests
	{
		private readonly GameFixture m_xGame;

		public EntityTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		[Fact]
		public void QueuedComponentsLeaveTheirOwnEntityAndAReleasedChildDoesNotStopItsParentsDestroy()
		{
			m_xGame.Run(() =>
			{
				Entity xFirst = new Entity();
				Entity xOwner = new Entity();
				TransformComponent xDestroyed = new TransformComponent(xOwner, Vector3.Zero);
				TransformComponent xRemoved = new TransformComponent(xOwner, Vector3.Zero);
				xOwner.AddComponent(xDestroyed);
				xOwner.AddComponent(xRemoved);
				// another entity is updated first
				xOwner.DestroyComponent(xDestroyed);
				xOwner.RemoveComponentAfterUpdate(xRemoved);
				m_xGame.Step(1);
				Assert.DoesNotContain(xDestroyed, xOwner.ComponentList);
				Assert.DoesNotContain(xRemoved, xOwner.ComponentList);

				xFirst.EntityList.Add(xOwner);
				xOwner.Destroy();
				m_xGame.Step(1);
				xFirst.Destroy();
				m_xGame.Step(1);
				Assert.Null(xFirst.ComponentList);
			});
		}
	}
}
