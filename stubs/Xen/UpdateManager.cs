// Stand-in for the Xen framework's update manager (not served by any registry), written from this
// game's calls: each added IUpdate is called at the UpdateFrequency it returned, with
// DeltaTimeSeconds the game time since that item's previous update; Terminate removes it.
using System.Collections.Generic;

namespace Xen
{
	public enum UpdateFrequency
	{
		Terminate,
		VideoRefreshRate,
		OncePerFrameAsync,
		Normal,
		FullUpdate60hz,
		HalfUpdate30hz,
		PartialUpdate15hz,
	}

	public interface IUpdate
	{
		UpdateFrequency Update(UpdateState state);
	}

	public class UpdateManager
	{
		private class Item
		{
			public IUpdate xUpdate;
			public float fLastTime;
			public float fPeriod;
		}

		private readonly List<Item> m_axItems = new List<Item>();

		public void Add(IUpdate p_xUpdate)
		{
			m_axItems.Add(new Item { xUpdate = p_xUpdate, fLastTime = -1f });
		}

		public void Remove(IUpdate p_xUpdate)
		{
			m_axItems.RemoveAll(x => x.xUpdate == p_xUpdate);
		}

		private static float GetPeriod(UpdateFrequency p_eFrequency)
		{
			switch (p_eFrequency)
			{
				case UpdateFrequency.HalfUpdate30hz: return 1f / 30f;
				case UpdateFrequency.PartialUpdate15hz: return 1f / 15f;
				case UpdateFrequency.Normal:
				case UpdateFrequency.FullUpdate60hz: return 1f / 60f;
				default: return 0f;
			}
		}

		internal void Update(UpdateState p_xState)
		{
			float fNow = p_xState.TotalTimeSeconds;
			float fTick = p_xState.DeltaTimeSeconds;
			foreach (Item xItem in m_axItems.ToArray())
			{
				if (!m_axItems.Contains(xItem))
					continue;
				float fDelta = xItem.fLastTime < 0f ? fTick : fNow - xItem.fLastTime;
				if (xItem.fLastTime >= 0f && fDelta + 0.0001f < xItem.fPeriod)
					continue;
				xItem.fLastTime = fNow;
				p_xState.DeltaTimeSeconds = fDelta;
				UpdateFrequency eFrequency = xItem.xUpdate.Update(p_xState);
				if (eFrequency == UpdateFrequency.Terminate)
					m_axItems.Remove(xItem);
				else
					xItem.fPeriod = GetPeriod(eFrequency);
			}
			p_xState.DeltaTimeSeconds = fTick;
		}
	}
}
